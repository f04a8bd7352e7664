using JalneTro.Controls.Helper;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;

namespace JalneTro.Organization.Views
{
    /// <summary>
    /// Shows the GDI+ image of an image field (FieldImageViewModel.Image) as a WPF image source.
    /// </summary>
    public class FieldImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Image image))
            {
                return null;
            }

            using (var bitmap = new Bitmap(image))
            {
                return bitmap.ToBitmapImage();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
