/*
 * Defines the Outlook message template type and the merge rules that the campaign and disclaimer
 * templates also delegate to. Combine fills the content container in one of three ways: the blank
 * Word template when both inputs are null, or the merge source's bytes when only the content is
 * null. Otherwise it keeps the content's own Word document, saved and flushed, and merges in the
 * merge source's custom XML parts. Configuration is read and written as
 * OutlookMessageTemplateConfiguration through base class helpers, and no icon is supplied for any
 * size.
 */
using System;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml; 
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Documents.MetaTemplateConfiguration;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Documents.Word;
using DocumentFormat.OpenXml.Math;

namespace JalneTro.DocumentEngine.Documents.Outlook
{
    [Export(typeof(IMetaTemplate))]
    public class OutlookMessageTemplate : BaseMetaTemplate
    {
        public static readonly Guid ID = new Guid("57B2D59B-8D41-44BA-A4AA-0690CBD3EC25");
        public override Guid Id
        {
            get { return ID; }
        }

        public override string Name
        {
            get { return Resource.OutlookMessageTemplateTitle; }
        }

        public override IApplication Application
        {
            get { return MicrosoftOutlook.Application; }
        }

        public override IMetaTemplateConfiguration ConfigurationToObject(string configurationFieldContent)
        {
            return ConfigurationGetFromString<OutlookMessageTemplateConfiguration>(configurationFieldContent);
        }

        public override string ConfigurationToString(IMetaTemplateConfiguration metaTemplateConfiguration)
        {
            // The direct cast throws InvalidCastException if a configuration of another type is
            // passed in; null passes through the cast to ConfigurationCreateString.
            return ConfigurationCreateString((OutlookMessageTemplateConfiguration)metaTemplateConfiguration);
        }

        public override byte[] GetEmptyTemplate()
        {
            return Resource.WordTemplate;
        }

        public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
        {
            // Both sides empty: start from the embedded blank Word template bytes.
            if (content.IsNull() && mergeSource.IsNull())
            {
                content.SetCurrentTemplateData(GetEmptyTemplate());
                return;
            }

            // Only the content is empty: the merge source's data is taken as bytes, and no custom
            // XML merge happens.
            if (content.IsNull())
            {
                content.SetCurrentTemplateData(mergeSource.GetCurrentTemplateData<byte[]>(true));
                return;
            }

            WordProcessingDocContainer mainContainer = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
            mainContainer.Document.UpdateDocPrId(1);

            // Saving the main part and flushing the package write pending changes into the
            // underlying data before the container is stored back and its custom XML parts are
            // merged.
            mainContainer.Document.MainDocumentPart.Document.Save();
            mainContainer.Document.Package.Flush();

            content.SetCurrentTemplateData(mainContainer);
            TemplateHelper.MergeCustomXmlParts(content, mergeSource);
        }

        public override string ContentType
        {
            get { return "Word Template"; }
        }

        public override Bitmap GetIcon(int dimension)
        {
            return null;
        }
    }
}
