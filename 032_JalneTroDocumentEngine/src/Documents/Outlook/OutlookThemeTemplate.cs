/*
 * Defines the template kind for Outlook themes, built from the empty Word template resource, with
 * Word as content type and Outlook as application. It can only be opened in design mode, is not
 * testable, is hidden from users and skips legacy steps. Combining is handed to a new
 * OutlookMessageTemplate, in the same way as in OutlookSignatureTemplate. Unlike the other
 * template classes here, it has no MEF Export attribute.
 */
using System;
using System.Drawing;
using JalneTro.DocumentEngine.Helper;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.Outlook
{
    public class OutlookThemeTemplate : BaseMetaTemplate
    {
        public new static readonly Guid ID = new Guid("7A7D0626-502A-4515-A7C1-56F13DAEAF31");

        #region ContentTemplate

        public override Guid Id => ID;

        public override bool CanBeTested => false;

        public override byte[] GetEmptyTemplate() => Resource.WordTemplate;

        #endregion ContentTemplate

        #region MetaTemplate

        public override string Name => Resource.OutlookThemeTemplateTitle;

        public override IApplication Application => MicrosoftOutlook.Application;

        public override bool CanOnlyBeOpenedInDesignMode => true;

        public override bool RunsThroughLegacySteps => false;

        public override void Combine(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, TemplatePipeline.ContentContainer mergeSource)
        {
            new OutlookMessageTemplate().Combine(context, content, mergeSource);
        }

        #endregion MetaTemplate

        #region Serialization

        public override string ContentType => "Word Template";

        #endregion Serialization

        #region Image

        public override Bitmap GetIcon(int dimension)
        {
            // Sizes other than 16 and 32 fall back to the 64-pixel theme marker.
            switch (dimension)
            {
                case 16:
                    return Resource.ThemeTemplateMarker16;

                case 32:
                    return Resource.ThemeTemplateMarker32;

                default:
                    return Resource.ThemeTemplateMarker64;
            }
        }

        #endregion Image

        #region Extension

        public override bool CanBeUsedByUser { get { return false; } }

        #endregion
    }
}
