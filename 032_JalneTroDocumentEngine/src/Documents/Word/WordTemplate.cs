using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.DocumentEngine.Documents.Word
{
	[Export(typeof(IMetaTemplate))]
	public class WordTemplate : BaseMetaTemplate, Pipeline.TemplatePipeline.IMetaTemplate
	{
		// Do not change this id after publication, since it is a relation to the define document 
		public static readonly Guid ID = new Guid("275AF32E-BC40-45C2-85B7-AFB1C0382653");
		public override Guid Id => ID;
		
		public override string Name => Resource.WordTemplateTitle;
		public override IApplication Application => MicrosoftWord.Application;
		public override bool CanBeSubDocument => true;
		public override byte[] GetEmptyTemplate() => Resource.WordTemplate;
		public override string ContentType => "Word Template";

		public override List<IMetaTemplate> QueryInheritedMetaTemplates()
		{
			// A Word template also takes on the layout and style meta templates, so their merges
			// apply to it as well.
			return new List<IMetaTemplate>{new WordLayoutTemplate(), new WordStyleTemplate()};
		}
		public override bool CanMergeSubDocument => true;

		// Return an icon which indicates the type of the template for the user. In this case no icon is required.
		public override Bitmap GetIcon(int dimension)
		{
			return null;
		}
		
		/// <summary>
		/// Merges the source document into the target document.
		/// </summary>
		/// <param name="context">The current creation context.</param>
		/// <param name="content">The container with the target document inside.</param>
		/// <param name="mergeSource">The container with the source document inside.</param>
		public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
		{
			// A null or empty source resets the target to the built-in blank Word template with
			// this content type.
			if (mergeSource?.IsNull() ?? true)
			{
				content.ContentType = ContentType;
				content.SetCurrentTemplateData(GetEmptyTemplate());
				return;
			}
			
			// The source replaces the target completely, content type included; nothing from the
			// earlier target remains.
			content.ContentType = mergeSource.ContentType;
			content.SetCurrentTemplateData(mergeSource.GetCurrentTemplateData<byte[]>());
		}
		// Defines how a sub template can be merged
		public override void MergeSubTemplate(CreationContext context, ContentContainer target, System.Collections.Generic.List<(string, int, ContentContainer)> subContents)
		{
			// Sub-templates are inserted by the shared merger, using the range and index given
			// with each entry.
			SubTemplateMerger.Merge(context, target, subContents);
		}

		string Pipeline.TemplatePipeline.IMetaTemplate.Id => Id.ToString();
		
	}
}
