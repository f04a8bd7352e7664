/*
 * A themed dialog whose button click sets DialogResult to true, which closes it and reports
 * confirmation to the caller of ShowDialog.
 */
using System.Windows;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.Snippets {
    /// <summary>
    /// Interaction logic for SnippetsOverwriteWindow.xaml
    /// </summary>
    public partial class SnippetsOverwriteWindow {
        public SnippetsOverwriteWindow() {
            InitializeComponent();

            var theme = new JalneTroThemeHelper(Resources);
            theme.ApplyActiveTheme();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
    }
}
