using System;
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.PowerPoint
{
	[Export(typeof(IMetaTemplate))]
	public class PowerPointTemplate : BaseMetaTemplate
	{
		// Do not change this id after publication, since it is a relation to the define document 
		public static readonly Guid ID = new Guid("A2C9B700-86CD-4481-A17F-533FE9C504A2");
		public override Guid Id => ID;
		
		public override string Name => Resource.PowerPointTemplateTitle;
		public override IApplication Application => MicrosoftPowerPoint.Application;
		public override string ContentType => "PowerPoint Template";
		public override byte[] GetEmptyTemplate() => Resource.Powertemplate;

		// Return an icon which indicates the type of the template for the user. In this case no icon is required.
		public override Bitmap GetIcon(int dimension)
		{
			// Returns null for every size, so callers must handle a missing icon.
			return null;
		}
	}
}
