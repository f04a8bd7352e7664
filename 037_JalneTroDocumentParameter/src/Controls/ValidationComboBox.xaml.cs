/*
 * A WPF user control around a ComboBox plus an error image, passing the ComboBox's selection,
 * text, items and SelectionChanged event straight through to it. Unlike the check-box and
 * radio-button wrappers, it keeps no flag recording whether the error image is visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.DocumentParameter.Controls
{
    /// <summary>
    ///     Interaction logic for ValidationComboBox.xaml
    /// </summary>
    public partial class ValidationComboBox : UserControl
    {
        public ValidationComboBox()
        {
            InitializeComponent();
        }

        public string DisplayMemberPath
        {
            get => ComboBox.DisplayMemberPath;
            set => ComboBox.DisplayMemberPath = value;
        }

        public string SelectedValuePath
        {
            get => ComboBox.SelectedValuePath;
            set => ComboBox.SelectedValuePath = value;
        }

        /// <summary>
        /// Returns the inner ComboBox's own live collection, so items added here appear in the list
        /// at once.
        /// </summary>
        public ItemCollection Items => ComboBox.Items;

        public int SelectedIndex
        {
            get => ComboBox.SelectedIndex;
            set => ComboBox.SelectedIndex = value;
        }

        public bool IsEditable
        {
            get => ComboBox.IsEditable;
            set => ComboBox.IsEditable = value;
        }

        public object SelectedValue
        {
            get => ComboBox.SelectedValue;
            set => ComboBox.SelectedValue = value;
        }

        public object SelectedItem
        {
            get => ComboBox.SelectedItem;
            set => ComboBox.SelectedItem = value;
        }

        /// <summary>
        /// When IsEditable is true this holds what the user typed, which need not match any item.
        /// </summary>
        public string Text
        {
            get => ComboBox.Text;
            set => ComboBox.Text = value;
        }

        /// <summary>
        /// Handlers attach to the inner ComboBox, so WPF passes it, not this wrapper, as the
        /// sender.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add => ComboBox.SelectionChanged += value;
            remove => ComboBox.SelectionChanged -= value;
        }

        /// <summary>
        /// Only the image visibility changes: false shows it, true collapses it.
        /// </summary>
        public void SetIsValid(bool isValid)
        {
            ErrorImage.Visibility = isValid ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
