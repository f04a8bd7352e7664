/*
 * A hidden Word meta template with its own id, name and theme icons, but it builds content exactly
 * as the plain Word template does.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.Word
{
	[Export(typeof(IMetaTemplate))]
	public class WordThemeTemplate : BaseMetaTemplate
	{
		// Do not change this id after publication, since it is a relation to the define document 
		public static readonly Guid ID = new Guid("2B9F9478-51B7-49A1-8386-70AB55FD30D0");
		public override Guid Id => ID;
		
		public override string Name => Resource.WordThemeTemplateTitle;
		public override IApplication Application => MicrosoftWord.Application;
		public override byte[] GetEmptyTemplate() => Resource.WordTemplate;
		public override string ContentType => "Word Template";

		/// <summary>
		/// Delegates to a new WordTemplate: an empty or null source gives the empty Word template,
		/// and otherwise the source bytes and content type are copied into the target.
		/// </summary>
		public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
		{
			new WordTemplate().Combine(context, content, mergeSource);
		}

		/// <summary>
		/// Only 16 and 32 match exactly; any other size, for example 24, gets the 64-pixel marker.
		/// </summary>
		public override Bitmap GetIcon(int dimension)
		{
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

		public override bool CanBeUsedByUser => false;
	}
}
