using System;
using System.IO;
using NetOffice.OfficeApi.Enums;

namespace JalneTro.AddIn.Shared.Binding
{
	/// <summary>
	/// Wraps one PowerPoint presentation and its custom XML parts.
	/// </summary>
	public class Presentation : OfficeBase
	{
		private readonly NetOffice.PowerPointApi.Presentation powerPointPresentation;

		public Presentation(NetOffice.PowerPointApi.Presentation powerPointPresentation)
		{
			this.powerPointPresentation = powerPointPresentation;
			this.xmlParts = new CustomXmlPartCollection(this, this.powerPointPresentation.CustomXMLParts);
		}

		public NetOffice.PowerPointApi.Presentation PowerPointPresentation
		{
			get { return this.powerPointPresentation; }
		}

		public bool IsClosing { get; set; }

		/// <summary>
		/// Adds a bound shape to the current slide. The shape is named "###" plus the node id, the
		/// name the document engine rebinds; an Image node becomes a picture, any other a text box.
		/// </summary>
		public void InsertShape(string id, string name, string text)
		{
			var shapes = ((NetOffice.PowerPointApi.Slide)this.powerPointPresentation.Application.ActiveWindow.View.Slide).Shapes;
			NetOffice.PowerPointApi.Shape shape;
			if (name == "Image")
			{
				var tempFile = Path.GetTempFileName();
				try
				{
					File.WriteAllBytes(tempFile, Convert.FromBase64String(text));
					shape = shapes.AddPicture(tempFile, MsoTriState.msoFalse, MsoTriState.msoTrue, 0, 0);
				}
				finally
				{
					File.Delete(tempFile);
				}
			}
			else
			{
				shape = shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 200, 50);
				shape.TextFrame.TextRange.Text = text;
			}

			shape.Name = "###" + id;
		}
	}
}
