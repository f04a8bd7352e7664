/*
 * Loads images embedded as WPF resources through pack URIs. It also converts WPF BitmapImages to
 * System.Drawing bitmaps by encoding them as BMP into a memory stream.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.IO;

namespace JalneTro.Utilities
{
    internal class ImageUtilities
    {
        public static BitmapImage GetBitmapImageFromResource(string assemblyName, string resourceName)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/" + resourceName, UriKind.RelativeOrAbsolute));
        }

        public static System.Drawing.Bitmap ConvertBitmapImageToBitmap(BitmapImage bitmapImage)
        {
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                // Copying the stream-backed bitmap makes the returned one independent of the
                // stream, which is disposed when the using block ends.
                return new Bitmap(new System.Drawing.Bitmap(outStream));
            }
        }
    }
}
