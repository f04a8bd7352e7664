/*
 * Reads the document language id from the IDocumentFunctionArgs service. It passes that id, with
 * the content, to ContentControlsHelper.UpdateContentControls and returns the helper's result
 * unchanged.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// Compability component implementing the handling of content controls in existing templates.
    /// No temnpalte binding involved.
    /// </summary>
    public class LegacyAdjustContentControlsStep : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            // The IDocumentFunctionArgs service must be registered in the context, or this line
            // throws before any content is touched.
            var lcid = context.GetService<JalneTro.Shared.DocumentFunction.IDocumentFunctionArgs>().DocumentLanguageId;
            return ContentControlsHelper.UpdateContentControls(content, lcid);
        }


        public override string ShortReadableIdentifier => this.ToString();
    }
}
