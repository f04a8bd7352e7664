using System;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace JalneTro.UI.Components
{
    /// <summary>
    /// Image helpers of the editors: decoding, scaling down, PNG bytes and export to a file.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Decodes the image, scaled down so that neither side exceeds maxSize; smaller images
        /// keep their size.
        /// </summary>
        public static BitmapSource Resize(byte[] imageData, int maxSize)
        {
            var frame = BitmapFrame.Create(new MemoryStream(imageData));
            var scale = Math.Min(1.0, (double)maxSize / Math.Max(frame.PixelWidth, frame.PixelHeight));
            return scale < 1.0 ? new TransformedBitmap(frame, new System.Windows.Media.ScaleTransform(scale, scale)) : (BitmapSource)frame;
        }

        public static byte[] GetAsByteArray(this BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        public static void ExportImage(this BitmapSource image)
        {
            image.GetAsByteArray().ExportImage();
        }

        /// <summary>
        /// Lets the user choose a file and writes the image data there.
        /// </summary>
        public static void ExportImage(this byte[] imageData)
        {
            var dialog = new SaveFileDialog { Filter = "*.png|*.png|*.*|*.*", FileName = "preview.png" };
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllBytes(dialog.FileName, imageData);
            }
        }
    }
}
