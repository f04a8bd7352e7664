/*
 * A themed properties dialog that closes with DialogResult true when its button is clicked.
 */
using System.Windows;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.Snippets {
    /// <summary>
    /// Interaction logic for SnippetsPropertiesWindow.xaml
    /// </summary>
    public partial class SnippetsPropertiesWindow {
        public SnippetsPropertiesWindow() {
            InitializeComponent();

            var theme = new JalneTroThemeHelper(Resources);
            theme.ApplyActiveTheme();

            // Copies the window's AccentColor resource onto AccountMenu so the menu resolves the
            // same accent color.
            AccountMenu.Resources["AccentColor"] = Resources["AccentColor"];
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
    }
}
