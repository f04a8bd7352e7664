/*
 * Describes the Outlook disclaimer template type: a fixed identity, Outlook as its application,
 * the blank Word template as starting content and disclaimer marker icons by size. It opens only
 * in design mode and can't be tested or used by users directly. Campaign and time-trigger flags
 * are not overridden here, so the base class decides them. Combining content goes to a new
 * OutlookMessageTemplate, so disclaimers merge by the same rules as Outlook messages.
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
    /// Exported through MEF as an IMetaTemplate so the pipeline can discover it alongside the other
    /// templates.
    /// </summary>
    [Export(typeof(IMetaTemplate))]
    public class OutlookDisclaimerTemplate : BaseMetaTemplate
    {
        public static readonly Guid ID = new Guid("AAC616E5-7147-4460-9681-B48CF01F3A81");
        public override Guid Id
        {
            get { return ID; }
        }

        public override bool CanBeTested
        {
            get { return false; }
        }
        
        public override string Name
        {
            get { return Resource.OutlookDisclaimerTemplateTitle; }
        }

        public override IApplication Application
        {
            get { return MicrosoftOutlook.Application; }
        }
        
        public override bool CanOnlyBeOpenedInDesignMode => true;

        public override byte[] GetEmptyTemplate()
        {
            return JalneTro.DocumentEngine.Resource.WordTemplate;
        }

        public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
        {
            new OutlookMessageTemplate().Combine(context, content, mergeSource);
        }

        public override string ContentType
        {
            get { return "Word Template"; }
        }

        public override Bitmap GetIcon(int dimension)
        {
            // Sizes other than 16 and 32, such as 48, fall through to the 64-pixel marker.
            switch (dimension)
            {
                case 16:
                    return JalneTro.DocumentEngine.Resource.DisclaimerTemplateMarker16;
                case 32:
                    return JalneTro.DocumentEngine.Resource.DisclaimerTemplateMarker32;
                case 64:
                default:
                    return JalneTro.DocumentEngine.Resource.DisclaimerTemplateMarker64;
            }
        }

        public override bool CanBeUsedByUser => false;
    }
}
