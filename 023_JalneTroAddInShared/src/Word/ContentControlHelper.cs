/*
 * Resizes a base64-encoded picture to the picture placeholder of a Word content control.
 * FitPicture reads the drawing extent from the control's WordOpenXML, draws the decoded image onto
 * a canvas of that size using the rectangle from FitIntoRectangle, and returns the re-encoded
 * image through the ref parameter. When no usable extent is found, content is left unchanged.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using NetOffice.WordApi;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Shared.Word
{
    public class ContentControlHelper
    {
        public static void FitPicture(ContentControl contentcontrol, ref string content)
        {
            var xDoc = XDocument.Parse(contentcontrol.Range.WordOpenXML);
            XmlNamespaceManager nsManager = XmlHelper.CreateNamespaceManager();

            // Attributes flattens every wp:extent in the range, so cx and cy below come from the
            // first extent element that carries each of them.
            var extent = ((IEnumerable)xDoc.XPathEvaluate("//wp:extent", nsManager)).Cast<XElement>().Attributes();

            // Word OpenXml stores extent (width, height) in EMUs 
            int newWidth = extent.Where(a => a.Name == "cx").Select(x => EmuUnit.EmuToPixels(int.Parse(x.Value))).FirstOrDefault();
            int newHeight = extent.Where(a => a.Name == "cy").Select(y => EmuUnit.EmuToPixels(int.Parse(y.Value))).FirstOrDefault();
            // A missing attribute yields 0 through FirstOrDefault, so a range with no drawing
            // extent returns here with content untouched; int.Parse throws on a non-integer value.
            if (newWidth <= 0 || newHeight <= 0)
            {
                return;
            }

            using (var stream = new MemoryStream(System.Convert.FromBase64String(content)))
            {
                using (var image = Image.FromStream(stream))
                {
                    // RawFormat is kept so the result is saved in the same image format the
                    // content was decoded from.
                    var format = image.RawFormat;
                    var srcRect = image.Size;
                    // The canvas takes the placeholder size and the source pixel format (32bpp ARGB
                    // for indexed formats), so the fitted picture is centred on nothing and padded
                    // on the right or bottom.
                    using (var bitmap = new Bitmap(newWidth, newHeight, (image.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : image.PixelFormat))
                    {
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.FillRectangle(new SolidBrush(Color.Transparent), 0, 0, bitmap.Size.Width, bitmap.Size.Height);
                            var destRect = FitIntoRectangle(new Rectangle(new Point(0, 0), srcRect), new Rectangle(new Point(0, 0), bitmap.Size));
                            graphics.DrawImage(image, destRect);
                        }
                        using (var resultStream = new MemoryStream())
                        {
                            bitmap.Save(resultStream, format);
                            stream.Flush();
                            content = System.Convert.ToBase64String(resultStream.ToArray());
                        }
                    }
                }
            }
        }

        private static Rectangle FitIntoRectangle(Rectangle srcRect, Rectangle destRect)
        {
            // Comparing height-to-width quotients picks the limiting side: a source flatter than
            // the target is scaled by width, otherwise by height, so the result fits inside
            // destRect and keeps its aspect ratio.
            var srcRectAspectQuotient = srcRect.Height / (double)srcRect.Width;
            var destRectAspectQuotient = destRect.Height / (double)destRect.Width;
            var scale = srcRectAspectQuotient < destRectAspectQuotient
              ? destRect.Width / (double)srcRect.Width
              : destRect.Height / (double)srcRect.Height;

            // Example: fitting 400x200 into 100x100 gives quotients 0.5 and 1, so scale is 100/400
            // = 0.25 and the result is 100x50 at the origin; a size of 12.5 rounds away from zero
            // to 13.
            return new Rectangle(0, 0, (int)System.Math.Round(srcRect.Width * scale, System.MidpointRounding.AwayFromZero), (int)System.Math.Round(srcRect.Height * scale, System.MidpointRounding.AwayFromZero));
        }
    }
}
