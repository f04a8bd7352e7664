/*
 * Hosts the template picker window. On load it brings itself to the front and puts keyboard focus
 * in the template list. Gallery items can be triggered with Space or Return, which runs their
 * command. The accent color resource is taken from the active skin when the window is constructed.
 */
using System.Windows;
using System.Windows.Input;

namespace JalneTro.TemplatePicker
{
    /// <summary>
    /// Interaktionslogik für TemplatePickerDialog.xaml
    /// </summary>
    public partial class TemplatePickerDialog : Window
    {
        public TemplatePickerDialog()
        {
            this.InitializeComponent();
            Loaded += TemplatePickerDialog_Loaded;
            Resources["AccentColor"] = JalneTro.Core.Settings.SkinColorDefintions.GetColorForActiveSkin();
        }

        void TemplatePickerDialog_Loaded(object sender, RoutedEventArgs e)
        {
            JalneTro.UI.Components.Infrastructure.Misc.ActivateWithTopmost(this);

            // set Keyboard focus in list after window is loaded so shortcutkeys of other tabs stay disabled
            TemplateListBox.Focus();
        }

        /// <summary>
        /// Undoes the selection of the gallery item that raised the event, so list selection never
        /// sticks on a gallery item. The sender is cast to GalleryItem and then to ListBoxItem.
        /// </summary>
        private void GalleryItem_Selected(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Controls.ListBoxItem)(sender as Fluent.GalleryItem)).IsSelected = false;
        }

        /// <summary>
        /// Space and Return act like a click on the focused gallery item; other keys pass through
        /// untouched.
        /// </summary>
        private void GalleryItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Return)
            {
                var item = sender as Fluent.GalleryItem;
                // The command runs only if it accepts the item's own CommandParameter.
                if (item.Command.CanExecute(item.CommandParameter))
                {
                    item.Command.Execute(item.CommandParameter);
                }
            }
        }
    }
}
