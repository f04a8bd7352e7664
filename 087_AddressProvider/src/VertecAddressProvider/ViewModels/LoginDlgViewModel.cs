/*
 * View model for the Vertec login dialog, holding the typed user and password and allowing save
 * only once a user is entered.
 */
using AddressProvider.VertecAddressProvider.Views;
using JalneTro.Controls;
using JalneTro.Core.DialogService;

namespace AddressProvider.VertecAddressProvider.ViewModels
{
    internal class LoginDlgViewModel : BaseModel, IDialogViewModel
    {
        public string User
        {
            get => user;
            set
            {
                user = value;
                // Only CanSave is notified, because its value is derived from User.
                RaisePropertyChanged(() => CanSave);
            }
        }

        public string Password { get; set; }

        public bool CanSave => !string.IsNullOrEmpty(User);

        public LoginDlgViewModel(IDialogService dialogService)
        {
            // Registers the view for this view model type so the dialog service can show it.
            dialogService.RegisterView<LoginDlgView, LoginDlgViewModel>();
        }

        #region IDialogViewModel member

        public bool CanClose() => true;


        public void Close()
        {
        }

        private string user;
        #endregion
    }
}
