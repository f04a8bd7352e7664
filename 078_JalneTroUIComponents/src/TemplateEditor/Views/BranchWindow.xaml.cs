/*
 * Code-behind for a dialog that takes the active skin colour as its accent resource and selects
 * all text in the label box once it loads.
 */
using JalneTro.Core.Settings;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for BranchWindow.xaml
    /// </summary>
    public partial class BranchWindow : Window
    {
        public BranchWindow()
        {
            InitializeComponent();

            LabelTextBox.Loaded += LabelTextBox_Loaded;

            this.Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        private void LabelTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            LabelTextBox.SelectAll();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
