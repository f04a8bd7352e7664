/*
 * Registers through MEF a meta template for Word campaigns. It starts from the shared empty Word
 * template, inherits the style template, and can be published by a time trigger but cannot be
 * chosen directly by users. Combining content is handed to a new WordTemplate instance.
 */
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;

namespace JalneTro.DocumentEngine.Documents.Word
{
    [Export(typeof(IMetaTemplate))]
    public class WordCampaignTemplate : BaseMetaTemplate
    {
        /// <summary>
        /// Fixed identifier that Id returns on every call.
        /// </summary>
        public static readonly Guid ID = new Guid("D447185F-18F3-4E9D-B8A3-EB1862CB3E27");

        public override Guid Id => ID;

        public override string Name => Resource.WordCampaignTemplateTitle;

        public override IApplication Application => MicrosoftWord.Application;

        public override bool CanBePublishedViaTimeTrigger => true;

        public override byte[] GetEmptyTemplate()
        {
            return Resource.WordTemplate;
        }

        public override bool IsCampaign => true;

        public override List<IMetaTemplate> QueryInheritedMetaTemplates()
        {
            return new List<IMetaTemplate> { new WordStyleTemplate() };
        }

        public override Bitmap GetIcon(int dimension)
        {
            // Only sizes 16 and 32 have their own icons; 64 and any other size get the 64 pixel
            // marker.
            switch (dimension)
            {
                case 16:
                    return Resource.CampaignTemplateMarker16;
                case 32:
                    return Resource.CampaignTemplateMarker32;
                case 64:
                default:
                    return Resource.CampaignTemplateMarker64;
            }
        }

        public override bool CanBeUsedByUser => false;

        public override string ContentType => "Word Template";

        public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
        {
            // Combination is delegated to WordTemplate, so campaign content is merged exactly as
            // that template merges it.
            new WordTemplate().Combine(context, content, mergeSource);
        }
    }
}
