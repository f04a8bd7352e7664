/*
 * Describes the Outlook campaign template type to the template pipeline: a fixed identity, Outlook
 * as its application, the blank Word template as starting content and size-dependent marker icons.
 * It is flagged as a campaign that opens only in design mode and can be published by time trigger.
 * It can't be tested or used by users directly. Merging content is handed to
 * OutlookMessageTemplate, so campaigns combine by the same rules as Outlook messages.
 */
using System;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using System.ComponentModel.Composition;
using System.Drawing;

namespace JalneTro.DocumentEngine.Documents.Outlook
{
    /// <summary>
    /// The MEF export lets composition pick this class up wherever IMetaTemplate instances are
    /// imported.
    /// </summary>
    [Export(typeof(IMetaTemplate))]
    public class OutlookCampaignTemplate : BaseMetaTemplate
    {
        public static readonly Guid ID = new Guid("029AC77B-D51A-41A9-85F3-938A000CFE93");
        public override Guid Id
        {
            get { return ID; }
        }
        
        public override bool CanBeTested
        {
            get { return false;}
        }

        public override string Name
        {
            get { return Resource.OutlookCampaignTemplateTitle; }
        }

        public override IApplication Application
        {
            get { return MicrosoftOutlook.Application; }
        }
        
        public override bool CanOnlyBeOpenedInDesignMode => true;

        public override bool CanBePublishedViaTimeTrigger => true;

        public override bool IsCampaign => true;

        /// <summary>
        /// A new OutlookMessageTemplate is created on each call, so its merge rules, including its
        /// fallbacks for null content, apply unchanged.
        /// </summary>
        public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
        {
            new OutlookMessageTemplate().Combine(context, content, mergeSource);
        }

        public override string ContentType
        {
            get { return "Word Template"; }
        }

        public override byte[] GetEmptyTemplate()
        {
            return JalneTro.DocumentEngine.Resource.WordTemplate;
        }

        public override Bitmap GetIcon(int dimension)
        {
            // Only 16 and 32 have their own markers; 64 and any other size, e.g. 24 or 128, get
            // the 64-pixel marker.
            switch (dimension)
            {
                case 16:
                    return JalneTro.DocumentEngine.Resource.CampaignTemplateMarker16;
                case 32:
                    return JalneTro.DocumentEngine.Resource.CampaignTemplateMarker32;
                case 64:
                default:
                    return JalneTro.DocumentEngine.Resource.CampaignTemplateMarker64;
            }
        }

        public override bool CanBeUsedByUser => false;
    }
}
