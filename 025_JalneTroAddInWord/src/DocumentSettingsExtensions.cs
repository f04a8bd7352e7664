using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.Shared.Document;
using Document = JalneTro.AddIn.Shared.Binding.Document;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// Settings and restrictions the add-in applies to a document once its letter data changed.
    /// </summary>
    public static class DocumentSettingsExtensions
    {
        /// <summary>
        /// Ends the undo records still open, so the undo stack holds only complete steps.
        /// </summary>
        public static void CleanupUndoStack(this Application application)
        {
            while (application.UndoRecord.IsRecordingCustomRecord)
            {
                application.UndoRecord.EndCustomRecord();
            }
        }

        public static void EnableContentControls(this Document document)
        {
            foreach (var control in document.WordDocument.ContentControls)
            {
                control.LockContents = false;
            }
        }

        /// <summary>
        /// The tracked data nodes of the part as custom document properties, by node id.
        /// </summary>
        public static Dictionary<string, object> BuildCustomProperties(this Document document, JalneTroDocumentPart part)
        {
            return part.GetTrackedNodes().ToDictionary(node => node.Key, node => (object)(node.Value.GetValue() ?? string.Empty));
        }

        public static void RemoveDocumentProtection(this Document document)
        {
            if (document.WordDocument.ProtectionType != WdProtectionType.wdNoProtection)
            {
                document.WordDocument.Unprotect();
            }
        }

        /// <summary>
        /// Shows revisions as the settings say; protects the document only when asked to.
        /// </summary>
        public static void SetDocumentSettings(this Document document, bool protect, DocumentProtectionSettings settings = null)
        {
            if (settings == null)
            {
                return;
            }

            if (Enum.TryParse(settings.RevisionsMarkup, true, out WdRevisionsMarkup markup))
            {
                document.WordDocument.ActiveWindow.View.RevisionsFilter.Markup = markup;
            }

            if (protect && Enum.TryParse(settings.ProtectionType, true, out WdProtectionType protectionType) && protectionType != WdProtectionType.wdNoProtection)
            {
                document.WordDocument.Protect(protectionType, settings.NoReset, settings.Password, settings.UseIrm, settings.EnforceStyleLock);
            }
        }

        /// <summary>
        /// Locks the content controls of the read-only nodes of the document parameters.
        /// </summary>
        public static void ApplyDocumentParameters(this Document document, CustomContentSection documentParameters)
        {
            LockControls(document, Nodes(documentParameters).Where(node => node.ReadOnly), true);
        }

        /// <summary>
        /// Locks or unlocks the content controls of the read-only nodes of the part.
        /// </summary>
        public static void SetDocumentParameters(this Document document, JalneTroDocumentPart part, bool locked)
        {
            part.CreateSections();
            LockControls(document, part.Sections.SelectMany(Nodes).Where(node => node.ReadOnly), locked);
        }

        public static void RemoveDocumentParameters(this Document document)
        {
            document.EnableContentControls();
        }

        private static IEnumerable<CustomDataNode> Nodes(CustomContentSection section)
        {
            return section.DataNodes.Concat(section.DataNodeGroups.SelectMany(group => group.DataNodes));
        }

        private static void LockControls(Document document, IEnumerable<CustomDataNode> nodes, bool locked)
        {
            var ids = new HashSet<string>(nodes.Select(node => node.Id));
            foreach (var control in document.WordDocument.ContentControls.Where(control => control.Tag != null && ids.Contains(control.Tag)))
            {
                control.LockContents = locked;
            }
        }
    }
}
