using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneTro.Controls.Shared.Styles
{
    /// <summary>
    /// Turns a resource key into the text the application's resources hold for it, so a branding
    /// dictionary can replace the text; a key without a text resource shows as itself.
    /// </summary>
    public class CustomerBrandingTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value as string;
            if (key == null)
            {
                return value;
            }

            return Application.Current?.TryFindResource(key) as string ?? key;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
