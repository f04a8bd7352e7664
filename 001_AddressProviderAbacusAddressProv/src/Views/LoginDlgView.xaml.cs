using System.Windows;
using System.Windows.Controls;
using AddressProvider.AbacusAddressProvider.ViewModels;

namespace AddressProvider.AbacusAddressProvider.Views
{
    public partial class LoginDlgView : UserControl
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
            Window.GetWindow(this).DialogResult = true;
        }
    }
}
