/*
 * In NewDocument binding mode, passes the current template bytes to
 * ExcelBinder.BindToBindingMarkup and stores the bound bytes as the new template data. In
 * EditTemplate mode it leaves the content untouched. It needs a JalneTroDocumentPart in the custom
 * XML store, such as the one AddOODocPart adds.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// COMPATIBILITY implementation of excel binding.
    /// </summary>
    public class LegacyExcelBinderStep : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            ExecutionResult executionResult = ExecutionResult.OK();

            // The binding mode is read from the document part, so that part must be present before
            // this step runs.
            var customXmlPart = content.GetCurrentTemplateData<ICustomXmlStore>(throwOnConversionError: true).GetCustomXmlPart<JalneTroDocumentPart>();

            //Only runtime mode
            if (customXmlPart.BindingMode == JalneTroDocumentModeEnum.NewDocument)
            { 
                Documents.IWantToBindExistingCustomXml _binder = new Documents.Excel.ExcelBinder();

                // MergeAndReturnValue folds the binder's messages into executionResult and hands
                // back the bound bytes, which replace the template data on the next line.
                var boundTemplate = executionResult.MergeAndReturnValue<byte[]>(_binder.BindToBindingMarkup(content.GetCurrentTemplateData<byte[]>(throwOnConversionError: true)), string.Empty);

                content.SetCurrentTemplateData(boundTemplate, null);
            }

            return executionResult;
        }

        public override string ShortReadableIdentifier => this.ToString();
    }
}
