using System.Windows.Controls;

namespace JalneTro.Controls.ColorControls
{
    /// <summary>
    /// Picks one of the ColorItems in its list; it shows their names and its SelectedValue is the
    /// chosen colour.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public ColorPicker()
        {
            this.DisplayMemberPath = nameof(ColorItem.Name);
            this.SelectedValuePath = nameof(ColorItem.Color);
        }
    }
}
