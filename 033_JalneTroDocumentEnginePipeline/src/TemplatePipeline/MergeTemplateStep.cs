/*
 * Combines one template's content into the current content through that template's meta template
 * and reports success.
 */
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class MergeTemplateStep : CreationChainStep
    {
        public MergeTemplateStep(TemplateData templateData)
        {
            TemplateData = templateData;
        }

        public TemplateData TemplateData { get; }

        public override ExecutionResult Execute(CreationContext context, ContentContainer content)
        {
            if (this.TemplateData.MetaTemplate.Id.ToLower() == "CD657936-612B-4C0B-96B6-F61894F6E3D3".ToLower())
            {
                if (!this.TemplateData.Data.IsNull())
                {
                    var wordContainer = this.TemplateData.Data.GetCurrentTemplateData<WordProcessingDocContainer>(true);

                    var numbering = wordContainer.Document.MainDocumentPart.NumberingDefinitionsPart?.Numbering;
                }
            }

            // Data is read through TemplateData.Data, so a lazily loaded template is loaded here
            // on first use; any exception from Combine propagates, as no error result is built
            // here.
            this.TemplateData.MetaTemplate.Combine(context, content, this.TemplateData.Data);
            return ExecutionResult.OK();
        }

        public override string ToString()
        {
            return $@"Document Merge: Template: {TemplateData.Id} MetaTemplate: {TemplateData.MetaTemplate.Name} ({TemplateData.MetaTemplate.Id})";
        }

        /// <summary>
        /// A meta template named Letter, for example, gives "Merge_Letter".
        /// </summary>
        public override string ShortReadableIdentifier => "Merge_" + TemplateData.MetaTemplate.Name;
    }
}
