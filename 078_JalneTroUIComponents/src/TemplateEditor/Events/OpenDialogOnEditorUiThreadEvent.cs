/*
 * Defines a Prism publish/subscribe event and its payload, carrying the title, message, icon,
 * target window handle and template id for a dialog that a subscriber shows.
 */
namespace JalneTro.UI.Components.TemplateEditor.Events
{
    using System;

    using FontAwesome.WPF;

    using Microsoft.Practices.Prism.Events;

    public class OpenDialogOnEditorUiThreadEventArgs
    {
        public OpenDialogOnEditorUiThreadEventArgs(string title, string message, FontAwesomeIcon icon, IntPtr targetWindowHandle, Guid forInternalTemplateId)
        {
            this.Title = title;
            this.Message = message;
            this.Icon = icon;
            this.TargetWindowHandle = targetWindowHandle;
            this.ForInternalTemplateId = forInternalTemplateId;
        }

        public string Title { get; }
        public string Message { get; }
        public IntPtr TargetWindowHandle { get; }
        public FontAwesomeIcon Icon { get; }
        /// <summary>
        /// Unlike the other values, this id can still be changed after construction from inside
        /// this assembly.
        /// </summary>
        public Guid ForInternalTemplateId { get; internal set; }
    }

    public class OpenDialogOnEditorUiThreadEvent : CompositePresentationEvent<OpenDialogOnEditorUiThreadEventArgs>
    {
    }
}
