/*
 * Runs TemplateHelper.AdjustStyles only for content whose type is "Word Template"; any other
 * content passes through unchanged, and the step reports OK either way.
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
    /// COMPATIBILITY-step. Adjusts the styles of word templates.
    /// </summary>
    public class LegacyAdjustStylesStep : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            // This is an exact, case-sensitive string comparison, so a content type spelled
            // differently is skipped silently.
            if (content.ContentType == "Word Template")
            {
                TemplateHelper.AdjustStyles(content);
            }

            return ExecutionResult.OK();
        }

        public override string ShortReadableIdentifier => this.ToString();
    }
}
