/*
 * Wraps an Outlook inspector window that shows a mail item, turning its COM close, activate and
 * deactivate events into .NET events. GetWrapperFor reads the item's MessageClass through late
 * binding, keeps only IPM.Note mail items, and hands a new InspectorWrapper to a
 * ThemeEditorItemWrapper or a MailItemWrapper. Loaded is raised once, before the first Activated.
 * Closing the inspector runs Dispose, which raises Close and then Closed with the Id, releases the
 * inspector and forces a garbage collection.
 */
using NetOffice.OutlookApi;
using JalneTro.AddIn.Shared;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using System;
using System.Globalization;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    internal sealed class InspectorWrapper : IDisposable, IMailItemContext
    {
        /// <summary>
        /// Raised after Close and carries only the wrapper's Id, so a listener can remove a wrapper
        /// it stores under that key.
        /// </summary>
        public event InspectorWrapperClosedEventHandler
            Closed;

        public Guid Id { get; private set; }

        public Inspector Inspector { get; private set; }

        private string MessageClass { get; set; }

        private bool IsActivated { get; set; }

        public InspectorWrapper(Inspector inspector)
        {
            Id = Guid.NewGuid();
            Inspector = inspector;
            // The property is read by reflection, so this works whatever concrete type CurrentItem
            // has.
            MessageClass = (string)inspector.CurrentItem.GetType().InvokeMember("MessageClass", System.Reflection.BindingFlags.GetProperty, null, inspector.CurrentItem, null);

            // Dispose is attached directly, so closing the inspector tears down this wrapper with
            // no separate handler.
            Inspector.CloseEvent += Dispose;
            Inspector.ActivateEvent += Inspector_ActivateEvent;
            Inspector.DeactivateEvent += Inspector_DeactivateEvent;
        }

        private void Inspector_DeactivateEvent()
        {
            Deactivated?.Invoke(this, EventArgs.Empty);
        }

        private void Inspector_ActivateEvent()
        {
            // IsActivated is never reset, so activate, deactivate, activate raises Loaded,
            // Activated, Deactivated, Activated.
            if (!IsActivated)
            {
                IsActivated = true;
                Loaded?.Invoke(this, EventArgs.Empty);
            }

            Activated?.Invoke(this, EventArgs.Empty);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            // A second call, such as DisposeView after the close event has already run, returns
            // here.
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;

            Inspector.CloseEvent -= Dispose;
            Close?.Invoke(this, EventArgs.Empty);
            Closed?.Invoke(Id);
            Inspector.Dispose();
            // After this, MailItem, WordEditor and ActivateView dereference null and throw.
            Inspector = null;

            // Forces a collection and waits for pending finalizers before Dispose returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static IMailWrapper GetWrapperFor(Inspector inspector)
        {
            InspectorWrapper wrapper = null;
            if (inspector == null || inspector.CurrentItem == null)
            {
                return null;
            }

            var messageClass = (string)inspector.CurrentItem.GetType().InvokeMember("MessageClass", System.Reflection.BindingFlags.GetProperty, null, inspector.CurrentItem, null);
            // StartsWith also admits derived classes, and the two checks below split off theme
            // editor and signature items.
            if (messageClass.StartsWith("IPM.Note"))
            {
                var mailitem = inspector.CurrentItem as MailItem;
                if (mailitem != null)
                {
                    wrapper = new InspectorWrapper(inspector);
                    if (messageClass.StartsWith("IPM.Note.ThemeEditor"))
                    {
                        return new Wrapper.ThemeEditorItemWrapper(wrapper);
                    }

                    // An item gets no wrapper if it is Sent and its creation year is not 4501, or
                    // if its class begins with IPM.Note.Signatur.
                    if ((mailitem.CreationTime.Year != 4501 && mailitem.Sent) || messageClass.StartsWith("IPM.Note.Signatur"))
                    {
                        return null;
                    }

                    // MailType is set only on this path, so theme editor wrappers keep the default
                    // value.
                    wrapper.MailType = KnownMailTypeEvaluater.FromMailItem(mailitem);

                    return new MailItemWrapper(wrapper);
                }
            }

            return null;
        }

        #region Implementation of IOfficeProductWrapper

        public CultureInfo UICulture
        {
            get
            {
                AddInBase.SetThreadUILanguage();

                return null;
            }
        }

        public IntPtr GetActiveOfficeWindow()
        {
            return WindowHandleHelper.GetWindowHandle(Inspector);
        }

        public NetOffice.OutlookApi.MailItem MailItem => (NetOffice.OutlookApi.MailItem)Inspector.CurrentItem;

        public NetOffice.COMObject View => Inspector;

        /// <summary>
        /// Returns null when the inspector does not use the Word editor.
        /// </summary>
        public object WordEditor => Inspector.IsWordMail() ? Inspector.WordEditor : null;

        public KnownMailTypes MailType { get; set; }

        /// <summary>
        /// Activates the Inspector.
        /// </summary>
        public void ActivateView()
        {
            Inspector.Activate();
        }

        public event EventHandler Loaded;

        public event EventHandler Activated;

        public event EventHandler Deactivated;

        public event EventHandler Close;

        /// <summary>
        /// Closing through the interface follows the same teardown path as the inspector's close
        /// event.
        /// </summary>
        public void DisposeView()
        {
            Dispose();
        }

        #endregion Implementation of IOfficeProductWrapper
    }
}
