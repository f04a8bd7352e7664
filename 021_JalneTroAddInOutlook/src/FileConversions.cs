using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;

namespace JalneTro.AddIn.Outlook
{
	/// <summary>
	/// Turns the XPS export of a mail document into the preview image of its template.
	/// </summary>
	internal static class FileConversions
	{
		/// <summary>
		/// Renders the first page of the XPS file at 96 dpi and returns it as JPEG.
		/// </summary>
		public static byte[] ConvertXpsToJpeg(string xpsFile)
		{
			using (var xps = new XpsDocument(xpsFile, FileAccess.Read))
			{
				var page = xps.GetFixedDocumentSequence().DocumentPaginator.GetPage(0);
				var bitmap = new RenderTargetBitmap((int)page.Size.Width, (int)page.Size.Height, 96, 96, PixelFormats.Pbgra32);
				bitmap.Render(page.Visual);

				var encoder = new JpegBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bitmap));
				using (var stream = new MemoryStream())
				{
					encoder.Save(stream);
					return stream.ToArray();
				}
			}
		}
	}
}
