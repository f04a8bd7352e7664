/*
 * Delegates image handling to TemplateHelper.UpdateImages, using a removal flag fixed when the
 * step is constructed, and returns the helper's result.
 */
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.PipelineComponents
{
    /// <summary>
    /// COMPATIBILITY-version of image handling. 
    /// </summary>
    public class LegacyImageBindingStep : CreationChainStep
    {
        public LegacyImageBindingStep(bool removeImagesFromDocumentPart)
        {
            this.RemoveImagesFromDocumentPart = removeImagesFromDocumentPart;
        }

        /// <summary>
        /// The flag is set once by the constructor and cannot change afterwards, so each step
        /// instance always behaves the same way.
        /// </summary>
        private bool RemoveImagesFromDocumentPart { get; }

        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
           return  TemplateHelper.UpdateImages(content, RemoveImagesFromDocumentPart);
        }


        public override string ShortReadableIdentifier => this.ToString();
    }
}
