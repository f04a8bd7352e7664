/*
 * Drives the search mask. Search and NextResults raise the begin event and run SearchRequest in a
 * task; it pings, logs in with decrypted credentials, queries the selected index, raises a result
 * or an error, and always raises the end event. A continuation returns to the calling dispatcher
 * to refresh NextCommand, which depends on the paging bookmark. Credentials come from the
 * configuration for a service user, or else from saved per-user settings that ResetAbacusLogin
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

using AddressProvider.AbacusAddressProvider.Models;

using JalneTro.Controls.Prism;
using JalneTro.Core.DialogService;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Helper;
using JalneTro.Controls;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;

namespace AddressProvider.AbacusAddressProvider.ViewModels
{
    public class SearchMaskViewModel : BaseModel
    {
        private readonly AbacusAddressProvider provider;
        private IDialogService dialogService;

        /// <summary>
        /// Paging position passed by ref to Find. It is empty before the first page and after the
        /// last one, and NextCommand is enabled only while it is non-empty.
        /// </summary>
        private string searchBookmark;
        private IndexModel selectedIndex;

        /// <summary>
        /// Gets or sets the search command.
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }

        /// <summary>
        /// Gets or sets the next command.
        /// </summary>
        public DelegateCommand NextCommand { get; set; }

        /// <summary>
        /// Edits the credentials.
        /// </summary>
        public DelegateCommand EditCredentialCommand { get; set; }

        /// <summary>
        /// Gets the indexes.
        /// </summary>
        /// <value>
        /// The indexes.
        /// </value>
        public IEnumerable<IndexModel> Indexes => provider.Indexes;

        /// <summary>
        /// Gets or sets the index of the selected.
        /// </summary>
        /// <value>
        /// The index of the selected.
        /// </value>
        public IndexModel SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        public SearchMaskViewModel(AbacusAddressProvider provider, IDialogService dialogService)
        {
            this.provider = provider;
            this.dialogService = dialogService;
            SearchCommand = new DelegateCommand(Search, CanSearch);
            NextCommand = new DelegateCommand(NextResults, () => !string.IsNullOrEmpty(searchBookmark));
            // Disabled for a service user, whose configured credentials are what searches use.
            EditCredentialCommand = new DelegateCommand(EditCredentials, () => !IsServiceUser);
        }

        private void EditCredentials()
        {
            ResetAbacusLogin();
        }

        private void NextResults()
        {
            provider.RaiseBeginSearch();
            // Captured on the calling thread before the task starts, so the continuation can
            // marshal back to it; calling CurrentDispatcher inside the task would give the worker
            // thread's dispatcher.
            var currDispatcher = Dispatcher.CurrentDispatcher;

            // Unlike Search, the bookmark is kept, so Find continues after the previous page.
            Task.Factory.StartNew(SearchRequest).ContinueWith(x => currDispatcher.BeginInvoke(new Action(NextCommand.RaiseCanExecuteChanged)));
        }

        public bool ResetAbacusLogin()
        {
            // Prefilled from saved settings; the password field starts empty.
            var resetLoginDlg = new LoginDlgViewModel(dialogService)
            {
                User = JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.User,
                Client = JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Client
            };

            var result = dialogService.ShowDialog(resetLoginDlg, DialogHelper.GetActiveUiWindow());

            // A cancelled dialog or one closed without a result returns false and leaves the
            // settings untouched.
            if (!result.HasValue || !result.Value)
                return false;

            JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.User = resetLoginDlg.User;
            // A null password is stored as an empty string.
            JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Password = resetLoginDlg.Password ?? "";
            JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Client = resetLoginDlg.Client;
            JalneTroSettingsProvider<AbacusAddressProviderSettings>.SaveSettings();

            // A service user's settings are saved but never replace the configured credentials
            // used for searching.
            if (!IsServiceUser)
            {
                User = JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.User;
                Password = JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Password;
                Mandant = JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Client;
            }

            return true;
        }

        private void Search()
        {
            // Prompts when no user has been saved yet; the search goes ahead whatever the dialog
            // returns.
            if (!IsServiceUser && string.IsNullOrEmpty(JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.User))
            {
                ResetAbacusLogin();
            }

            // A new search always starts from the first page.
            searchBookmark = string.Empty;

            provider.RaiseBeginSearch();
            var currDispatcher = Dispatcher.CurrentDispatcher;

            Task.Factory.StartNew(SearchRequest).ContinueWith(x => currDispatcher.BeginInvoke(new Action(NextCommand.RaiseCanExecuteChanged)));
        }

        private void SearchRequest()
        {
            try
            {
                if (provider.AddressWrapper == null)
                {
                    provider.RaiseErrorResult(string.Format(Resource.ErrorVersionNotSupported, provider.Version));
                    return;
                }
                // A failed ping reports PingFailed without a login or logout.
                if (provider.AddressWrapper.Ping())
                {
                    try
                    {
                        bool loggedIn;
                        // The key is disposed once both values are decrypted; User and Password
                        // are passed through DecryptSecretString just before the call.
                        using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
                        {
                            loggedIn = provider.AddressWrapper.Login(Secure.DecryptSecretString(key, User),
                                Secure.DecryptSecretString(key, Password), Mandant);
                        }

                        if (loggedIn)
                        {
                            // Find updates searchBookmark for the next page, and the results are
                            // materialized before the event. A null SelectedIndex throws here and
                            // is reported by the catch below.
                            var candidates = provider.AddressWrapper.Find(SelectedIndex.SearchParams, SelectedIndex.Id, ref searchBookmark);
                            provider.RaiseSearchResult(candidates.ToList());
                        }
                        else
                        {
                            provider.RaiseErrorResult(Resource.LoginFailed);
                        }
                    }
                    finally
                    {
                        // Runs after any successful ping, whether the login failed, Find threw or
                        // results were returned.
                        provider.AddressWrapper.Logout();
                    }
                }
                else
                {
                    provider.RaiseErrorResult(Resource.PingFailed);
                }
            }
            catch (Exception ex)
            {
                provider.RaiseErrorResult(ex.Message);
            }
            finally
            {
                // Always paired with the RaiseBeginSearch call made before the task started.
                provider.RaiseEndSearch();
            }
        }

        internal void Credentials(string user, string password, int mandant)
        {
            // A user that is empty or only whitespace means credentials come from the saved
            // settings.
            IsServiceUser = !string.IsNullOrWhiteSpace(user);
            User = IsServiceUser ? user : JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.User;
            Password = IsServiceUser ? password : JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Password;
            Mandant = IsServiceUser ? mandant : JalneTroSettingsProvider<AbacusAddressProviderSettings>.Settings.Client;

            // IsServiceUser may have changed, and it decides whether EditCredentialCommand can
            // execute.
            EditCredentialCommand.RaiseCanExecuteChanged();
        }

        public bool IsServiceUser { get; set; }

        public int Mandant { get; set; }

        public string Password { get; set; }

        public string User { get; set; }

        /// <summary>
        /// Searching is always enabled.
        /// </summary>
        private bool CanSearch() => true;
    }
}
