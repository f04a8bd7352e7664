/*
 * Picks the detail form template from a boolean item: true gives FullDetailForm and false gives
 * SimpleDetailForm.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.RecipientAddresses.View
{
    public class RecipientDetailTemplateSelector : DataTemplateSelector
    {
        #region Properties

        public DataTemplate FullDetailForm { get; set; }
        public DataTemplate SimpleDetailForm { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any non-bool item, null included, falls through to the base selector.
            var mode = item as bool?;
            if (mode != null)
            {
                return mode.Value ? this.FullDetailForm : this.SimpleDetailForm;
            }

            return base.SelectTemplate(item, container);
        }

        #endregion
    }
}
