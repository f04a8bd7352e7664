/*
 * Properties tab that applies the active theme, holds two selectors fixed at their first entry,
 * and lets a click anywhere on an item grid toggle that item's check.
 */
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorTabProperties.xaml
    /// </summary>
    public partial class EditorTabProperties : UserControl
    {
        public EditorTabProperties()
        {
            this.InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();

            // Workaround, because IsReadonly Property is not working
            ListDocumentLanguages.SelectedIndex = 0;
            TagComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Every selection change snaps back to index 0, so the list always shows its first entry;
        /// once index 0 is selected, assigning it again raises no further event.
        /// </summary>
        private void ListDocumentLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListDocumentLanguages.SelectedIndex = 0;
        }

        private void TagComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TagComboBox.SelectedIndex = 0;
        }

        private void CheckBoxItemGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Items whose data context does not implement IChecked are left alone and the click
            // keeps routing; for IChecked items the state flips and Handled stops further routing.
            IChecked element = (sender as FrameworkElement).DataContext as IChecked;

            if (element != null)
            {
                element.IsChecked = !element.IsChecked;
                e.Handled = true;
            }
        }
    }
}
