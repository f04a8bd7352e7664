using System.Windows;
using JalneTro.Backstage.ViewModels;

namespace JalneTro.Backstage.Views
{
    /// <summary>
    /// Backstage page of help, versions, logs and error reports.
    /// </summary>
    public partial class TabItemHelp
    {
        public TabItemHelp()
        {
            InitializeComponent();
        }

        private TabItemHelpViewModel ViewModel => (TabItemHelpViewModel)DataContext;

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StartHelp(sender);
        }

        private void LogFolder_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenLogFolder();
        }

        private void SendReport_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SendReport();
        }

        private void TestManager_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenTestManager();
        }

        private void PerformanceStatistics_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenPerformanceStatistics();
        }
    }
}
