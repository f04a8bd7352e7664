/*
 * A WPF user control pairing a CheckBox with a TextBlock label and an error image, passing the
 * check state, the label text and the check events straight through to those inner elements.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.DocumentParameter.Controls
{
    /// <summary>
    ///     Interaction logic for ValidationCheckBox.xaml
    /// </summary>
    public partial class ValidationCheckBox : UserControl
    {
        public ValidationCheckBox()
        {
            InitializeComponent();
        }

        public bool? IsChecked
        {
            get => CheckBox.IsChecked;
            set => CheckBox.IsChecked = value;
        }

        public string Text
        {
            get => TextBlock.Text;
            set => TextBlock.Text = value;
        }

        /// <summary>
        /// A plain flag that does not drive the image itself; only SetIsValid keeps it in step with
        /// ErrorImage.
        /// </summary>
        public bool IsErrorImageVisible
        {
            get;
            set;
        }
        
        public void SetIsValid(bool isValid)
        {
            ErrorImage.Visibility = isValid ? Visibility.Collapsed : Visibility.Visible;
            IsErrorImageVisible = !isValid;
        }
        
        /// <summary>
        /// Handlers are attached to the inner CheckBox, so WPF passes that CheckBox as the sender,
        /// not this control.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add => CheckBox.Checked += value;
            remove => CheckBox.Checked -= value;
        }

        public event RoutedEventHandler Indeterminate
        {
            add => CheckBox.Indeterminate += value;
            remove => CheckBox.Indeterminate -= value;
        }

        public event RoutedEventHandler Unchecked
        {
            add => CheckBox.Unchecked += value;
            remove => CheckBox.Unchecked -= value;
        }
    }
}
