using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneTro.Controls
{
    /// <summary>
    /// An editable combo box whose drop-down shows, while the user types, only the items whose text
    /// contains the typed text, ignoring case. Closing the drop-down shows all items again.
    /// </summary>
    public class FilteredComboBox : ComboBox
    {
        public FilteredComboBox()
        {
            this.IsEditable = true;
            this.IsTextSearchEnabled = false;
            this.StaysOpenOnEdit = true;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // These keys move through or pick from the list rather than edit the text.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Tab || e.Key == Key.Escape)
            {
                return;
            }

            var textBox = this.GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (textBox == null)
            {
                return;
            }

            var text = textBox.Text;
            var caret = textBox.CaretIndex;
            this.Items.Filter = item => GetItemText(item).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
            this.IsDropDownOpen = true;

            // Filtering and opening can change or select the text; the typed text and caret stay.
            textBox.Text = text;
            textBox.CaretIndex = caret;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            this.Items.Filter = null;
        }

        /// <summary>
        /// The text a list entry shows: a ComboBoxItem's content, else the item itself.
        /// </summary>
        private static string GetItemText(object item)
        {
            return Convert.ToString((item as ContentControl)?.Content ?? item);
        }
    }
}
