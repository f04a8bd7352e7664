using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalneTro.Controls
{
    /// <summary>
    /// A check box whose label is a text box, so the user can edit the label; the label text is
    /// TextContent.
    /// </summary>
    public class InputCheckBox : CheckBox
    {
        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register(
            nameof(TextContent), typeof(string), typeof(InputCheckBox));

        public InputCheckBox()
        {
            var textBox = new TextBox { MinWidth = 100 };
            textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(this.TextContent))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            this.Content = textBox;
        }

        public string TextContent
        {
            get => (string)this.GetValue(TextContentProperty);
            set => this.SetValue(TextContentProperty, value);
        }
    }
}
