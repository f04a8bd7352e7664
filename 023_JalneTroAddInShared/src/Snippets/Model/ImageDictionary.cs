using System;
using System.Windows.Media.Imaging;
using JalneTro.Controls.Helper;

namespace JalneTro.AddIn.Shared.Snippets.Model
{
    /// <summary>
    /// Icons of the snippet types, converted once from the resource bitmaps and shared by all tree
    /// items.
    /// </summary>
    public static class ImageDictionary
    {
        private static readonly Lazy<BitmapImage> s_image = new Lazy<BitmapImage>(() => Resource.Image.ToBitmapImage());
        private static readonly Lazy<BitmapImage> s_openXml = new Lazy<BitmapImage>(() => Resource.TextFormatiert.ToBitmapImage());
        private static readonly Lazy<BitmapImage> s_plainText = new Lazy<BitmapImage>(() => Resource.TextUnformatiert.ToBitmapImage());

        public static BitmapImage Image => s_image.Value;

        public static BitmapImage OpenXml => s_openXml.Value;

        public static BitmapImage PlainText => s_plainText.Value;
    }
}
