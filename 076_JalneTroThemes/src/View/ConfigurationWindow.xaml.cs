using System.Linq;
using System.Windows;
using JalneTro.Shared.Document;
using JalneTro.Themes.ViewModel;

namespace JalneTro.Themes.View
{
    /// <summary>
    /// Edits the Themes configuration with one tab per colour mode.
    /// </summary>
    public partial class ConfigurationWindow
    {
        public ConfigurationWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => CreateTabs(e.NewValue as ConfigurationViewModel);
        }

        private void CreateTabs(ConfigurationViewModel viewModel)
        {
            Tabs.Items.Clear();
            if (viewModel == null)
                return;

            foreach (var mode in new[] { DocumentColorMode.Color, DocumentColorMode.GrayScale, DocumentColorMode.BlackWhite })
            {
                var tab = new ConfigurationTabItem { Header = mode.ToString(), Type = mode.ToString(), ConfigurationViewModel = viewModel };
                // A colour mode without a group gets one when the tab first asks for its view model.
                var themes = viewModel.Configuration.Themes.FirstOrDefault(t => t.Type == mode.ToString());
                if (themes != null)
                    tab.ViewModel = themes;
                Tabs.Items.Add(tab);
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
