using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// Turns GDI+ bitmaps (e.g. from a Resource.resx) into frozen WPF images; transparency is kept.
    /// </summary>
    public static class GdiToWpfConverter
    {
        public static BitmapSource ConvertGdiToWpf(this Bitmap bitmap) => bitmap.ToBitmapImage();

        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
