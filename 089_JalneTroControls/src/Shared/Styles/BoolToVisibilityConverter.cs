using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneTro.Controls.Shared.Styles
{
    /// <summary>
    /// true shows the element; false or no value collapses it.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool visible && visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
