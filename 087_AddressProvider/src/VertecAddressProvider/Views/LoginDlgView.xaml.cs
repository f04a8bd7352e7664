using System.Windows;
using AddressProvider.VertecAddressProvider.ViewModels;

namespace AddressProvider.VertecAddressProvider.Views
{
    public partial class LoginDlgView : Window
    {
        public LoginDlgView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox does not bind, so its password is handed over on saving.
        /// </summary>
        private void OnSave(object sender, RoutedEventArgs e)
        {
            ((LoginDlgViewModel)DataContext).Password = password.Password;
            DialogResult = true;
        }
    }
}
