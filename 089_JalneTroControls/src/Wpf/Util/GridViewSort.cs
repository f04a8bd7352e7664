using System.Windows;

namespace JalneTro.Controls.Wpf.Util
{
    /// <summary>
    /// Attached to a GridViewColumn: the name of the property its list is sorted by.
    /// </summary>
    public static class GridViewSort
    {
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.RegisterAttached("PropertyName", typeof(string), typeof(GridViewSort), new PropertyMetadata(null));

        public static string GetPropertyName(DependencyObject obj) => (string)obj.GetValue(PropertyNameProperty);

        public static void SetPropertyName(DependencyObject obj, string value) => obj.SetValue(PropertyNameProperty, value);
    }
}
