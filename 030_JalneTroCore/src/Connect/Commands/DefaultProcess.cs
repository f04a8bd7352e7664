/*
 * Opens a document through the IDocumentHandler taken from the service locator, but only when the
 * command's Start parameter allows it. A missing Start parameter, or the value "false" in any
 * letter case, ends with OK and nothing is opened. When the context holds a file path, the handler
 * opens that file; otherwise it opens from the template id together with the data, meta template
 * and settings gathered from the context. A ForceWindowOnTop parameter, when present, overrides
 * the context's flag.
 */
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JalneTro.DocumentEngine.Documents;

namespace JalneTro.Core.Connect.Commands
{
    public class DefaultProcess : IConnectCommand
    {
        public const string StartParameterName = "Start";
        public const string ForceWindowOnTopParameterName = "ForceWindowOnTop";

        public string Name => "DefaultProcess";

        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            // SingleOrDefault throws if Parameters holds two entries with this key.
            var startParameter = Parameters.SingleOrDefault(x => x.Key == StartParameterName);
            if (startParameter == null)
            {
                return ExecutionResult.OK();
            }

            // Only "false" in any letter case stops here; any other value, such as "no", lets the
            // open go ahead.
            if (startParameter.Value.ToLower() == "false")
            {
                return ExecutionResult.OK();
            }

            var forceWindowOnTop = context.ForceWindowOnTop;
            var forceWindowOnTopParameter =
                Parameters.SingleOrDefault(x => x.Key == ForceWindowOnTopParameterName);
            if (forceWindowOnTopParameter != null)
            {
                // Only "true" in any case yields true, so a value like "yes" turns off a flag the
                // context had set.
                forceWindowOnTop = forceWindowOnTopParameter.Value.ToLower() == "true";
            }
            
            var filePath = context.FullPath;
            var documentHandler = ServiceLocator.Current.GetInstance<IDocumentHandler>();
            if (documentHandler != null)
            {
                // A null or empty path falls through to opening from the template id.
                if (!string.IsNullOrEmpty(filePath))
                {
                    Trace.TraceInformation("DefaultProcess invoked with FullPath: '{0}'", filePath);
                    documentHandler.Open(filePath, forceWindowOnTop);
                    return ExecutionResult.OK();
                }

                var templateId = context.TemplateId;
                var metaTemplateConfiguration = context.MetaTemplateConfiguration;
                var documentName = context.DocumentName;
                var documentExtension = context.DocumentExtension;
                var documentContentType = context.Data.ContentType;
                var forceSave = context.ForceSave;
                var isDesignMode = context.IsDesignMode;
                var isTemplate = context.IsTemplate;
                var sender = context.Sender;
                // The same template data is read twice: once as raw bytes and once as a custom XML
                // store. The store may be absent, in which case the part passed on is null.
                var documentData = context.Data.GetCurrentTemplateData<byte[]>(true);
                var documentPartStore = context.Data.GetCurrentTemplateData<ICustomXmlStore>(false);
                var jalneTroDocumentPart = documentPartStore?.GetCustomXmlPart<JalneTroDocumentPart>();
                var metaTemplate = new MetaTemplateDirectory().Get(context.MetaTemplate);
                Trace.TraceInformation("DefaultProcess invoked with Id: '{0}'", templateId);
                return documentHandler.Open(templateId, isTemplate, sender, metaTemplate,
                    metaTemplateConfiguration, documentName, documentData, isDesignMode, documentContentType,
                    forceSave, forceWindowOnTop, documentExtension, jalneTroDocumentPart);

            }

            // Reached only when the service locator returns no handler instance.
            return ExecutionResult.Error("DefaultProcess.Execute", "IDocumentHandler-implementation not found");
        }
    }
}
