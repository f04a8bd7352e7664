/*
 * Backs the account tab of the backstage view. It shows the service address, authentication kind,
 * active data source and service version, and it drives login, logout, data source switching and
 * client updates. The constructor subscribes to connectivity, client-version and synchronization
 * events. Each connectivity change rebuilds the connection info, re-raises the bound properties
 * and re-evaluates the switch command. Switching data source syncs first and then restarts the
 * application with the chosen id, while reinitializing sets a cache reset key and restarts. Login
 * calls are serialized by a semaphore and share a counter that keeps the login button disabled
 * until every pending call has released it.
 */
using System;
using System.Windows;
using System.ComponentModel.Composition;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using IdentityModel.OidcClient;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Core.Helper;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Events;
using JalneTro.Core.WaitDialog;
using JalneTro.UI.Components.Shared.MessageBox;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using JalneTro.Shared.Helper;

namespace JalneTro.Backstage.ViewModels
{
    [Export]
    public class TabItemAccountViewModel : NotificationObject
    {
        private readonly IRepositoryProxy repositoryProxy;
        private ConnectedDatasourceDto selectedDatasource;
        private bool _oidcWindowOpen;
        /// <summary>
        /// Number of Login calls still holding the button disabled. Each Login increments it once
        /// and releases it once, so the button is enabled only when the count is back at zero.
        /// </summary>
        private int _loginButtonEnabledWhenZero;

        #region ctor + private functions

        /// <summary>
        /// MEF supplies the repository proxy. The event handlers attached here feed every refresh
        /// of this view model.
        /// </summary>
        [ImportingConstructor]
        public TabItemAccountViewModel(IRepositoryProxy repositoryProxy)
        {
            this.repositoryProxy = repositoryProxy;
            // The command is enabled only while a data source is selected. CanChangeDatasource
            // also refreshes the button text and tooltip each time its state is re-evaluated.
            ChangeOrReinitializeDatasourceCommand = new DelegateCommand(ChangeDatasourceInternal, CanChangeDatasource);
            // Update is available only while ConnectivityManager reports a newer client version,
            // and ClientVersionChanged re-queries this.
            UpdateCommand = new DelegateCommand(OpenUpdateLink, () => ConnectivityManager.HasNewVersion());
            ConnectivityManager.ConnectivityChanged += (sender, args) =>
            {
                //when we are in Oidc Mode and suddenly are connected with the ServiceHost without ever going through the Login-Button
                //lets restart the client to be sure to work in the correct mode (as this should happen only when no Cache has been generated so far)
                if (args.OldState == ConnectionState.OidcPage &&
                    args.NewState == ConnectionState.Connected &&
                    repositoryProxy.LastSucceededSyncTime == DateTime.MinValue)
                {
                    Trace.TraceInformation(
                        "Client connected to Service after oidc login, but no Cache found, restart the Client.");
                    ApplicationHelper.RestartJalneTro();
                }

                // RefreshConnectionInfo raises most of its own properties but not
                // CurrentServiceAddress or the two visibility flags, which are raised here so they
                // read the fresh state.
                RefreshConnectionInfo();
                RaisePropertyChanged(() => DatabaseAdministrationVisibility);
                RaisePropertyChanged(() => DatabaseInformationVisibility);
                RaisePropertyChanged(() => CurrentAuthAddress);
                RaisePropertyChanged(() => CurrentDatasourceName);
                RaisePropertyChanged(() => CurrentServiceAddress);
                ChangeOrReinitializeDatasourceCommand.RaiseCanExecuteChanged();
                // The login, logout, restart and close flags all depend on ConnectionState, so
                // they are re-raised together.
                RefreshAuthControls();
            };
            ConnectivityManager.ClientVersionChanged += (sender, args) =>
            {
                // These are raised by name rather than by expression, so renaming HasClientUpdate
                // or UpdateMessage requires changing these strings too.
                RaisePropertyChanged("HasClientUpdate");
                RaisePropertyChanged("UpdateMessage");
                UpdateCommand.RaiseCanExecuteChanged();
            };
            repositoryProxy.SynchronizeFinishedEvent += (sender, args) =>
            {
                // After each sync, the entry list, the selection and the administration visibility
                // are re-evaluated by the bindings.
                RaisePropertyChanged(() => DatabaseAdministrationVisibility);
                RaisePropertyChanged(() => ConnectedDatabaseEntries);
                RaisePropertyChanged(() => SelectedDatasource);
            };
        }
        #endregion


        #region Interface Implementation
        #region Auto Properties
        /// <summary>
        /// False when nothing is selected, so bindings need no null check.
        /// </summary>
        public bool SelectedConnectionIsPrimary => (SelectedDatasource != null) && SelectedDatasource.IsPrimary;

        /// <summary>
        /// Sets and gets the SelectedDatasource property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ConnectedDatasourceDto SelectedDatasource
        {
            get { return selectedDatasource; }
            set
            {
                // Raises even when the value is unchanged, and re-evaluates the switch command,
                // which in turn refreshes its text and tooltip.
                selectedDatasource = value;
                RaisePropertyChanged(() => SelectedDatasource);
                RaisePropertyChanged(() => SelectedConnectionIsPrimary);
                ChangeOrReinitializeDatasourceCommand.RaiseCanExecuteChanged();
            }
        }

        public string CurrentServiceAddress { get; set; }
        public string CurrentAuthAddress { get; set; }
        public string CurrentDatasourceName { get; set; }
        public string CurrentServiceVersion { get; set; }
        /// <summary>
        /// Copy of the selection taken at the end of each RefreshConnectionInfo. Comparing it with
        /// SelectedDatasource tells a switch apart from a reinitialize.
        /// </summary>
        public ConnectedDatasourceDto ActiveDatasource { get; set; }

        #endregion Auto Properties

        /// <summary>
        /// True while a login or logout window is being awaited. Login reads it to cancel an open
        /// window before queueing behind the semaphore.
        /// </summary>
        public bool OidcWindowOpen
        {
            get { return _oidcWindowOpen; }
            set
            {
                _oidcWindowOpen = value;
                RaisePropertyChanged(() => OidcWindowOpen);
            }
        }

        public bool LoginButtonDisabled
        {
            // Disabled while any Login call has not released its hold. For example, two
            // overlapping calls push the counter to 2, and one release leaves it at 1, so the
            // button is still disabled.
            get { return _loginButtonEnabledWhenZero != 0; }
        }

        


        private void DisableLoginButton()
        {
            // Interlocked because the release can come from the timer's thread-pool callback as
            // well as from the calling thread.
            Interlocked.Increment(ref _loginButtonEnabledWhenZero);
            RaisePropertyChanged(() => LoginButtonDisabled);
        }

        private void ResetLoginButtonIfNotYetDone(ref int resetLoginButtonDoneWhenNotZero)
        {
            // Exchange sets the per-call flag to 1 and returns its old value. Only the first of
            // the timer callback and the finally block therefore decrements, and the second sees 1
            // and does nothing.
            var alreadySet = Interlocked.Exchange(ref resetLoginButtonDoneWhenNotZero, 1);
            if (alreadySet == 0)
            {
                Interlocked.Decrement(ref _loginButtonEnabledWhenZero);
                RaisePropertyChanged(() => LoginButtonDisabled);
            }
        }

        public DelegateCommand ChangeOrReinitializeDatasourceCommand { get; set; }

        public DelegateCommand UpdateCommand { get; }

        public Visibility DatabaseInformationVisibility
        {
            get
            {
                if (!ConnectivityManager.IsConnected())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility DatabaseAdministrationVisibility
        {
            get
            {
                // Administration is hidden when disconnected and also in trial mode, while
                // information is hidden only when disconnected.
                if (!ConnectivityManager.IsConnected() || ConnectivityManager.IsInTrialMode)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public ObservableCollection<ConnectedDatasourceDto> ConnectedDatabaseEntries { get; private set; }

        public bool ShowLogin
        {
            get { return ConnectivityManager.ConnectionState == ConnectionState.OidcPage; }
        }

        public bool ShowRestart
        {
            get
            {
                // Restart is offered when there is no cache, or when the connection is lost before
                // any sync has succeeded (LastSucceededSyncTime is still MinValue).
                return ConnectivityManager.ConnectionState == ConnectionState.NoCache ||
                       (ConnectivityManager.ConnectionState == ConnectionState.ConnectionLost &&
                        repositoryProxy.LastSucceededSyncTime == DateTime.MinValue);
            }
        }

        public bool ShowCloseAndClean
        {
            get { return ConnectivityManager.ConnectionState == ConnectionState.OutOfWorkingHours; }
        }

        public bool ShowLogout
        {
            get
            {
                // Logout needs CanLogout and either an established connection or an OIDC
                // validation still in progress.
                return ConnectivityManager.CanLogout() &&
                       (ConnectivityManager.IsConnected() ||
                        ConnectivityManager.ConnectionState == ConnectionState.OidcValidating);
            }
        }
        #endregion
        #region Clientupdates
        public bool HasClientUpdate => ConnectivityManager.HasNewVersion();

        public string UpdateMessage
        {
            get
            {
                // Falls back to the plain update text when there is no update info or it yields no
                // message.
                return ConnectivityManager.WindowsClientUpdateInfo?.GetUpdateMessage(Resources.ClientUpdate_Text) ??
                       Resources.ClientUpdate_Text;
            }
        }

        private void OpenUpdateLink()
        {
            // Reached through UpdateCommand, which is enabled only while HasNewVersion is true.
            Process.Start(ConnectivityManager.WindowsClientUpdateInfo.UpdateWebLink);
        }

        /// <summary>
        /// Wie ist die aktuelle Verbindung zum Service
        /// (Wird vom Konnektivity Handler aufgerufen)
        /// </summary>
        private void RefreshConnectionInfo()
        {
            CurrentServiceAddress = ConnectivityManager.ServiceUrl;
            // Authenticator values other than these three leave CurrentAuthAddress unchanged.
            switch (ConnectivityManager.UsedAuthenticator)
            {
                case Authenticator.None:
                    CurrentAuthAddress = Resources.AuthenticatorWindows;
                    break;

                case Authenticator.Oidc:
                case Authenticator.ClientCredentials:
                    CurrentAuthAddress = Resources.AuthenticatorOidc;
                    break;
            }

            if (ConnectivityManager.IsConnected())
            {
                Trace.TraceInformation("RefreshConnectionInfo invoked with {0} ConnectedDatasources.",
                    ConnectivityManager.ConnectedDatasources?.Count ?? 0);
                var isReadonly = ConnectivityManager.IsReadonly;
                // With no active entry, CurrentDatasourceName keeps its previous value.
                var ds = ConnectivityManager.ConnectedDatasources.FirstOrDefault(x => x.IsActive);
                if (ds != null)
                {
                    // Without a database name, the data source name is shown. Otherwise it is
                    // DbName@DbHost, e.g. DbName "crm" and DbHost "sql01" give "crm@sql01", with
                    // the read-only suffix appended for read-only connections.
                    if (string.IsNullOrWhiteSpace(ds.DbName))
                    {
                        CurrentDatasourceName = ds.Name + (isReadonly
                                                    ? Resources.BackstageConnectivityDatasourceIsReadonly
                                                    : "");
                    }
                    else
                    {
                        CurrentDatasourceName = ds.DbName + "@" + ds.DbHost + (isReadonly
                                                    ? Resources.BackstageConnectivityDatasourceIsReadonly
                                                    : "");
                    }
                }
                // A new collection is built on each refresh, sorted by name. Bindings pick it up
                // through the change notification raised below.
                ConnectedDatabaseEntries = new ObservableCollection<ConnectedDatasourceDto>(
                    ConnectivityManager.ConnectedDatasources.OrderBy(x => x.Name));
                // Expects at most one active entry, since SingleOrDefault throws if there are
                // more. Going through the setter also re-evaluates the switch command.
                SelectedDatasource = ConnectedDatabaseEntries.SingleOrDefault(x => x.IsActive);
                CurrentServiceVersion = string.IsNullOrEmpty(ConnectivityManager.ServiceVersion)
                    ? Resources.ServiceVersionUnknown
                    : ConnectivityManager.ServiceVersion;
            }
            else
            {
                ConnectedDatabaseEntries = new ObservableCollection<ConnectedDatasourceDto>();
                // When disconnected, every field shows n/a and the selection is cleared, which
                // disables the switch command.
                CurrentAuthAddress = "n/a";
                CurrentDatasourceName = "n/a";
                SelectedDatasource = null;
                CurrentServiceVersion = "n/a";
            }

            // Active and selected now match, so the button reads as reinitialize until the user
            // picks another entry.
            ActiveDatasource = SelectedDatasource;

            RaisePropertyChanged(() => ActiveDatasource);
            RaisePropertyChanged(() => CurrentAuthAddress);
            RaisePropertyChanged(() => CurrentDatasourceName);
            RaisePropertyChanged(() => ConnectedDatabaseEntries);
            RaisePropertyChanged(() => SelectedDatasource);
            RaisePropertyChanged(() => CurrentServiceVersion);
        }

        #endregion
        #region Database switch

        private void ChangeDatasourceInternal()
        {
            // It is a switch when nothing was active yet or the selected id differs, and a
            // reinitialize of the same source otherwise. SelectedDatasource is set here because
            // the command is only enabled then.
            var changesDatasource = (ActiveDatasource == null || SelectedDatasource.Id != ActiveDatasource.Id);
            var dialog = GenericMessageBox
                .ShowDialog<bool?>(Application.Current.MainWindow, ChangeOrReinitializeDatasourceText,
                    changesDatasource
                        ? Resources.DatabaseChangeWarningText
                        : Resources.DatabaseReinitText);

            if (changesDatasource)
            {
                dialog
                    .WithButton(Resources.DatabaseSyncAndRestart, true,
                        icon: FontAwesome.WPF.FontAwesomeIcon.Refresh)
                    .WithButton(Resources.ButtonCancel, false, isCancel: true)
                    .Show((result) =>
                    {
                        if (result ?? false)
                        {
                            // Declared as a named local function so that it can be detached again
                            // when the sync cannot be started.
                            void OnSynchronizeFinished(object sender, SynchronizedFinishedEventArgs args)
                            {
                                // Marshals to the UI thread, where the wait dialog is stopped and
                                // the restart is issued.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    WaitDialogController.Stop(true, true);

                                    if ((SelectedDatasource == null) || (repositoryProxy == null))
                                    {
                                        Trace.TraceError("Error changing datasource: SelectedDatasource or RepositoryProxy are null");
                                        return;
                                    }
                                    Trace.TraceInformation("ChangeDatasource Sync-Operation with former DB finished - next datasource will be: {0} (IsPrimary: {1})", SelectedDatasource.Id, SelectedDatasource.IsPrimary);
                                    // The cache is kept because the former database was just
                                    // synced, and the restart then opens the selected one.
                                    ChangeFinished(false);
                                });
                            }

                            repositoryProxy.SynchronizeFinishedEvent += OnSynchronizeFinished;

                            WaitDialogController.Start(Resources.WaitDialogMessageSynchronizeData,
                                    WindowHandleHelper.GetActiveWpfWindow());
                            Trace.TraceInformation("ChangeDatasource start Sync.");

                            // If TrySync reports failure, the handler is removed so that a later
                            // sync completion does not trigger a restart.
                            if (!repositoryProxy.TrySync(true))
                            {
                                repositoryProxy.SynchronizeFinishedEvent -= OnSynchronizeFinished;
                            }
                        }
                    });
            }
            else
            {
                dialog
                    .WithButton(Resources.DatabaseDontSyncAndRestart, true,
                        icon: FontAwesome.WPF.FontAwesomeIcon.Ban)
                    .WithButton(Resources.ButtonCancel, false, isCancel: true)
                    .Show((result) =>
                    {
                        if (result ?? false)
                        {
                            Trace.TraceInformation("Reset Datasource invoked.");
                            // Reinitializing discards the local cache instead of syncing first.
                            ChangeFinished(true);
                        }
                    });
            }
        }

        private void ChangeFinished(bool clearCache)
        {
            if (clearCache)
            {
                repositoryProxy.SetResetCacheKey();
            }

            // The default database is restarted with Guid.Empty rather than with its own id.
            if (ConnectivityManager.IsDefaultDatabase(SelectedDatasource.Id))
            {
                ApplicationHelper.RestartJalneTro(false, Guid.Empty);
            }
            else
            {
                ApplicationHelper.RestartJalneTro(false, SelectedDatasource.Id);
            }
        }

        public bool CanChangeDatasource()
        {
            RaisePropertyChanged("ChangeOrReinitializeDatasourceText");
            RaisePropertyChanged("ChangeOrReinitializeDatasourceTooltip");
            return SelectedDatasource != null;
        }

        public string ChangeOrReinitializeDatasourceText { get
            {
                // Uses the reinitialize wording only when both values are set and share an id. Any
                // null falls back to the change wording.
                if (ActiveDatasource != null && SelectedDatasource != null &&
                    SelectedDatasource.Id == ActiveDatasource.Id)
                {
                    return Resources.ButtonChangeOrReinitializeDatasourceReinitText;
                }

                return Resources.ButtonChangeOrReinitializeDatasourceChangeText;
            }
        }

        public string ChangeOrReinitializeDatasourceTooltip
        {
            get
            {
                if (ActiveDatasource != null && SelectedDatasource != null &&
                    SelectedDatasource.Id == ActiveDatasource.Id)
                {
                    return Resources.ButtonChangeOrReinitializeDatasourceReinitTooltip;
                }

                return Resources.ButtonChangeOrReinitializeDatasourceChangeTooltip;
            }
        }

        #endregion

        #region Authentication

        public async void Logout()
        {
            // Marked open for the whole wait so that a Login call started meanwhile can see it.
            OidcWindowOpen = true;
            await ConnectivityManager.OidcLogoutWindow();
            // Normal flow can be that both methods (Cancel and Proccess) are called. In this case the second one has no effect due to a volatile flag
            ConnectivityManager.OidcLogoutProcess();
            OidcWindowOpen = false;
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Benutzer den Knopf drückt
        /// </summary>
        public async void Login(bool showFullLoginUi)
        {
            DisableLoginButton();
            var resetLoginButtonDoneWhenNotZero = 0;
            var semaphoreAcquired = false;
            try
            {
                // A new click cancels a window still open from an earlier call, so that call can
                // finish and release the semaphore this one waits for.
                if (OidcWindowOpen)
                    ConnectivityManager.OidcLoginWindowCancel();
                // A semaphore of one serializes login windows. If anything fails before it is
                // acquired, semaphoreAcquired stays false and finally does not release.
                await _loginSemaphore.WaitAsync();
                semaphoreAcquired = true;
                OidcWindowOpen = true;

                // Re-enables the button after 8 seconds even if the window is still open.
                // AutoReset false makes it fire at most once.
                var enableButtonTimer = new System.Timers.Timer(8000)
                {
                    Interval = 8000,
                    AutoReset = false
                };
                LoginResult result;
                // The captured flag lives in the closure, so the ref in the timer callback and the
                // ref in finally both point at the same variable.
                using (enableButtonTimer)
                {
                    enableButtonTimer.Elapsed += (sender, e) =>
                    {
                        // the same as in method return item (in finally) without named return type
                        ResetLoginButtonIfNotYetDone(ref resetLoginButtonDoneWhenNotZero);
                    };
                    enableButtonTimer.Start();
                    result = await ConnectivityManager.OidcLoginWindow(showFullLoginUi);
                    enableButtonTimer.Stop();
                }

                OidcWindowOpen = false;
                // An empty error means success and the result is processed. UserCancel is ignored,
                // and other errors are only traced.
                if (string.IsNullOrWhiteSpace(result.Error))
                {
                    // normal flow can be that both methods (Cancel and Proccess) are called. In this case the first one has no effect due to a volatile flag
                    ConnectivityManager.OidcLoginProcess(result);
                }
                else if (result.Error != null && result.Error != "UserCancel")
                    Trace.TraceError("OidcError occured: " + result.Error);
            }
            finally
            {
                // the same as in method return item (in finally) without named return type
                ResetLoginButtonIfNotYetDone(ref resetLoginButtonDoneWhenNotZero);
                // Release sits in the finally block, so an exception after the wait still frees the
                // semaphore for later Login calls.
                if (semaphoreAcquired)
                    _loginSemaphore.Release();
            }
        }

        /// <summary>
        /// Shared by all Login calls, with an initial and maximum count of one.
        /// </summary>
        private readonly SemaphoreSlim _loginSemaphore = new SemaphoreSlim(1, 1);

        #endregion

        public void OnNavigatedTo()
        {
            // Re-reads the auth button flags each time the tab is shown.
            RefreshAuthControls();
        }

        private void RefreshAuthControls()
        {
            RaisePropertyChanged(() => ShowLogin);
            RaisePropertyChanged(() => ShowLogout);
            RaisePropertyChanged(() => ShowRestart);
            RaisePropertyChanged(() => ShowCloseAndClean);
        }

        #region ButtonActions

        public void RestartResetCacheAndSwitchToPrimary()
        {
            // Sets the cache reset key before restarting. Guid.Empty is the value ChangeFinished
            // passes for the default database.
            repositoryProxy.SetResetCacheKey();
            ApplicationHelper.RestartJalneTro(false, Guid.Empty);
        }

        public void RestartAndResetCache()
        {
            // Same cache reset, but restarts with the default restart arguments.
            repositoryProxy.SetResetCacheKey();
            ApplicationHelper.RestartJalneTro();
        }

        #endregion
    }
}
