/*
 * A WPF user control pairing a RadioButton with a TextBlock label and an error image, passing the
 * check state, group, label and check events straight through to the inner elements.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.DocumentParameter.Controls
{
    /// <summary>
    ///     Interaction logic for ValidationRadioButton.xaml
    /// </summary>
    public partial class ValidationRadioButton : UserControl
    {
        public ValidationRadioButton()
        {
            InitializeComponent();
        }

        public bool? IsChecked
        {
            get => RadioButton.IsChecked;
            set => RadioButton.IsChecked = value;
        }

        /// <summary>
        /// WPF makes radio buttons with the same group name mutually exclusive, so wrappers sharing
        /// a name act as one choice group.
        /// </summary>
        public string GroupName
        {
            get => RadioButton.GroupName;
            set => RadioButton.GroupName = value;
        }

        public string Text
        {
            get => TextBlock.Text;
            set => TextBlock.Text = value;
        }

        /// <summary>
        /// Kept in step with ErrorImage only by SetIsValid; setting it directly leaves the image
        /// unchanged.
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
        /// Handlers attach to the inner RadioButton, so WPF passes it, not this control, as the
        /// sender.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add => RadioButton.Checked += value;
            remove => RadioButton.Checked -= value;
        }

        public event RoutedEventHandler Indeterminate
        {
            add => RadioButton.Indeterminate += value;
            remove => RadioButton.Indeterminate -= value;
        }

        public event RoutedEventHandler Unchecked
        {
            add => RadioButton.Unchecked += value;
            remove => RadioButton.Unchecked -= value;
        }
    }
}
