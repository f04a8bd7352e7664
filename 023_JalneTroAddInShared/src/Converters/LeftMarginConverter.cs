using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;

namespace JalneTro.AddIn.Shared.Converters
{
    /// <summary>
    /// Indents a TreeViewItem's internal component StackPanel.  
    /// </summary>
    public class LeftMarginConverter : IValueConverter
    {
        public double Indent { get; set; }

        public Thickness Margin { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var model = (value as ContentPresenter)?.Content as IMarginObject;

            // The model item is bound to the internal StackPanel
            // and is indented based on the depth of the container

            if (model != null)
            {
                // Depth 2 gives Indent * -1 + Margin.Left + 12, so with Indent 19 and Margin.Left
                // 0 the left edge is -7. Depths below 3 pull the model item left of Margin.Left.
                return model.GetDepth() == 2 ? 
                    new Thickness(Indent * (model.GetDepth() - 3) + Margin.Left + 12, Margin.Top, Margin.Right, Margin.Bottom) : 
                    new Thickness(Indent * (model.GetDepth() - 3) + Margin.Left, Margin.Top, Margin.Right, Margin.Bottom);
            }

            #region check TreeViewItems

            // The StackPanel is bound to the TreeViewItem
            // and is indented based on its depth

            var item = value as TreeViewItem;

            // Only reached when the value is not a ContentPresenter holding an IMarginObject, so a
            // model match always takes precedence over the container depth.
            if (item != null)
            {
                // Depths 0 and 1 keep the plain margin, so top-level items are not indented.
                if (item.GetDepth() < 2) return new Thickness(Margin.Left, Margin.Top, Margin.Right, Margin.Bottom);

                // Depth 4 with Indent 19 and Margin.Left 5 gives 19 * 3 + 5 = 62.
                return new Thickness(Indent * (item.GetDepth() - 1) + Margin.Left, Margin.Top, Margin.Right, Margin.Bottom);
            }

            #endregion

            // Any other value gets a zero margin, which also drops the configured Margin.
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both converters are one-way; a two-way binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}
