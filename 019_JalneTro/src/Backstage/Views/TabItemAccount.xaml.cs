using System.Windows;
using JalneTro.Backstage.ViewModels;

namespace JalneTro.Backstage.Views
{
    /// <summary>
    /// Backstage page of the connection: service, sign-in, data sources and client updates.
    /// </summary>
    public partial class TabItemAccount
    {
        public TabItemAccount()
        {
            InitializeComponent();
        }

        public MainView MainView { get; set; }

        private TabItemAccountViewModel ViewModel => DataContext as TabItemAccountViewModel;

        public void InvokeOnNavigatedToInViewModel()
        {
            ViewModel?.OnNavigatedTo();
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Login(true);
        }

        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Logout();
        }

        private void Restart_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RestartAndResetCache();
        }

        private void SwitchToPrimary_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.RestartResetCacheAndSwitchToPrimary();
        }

        private void CloseAndClean_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).InitiateShutdown(true);
        }
    }
}
