/*
 * Turns a bound boolean into an image built from the Bitmap passed as the converter parameter:
 * true gives the normal image, false a greyscale one. Both images for a bitmap are built on first
 * use and kept in static dictionaries keyed by that Bitmap instance, so later calls reuse them.
 * The value must be a boxed bool.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Image = System.Windows.Controls.Image;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    public class ImageEnableConverter : IValueConverter
    {
        private static Dictionary<Bitmap, Image> GreyscaleCache = new Dictionary<Bitmap, Image>();
        private static Dictionary<Bitmap, Image> NormalCache = new Dictionary<Bitmap, Image>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = parameter as Bitmap;
            var mode = (bool)value;

            if (!NormalCache.ContainsKey(source))
            {
                var image = new Image();
                image.Source = Utilities.BitmapToBitmapSource(source, true);
                NormalCache.Add(source, image);
            }
            // The normal image is cached before GreyscaleBitmap is called on the same bitmap, and
            // the greyscale image is then converted from that bitmap.
            if (!GreyscaleCache.ContainsKey(source))
            {
                Utilities.GreyscaleBitmap(source, 170);
                var image = new Image();
                image.Source = Utilities.BitmapToBitmapSource(source, true);
                GreyscaleCache.Add(source, image);
            }
            if (mode)
            {
                // Each call returns a new Image that shares the cached Source, since a WPF element
                // can have only one parent.
                return new Image { Source = NormalCache[source].Source };
            }
            return new Image { Source = GreyscaleCache[source].Source };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
