using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using JalneTro.Core;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using IMetaTemplate = JalneTro.DocumentEngine.Documents.IMetaTemplate;
using Template = JalneTro.Core.JalneTroService.Template;

namespace JalneTro.Document
{
    /// <summary>
    /// Opens created documents with their Office application, as the shell opens a file. A document that
    /// exists only as data is written to the client's temporary folder first.
    /// </summary>
    [Export(typeof(IDocumentHandler))]
    public class DocumentHandler : IDocumentHandler
    {
        public void Open(string filePath, bool forceWindowOnTop)
        {
            Start(filePath, null, forceWindowOnTop);
        }

        /// <summary>
        /// Without a name the file is named after the template, without an extension after the
        /// application: a template (.dotx, .xltx, .potx) opens as a new document based on it, or, in
        /// design mode, as the template itself.
        /// </summary>
        public ExecutionResult Open(TemplateIds templateId, bool isTemplate, SenderType sender, IMetaTemplate metaTemplate,
            IMetaTemplateConfiguration metaTemplateConfiguration, string documentName, byte[] documentData, bool isDesignMode,
            string documentContentType, bool forceSave, bool forceWindowOnTop, string documentExtension,
            JalneTroDocumentPart jalneTroDocumentPart)
        {
            var fileName = (documentName ?? (templateId.TemplateId ?? templateId.InternalTemplateId).ToString()) + (documentExtension ?? GetExtension(sender, isTemplate));
            var filePath = FileHelper.GetUniqueFileName(JalneTroEnvironment.CreateAndGetPathOfTemporaryTemplatingFolder(), FileHelper.ReplaceInvalidFilenameChars(fileName));
            try
            {
                File.WriteAllBytes(filePath, documentData);
                Start(filePath, isDesignMode ? "Open" : null, forceWindowOnTop);
                return ExecutionResult.OK();
            }
            catch (Exception e)
            {
                Trace.TraceError("DocumentHandler.Open '{0}': {1}", filePath, e);
                return ExecutionResult.Error("DocumentHandler.Open", e.Message, exception: e, context: filePath);
            }
        }

        /// <summary>
        /// Creates a document from the published template in the current document language, as the template
        /// list does, and opens it. Runs on the calling thread, so dialogs of document functions get the
        /// active window as owner; failures (not a cancel) fault the task.
        /// </summary>
        public Task OpenMock(string templateId)
        {
            var task = new Task(() =>
            {
                var result = Template.CreateDocument(TemplateIds.Published(Guid.Parse(templateId)),
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId, WindowHandleHelper.GetActiveWpfWindow(), null);
                if (!result.IsCancelled)
                {
                    result.ThrowOnError();
                }
            });
            task.RunSynchronously();
            return task;
        }

        private static void Start(string filePath, string verb, bool forceWindowOnTop)
        {
            var process = Process.Start(new ProcessStartInfo(filePath) { Verb = verb });
            if (forceWindowOnTop && process != null)
            {
                process.WaitForInputIdle();
                WindowHandleHelper.FocusActivateAndShow(process.MainWindowHandle);
            }
        }

        private static string GetExtension(SenderType sender, bool isTemplate)
        {
            switch (sender)
            {
                case SenderType.Word:
                    return isTemplate ? ".dotx" : ".docx";
                case SenderType.Excel:
                    return isTemplate ? ".xltx" : ".xlsx";
                case SenderType.PowerPoint:
                    return isTemplate ? ".potx" : ".pptx";
                default:
                    return string.Empty;
            }
        }
    }
}
