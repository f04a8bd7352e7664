/*
 * Defines the MEF-exported template kind for Outlook signatures. It starts from the empty Word
 * template resource, declares Word as content type and Outlook as application, and can only be
 * opened in design mode. It is not testable and is hidden from users. Combining is handed to a new
 * OutlookMessageTemplate, so signatures combine the same way as message templates, and GetIcon
 * picks a signature marker bitmap by size.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Helper;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.Outlook
{
    [Export(typeof(IMetaTemplate))]
    public class OutlookSignatureTemplate : BaseMetaTemplate
    {
        public new static readonly Guid ID = new Guid("AFEB2566-3747-43AF-BBB1-FF71C28D0903");

        #region ContentTemplate

        public override Guid Id => ID;

        public override bool CanBeTested => false;

        public override byte[] GetEmptyTemplate() => Resource.WordTemplate;

        #endregion ContentTemplate

        #region MetaTemplate

        public override string Name => Resource.OutlookSignatureTemplateTitle;

        public override IApplication Application => MicrosoftOutlook.Application;

        public override bool CanOnlyBeOpenedInDesignMode => true;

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
            // Only 16 and 32 have their own images; any other size, such as 24 or 48, gets the
            // 64-pixel marker.
            switch (dimension)
            {
                case 16:
                    return Resource.SignatureTemplateMarker16;

                case 32:
                    return Resource.SignatureTemplateMarker32;

                default:
                    return Resource.SignatureTemplateMarker64;
            }
        }

        #endregion Image

        #region Extension

        /// <summary>
        /// To signal that word is template is not used for creating test documents.
        /// </summary>
        public override bool CanBeUsedByUser { get { return false; } }

        #endregion
    }
}
