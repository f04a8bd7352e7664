/*
 * Calls TemplateHelper.InitDocumentSettings on the content and always returns OK, so the only way
 * a failure shows is as an exception.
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
    /// Sets up docsettings based on the template for legacy content
    /// </summary>
    public class LegacyInitDocSettingsStep : CreationChainStep
    {
        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            TemplateHelper.InitDocumentSettings(content);
            return ExecutionResult.OK();
        }

        public override string ShortReadableIdentifier => this.ToString();
    }
}
