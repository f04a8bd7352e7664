/*
 * Registers through MEF a layout meta template that applies page setup, headers and footers from a
 * layout Word document onto a target document. Combine handles empty inputs by falling back to the
 * empty Word template or by copying the source. Otherwise it opens both as Word packages, merges
 * the layout into the target, and then merges their custom XML parts. The target keeps its own
 * column settings and takes the other section properties from the layout.
 */
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using wp = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.DocumentEngine.Documents.Word
{
    [Export(typeof(IMetaTemplate))]
    public class WordLayoutTemplate : BaseMetaTemplate
    {
        public static readonly Guid ID = new Guid("9C43B3FF-9D37-42FB-9C17-57F2135CB06B");

        public override Guid Id => ID;

        public override string Name => Resource.WordLayoutTemplateTitle;

        public override IApplication Application => MicrosoftWord.Application;

        public override bool IsLayoutTemplate => true;

        public override byte[] GetEmptyTemplate()
        {
            return Resource.WordTemplate;
        }

        /// <summary>
        /// Changes destDoc in place and saves it; layoutDoc is only read.
        /// </summary>
        private static void CombineWithWordprocessingDoc(
          WordprocessingDocument layoutDoc,
          WordprocessingDocument destDoc)
        {
            wp.SectionProperties sectionProperties = WordProcessing.ExtractSectionProperties(destDoc);
            var layoutSectPrXDocument = WordProcessing.ExtractSectionPropertiesXml(layoutDoc);
            if (layoutSectPrXDocument != null && sectionProperties != null)
            {
                // When the target defines columns, its Columns XML replaces the first cols element
                // in the layout's section properties. This keeps the target's column layout
                // through the replacement below.
                wp.Columns columns = sectionProperties.GetFirstChild<wp.Columns>();
                if (columns != null)
                {
                    XNode node = layoutSectPrXDocument.DescendantNodes().FirstOrDefault((x =>
                      x.NodeType == XmlNodeType.Element && ((XElement)x).Name.LocalName == "cols"));
                    node?.ReplaceWith(WordProcessing.GetXml(columns).Root);
                }
            }
            // The layout's section properties replace the target's even when the target had none
            // of its own.
            if (layoutSectPrXDocument != null) 
                WordProcessing.ReplaceSectionProperties(destDoc, layoutSectPrXDocument, false);
            // Headers, footers and the even/odd header setting are then copied from the layout.
            WordProcessing.AddHeaderFrom(destDoc, layoutDoc);
            WordProcessing.AddFooterFrom(destDoc, layoutDoc);
            WordProcessing.SetEvenAndOddHeadersFrom(destDoc, layoutDoc);
            WordProcessing.UpdateDocPrId(destDoc, 1U);
            // Saving and flushing writes all of these changes into the target package.
            destDoc.MainDocumentPart.Document.Save();
            destDoc.Package.Flush();
        }

        public override List<IMetaTemplate> QueryInheritedMetaTemplates()
        {
            return new List<IMetaTemplate> { new WordStyleTemplate() };
        }

        public override Bitmap GetIcon(int dimension)
        {
            switch (dimension)
            {
                case 16:
                    return Resource.FormatTemplateMarker16;
                case 32:
                    return Resource.FormatTemplateMarker32;
                case 64:
                default:
                    return Resource.FormatTemplateMarker64;
            }
        }

        public override string ContentType => "Word Template";

        public override void Combine(CreationContext context, ContentContainer target, ContentContainer mergeSource)
        {
            // An empty merge source is replaced by the empty Word template, so the steps below
            // always have a document to work with.
            if (mergeSource.IsNull())
            {
                mergeSource.SetCurrentTemplateData(Resource.WordTemplate);
            }

            if (target.IsNull())
            {
                // With an empty target, the source bytes are copied over unchanged and no custom
                // XML merge takes place.
                target.SetCurrentTemplateData(mergeSource.GetCurrentTemplateData<byte[]>(true));
            }
            else
            {
                // The target container is opened as a Word package, edited in place, and then
                // stored back so the edited document becomes its current data.
                WordProcessingDocContainer targetData = target.GetCurrentTemplateData<WordProcessingDocContainer>(true);
                CombineWithWordprocessingDoc(mergeSource.GetCurrentTemplateData<WordProcessingDocContainer>(true)?.Document, targetData.Document);
                target.SetCurrentTemplateData(targetData);
                // Custom XML parts are merged only after the layout has been applied to the
                // target.
                TemplateHelper.MergeCustomXmlParts(target, mergeSource);
            }
        }

        public override bool CanBeUsedByUser => false;
    }
}
