/*
 * Code-behind for a modal dialog that stores the active skin colour under the AccentColor resource
 * key and closes with a true dialog result when its button is clicked.
 */
using JalneTro.Core.Settings;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for CreatorWindow.xaml
    /// </summary>
    public partial class CreatorWindow : Window
    {
        public CreatorWindow()
        {
            InitializeComponent();
            this.Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
