using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;


namespace JalneTro.DocumentEngine.Documents.Word
{
	[Export(typeof(IMetaTemplate))]
	public class WordStyleTemplate : BaseMetaTemplate, Pipeline.TemplatePipeline.IMetaTemplate
	{
		// Do not change this id after publication, since it is a relation to the define document 
		public static readonly Guid ID = new Guid("CD657936-612B-4C0B-96B6-F61894F6E3D3");
		public override Guid Id => ID;
		
		public override string Name => Resource.WordStyleTemplateTitle;
		public override IApplication Application => MicrosoftWord.Application;
		public override bool IsStyleTemplate => true;

		/// <summary>
		/// Merges the source document into the destination document. The styles will be overwritten and content from the source will be appended.
		/// </summary>
		/// <param name="layoutDoc">The layout document.</param>
		/// <param name="destDoc">The destination document.</param>
		private static void CombineWithDocument(WordprocessingDocument layoutDoc, WordprocessingDocument destDoc)
		{
			// Pending edits to the destination are written into the package first so the style and
			// numbering replacement below works on the current XML.
			destDoc.MainDocumentPart.Document.Save();
			destDoc.Package.Flush();

			// Style Xml-Dokument ersetzen
			WordProcessing.AddNumberingDefinitionsPart(destDoc, layoutDoc);
			// The flag selects one of two style extractions from the layout document; each is
			// applied only when that extraction yields a document, so a layout lacking it leaves
			// the destination's version as it is.
			XDocument style = WordProcessing.ExtractStyles(layoutDoc, true);
			if (style != null)
			{
				WordProcessing.ReplaceStyles(destDoc, style, true);
			}

			style = WordProcessing.ExtractStyles(layoutDoc, false);
			if (style != null)
			{
				WordProcessing.ReplaceStyles(destDoc, style, false);
			}

			// Save
			destDoc.MainDocumentPart.Document.Save();
			destDoc.Package.Flush();
		}

		/// <summary>
		/// Only 16 and 32 have their own bitmaps; every other size, including 0 or negative values,
		/// gets the 64 pixel marker.
		/// </summary>
		public override Bitmap GetIcon(int dimension)
		{
			switch (dimension)
			{
				case 16:
					return Resource.StyleTemplateMarker16;
				case 32:
					return Resource.StyleTemplateMarker32;
				default:
					return Resource.StyleTemplateMarker64;
			}
		}
		
		string Pipeline.TemplatePipeline.IMetaTemplate.Id => Id.ToString();
		public override string ContentType => "Word Template";
		public override byte[] GetEmptyTemplate() => Resource.NormalStyle;


		/// <summary>
		/// Merges the source container into the target container.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="content">The target container.</param>
		/// <param name="mergeSource">The source container.</param>
		public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
		{
			// Build initial container
			if (mergeSource.IsNull())
			{
				// An empty merge source is filled with the built-in normal style document, so a
				// merge always has styles to apply.
				mergeSource.SetCurrentTemplateData(GetEmptyTemplate());
			}
			
			// With no target yet, the source bytes become the target unchanged and no style merge
			// is needed.
			if (content.IsNull())
			{
				content.SetCurrentTemplateData(mergeSource.GetCurrentTemplateData<byte[]>());
				return;
			}

			// Open Input documents
			WordProcessingDocContainer target = new WordProcessingDocContainer(content.GetCurrentTemplateData<byte[]>(), true);
			// Styles and numbering flow from the merge source into the target document; the
			// target's own content stays.
			CombineWithDocument(mergeSource.GetCurrentTemplateData<WordProcessingDocContainer>().Document, target.Document);
			content.SetCurrentTemplateData(target);
			// Custom XML parts are merged after the target data is set, so they reach the combined
			// document.
			TemplateHelper.MergeCustomXmlParts(content, mergeSource);
		}

		// This meta template does not support subtemplate merging
		public override void MergeSubTemplate(CreationContext context, ContentContainer target, System.Collections.Generic.List<(string, int, ContentContainer)> subContents)
		{
			// Callers must check the sub-template capability before calling; this type always
			// throws here.
			throw new NotSupportedException("WordStyleTemplate does not support merging sub templates.");
		}

		/// <summary>
		/// Hidden from users; it is reached only through inheritance by other meta templates.
		/// </summary>
		public override bool CanBeUsedByUser => false;
	}
}
