/*
 * Rebinds the current PowerPoint template bytes to their data when the template's embedded
 * document part reports the NewDocument binding mode, and otherwise leaves the content untouched.
 * The custom XML store and the raw bytes both come from the shared content container.
 */
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// Pipeline component to connect a legacy template binding markup PowerPoint (xml) with its data.
    /// </summary>
    public class LegacyPowerPointBinderStep : CreationChainStep
    {
        #region Overrides and abstract method implementation

        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            var executionResult = ExecutionResult.OK();
            var customXmlStore = content.GetCurrentTemplateData<ICustomXmlStore>();
            var documentPart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
            // Only the NewDocument mode triggers binding, so any other mode returns OK without
            // touching the template.
            var legacyBindingModeDetected = documentPart.BindingMode == JalneTroDocumentModeEnum.NewDocument;

            if (legacyBindingModeDetected)
            {
                IWantToBindExistingCustomXml documentBinder = new PowerPointBinder();
                // The binder's outcome is merged into this step's result, and its returned bytes
                // replace the template data that later steps read.
                var newTemplateData =
                    executionResult.MergeAndReturnValue(
                        documentBinder.BindToBindingMarkup(content.GetCurrentTemplateData<byte[]>()));
                content.SetCurrentTemplateData(newTemplateData);
            }

            return executionResult;
        }

        public override string ShortReadableIdentifier => ToString();

        #endregion
    }
}
