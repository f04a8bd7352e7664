/*
 * Backs the login dialog, holding the entered user, password and client, and allows saving only
 * once a user name is present.
 */
using JalneTro.Core.DialogService;
using JalneTro.Controls;

namespace AddressProvider.AbacusAddressProvider.ViewModels
{
    internal class LoginDlgViewModel : BaseModel, IDialogViewModel
    {
        private string user;

        public string User
        {
            get
            { return user; }
            set
            {
                user = value;
                // CanSave depends only on User, so only this setter notifies it.
                RaisePropertyChanged(() => CanSave);
            }
        }

        public int Client { get; set; }

        public string Password { get; set; }

        public bool CanSave => !string.IsNullOrEmpty(User);

        public LoginDlgViewModel(IDialogService dialogService)
        {
            // Registers the view for this view-model type on every construction, so ShowDialog can
            // resolve the dialog view.
            dialogService.RegisterView<Views.LoginDlgView, LoginDlgViewModel>();
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }
    }
}
