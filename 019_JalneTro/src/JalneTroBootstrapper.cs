/*
 * Starts the desktop client through Prism's MEF bootstrapper. It builds the composition catalog
 * from the app's own assemblies and plugin folders, resolves the repository and the main view as
 * the shell, and then runs startup on a background STA thread. That thread initializes the
 * repository and uses the last successful sync time to decide whether to sync now, sync later or
 * skip syncing. Each path that does not end in a clean shutdown reaches FinishStartup, which moves
 * to the splash screen's dispatcher to open the main window and then starts the IPC host. A tray
 * icon offers connect, timed offline mode, sync, add-in toggling and shutdown, and queues balloon
 * tips so they appear one after another. The repository field is set in CreateShell and is read by
 * the startup thread, the tray menu and the backstage status code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;
using Fluent;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using JalneTro.Core;
using JalneTro.Core.Behaviour;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.IPC;
using JalneTro.Core.Network;
using JalneTro.Core.Print;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.Events;
using JalneTro.Core.Settings;
using JalneTro.Organization.Controller;
using JalneTro.Ribbon;
using JalneTro.Shared;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shell.Views;
using Xceed.Wpf.Toolkit;
using PdfSharp;
using Tracer = System.Diagnostics.Trace;
using NotifyIcon = System.Windows.Forms.NotifyIcon;
using MenuItem = System.Windows.Forms.MenuItem;
using ContextMenu = System.Windows.Forms.ContextMenu;
using ToolTipIcon = System.Windows.Forms.ToolTipIcon;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace JalneTro
{
    /// <summary>
    /// Prism calls the overrides below during its run sequence: catalogs, container registrations,
    /// shell creation and then InitializeShell. CreateShell must set the repository before
    /// InitializeShell's thread reads it.
    /// </summary>
    public class JalneTroBootstrapper : MefBootstrapper
    {
        #region Private Fields

        /// <summary>
        /// Created on the application dispatcher in SetupNotifyIcon and null before that.
        /// ShowCurrentBalloon and the shutdown paths dereference it.
        /// </summary>
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Parent of the three offline-duration items. ResetOfflineTimer unchecks each child before
        /// a new choice is checked.
        /// </summary>
        private MenuItem offlineMenuItem;
        /// <summary>
        /// On each tick it calls ConnectivityManager.Connect. It keeps ticking at its interval
        /// until ResetOfflineTimer stops it, and only ResetOfflineTimer starts it, and only when a
        /// span is given.
        /// </summary>
        private DispatcherTimer offlineTimer;
        /// <summary>
        /// Assigned in RunWcfHost after the main window has opened. A left click on the tray icon
        /// does nothing while it is still null.
        /// </summary>
        public IJalneTroClientService Service;
        /// <summary>
        /// Resolved in CreateShell and then shared by the startup thread, the sync event handlers,
        /// the tray menu actions and the backstage status text.
        /// </summary>
        private IRepositoryProxy repository;
        /// <summary>
        /// Wraps Service and is opened on a thread-pool task in RunWcfHost.
        /// </summary>
        public IPCServiceHost<IJalneTroClientService> ClientServiceHost;

        /// <summary>
        /// Supplied by the caller. Its Dispatcher is treated as the UI thread for progress updates
        /// and for finishing startup. FinishStartup and ShowSplashScreenMessage do nothing when it
        /// is null.
        /// </summary>
        public readonly SplashScreenView SplashScreen;

        // workaround for broken xaml-deserialziation if library is loaded (lazy) after deserialization of xaml: did not find it anywhere in the internet
        // referencing the namespaces in applicationroot (jalnetro.exe) didn't work either (tested on 3.4).
        private static readonly AllowedSpecialValues xceedLinkerDummy = AllowedSpecialValues.None;
        private static readonly PageSize pdfSharpLinkerDummy;
        private static readonly Microsoft.Windows.Controls.CalendarMode wpfToolkitDummy = Microsoft.Windows.Controls.CalendarMode.Month;

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns null until SetupNotifyIcon has run on the dispatcher.
        /// </summary>
        public NotifyIcon NotifyIcon
        {
            get { return notifyIcon; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the splash view. All real work starts when Prism runs the overrides.
        /// </summary>
        public JalneTroBootstrapper(SplashScreenView splashScreenView)
        {
            SplashScreen = splashScreenView;
        }

        #endregion

        #region Methods

        #region Overrides

        /// <summary>
        /// Exports the container itself as ICompositionService so that parts can import it and
        /// compose further objects at runtime. The base registrations are then added on top.
        /// </summary>
        protected override void RegisterBootstrapperProvidedTypes()
        {
            Container.ComposeExportedValue<ICompositionService>(Container);

            base.RegisterBootstrapperProvidedTypes();
        }

       
        /// <summary>
        /// Resolves the repository first so the startup thread in InitializeShell can use it. The
        /// MainView returned here becomes Prism's Shell, which OpenMainWindow casts back to
        /// MainView.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            repository = Container.GetExportedValue<IRepositoryProxy>();
       
            return Container.GetExportedValue<MainView>();
        }

        /// <summary>
        /// Returns immediately and leaves all slow work to a background thread. That thread ends
        /// either in an application shutdown or in a FinishStartup call, either directly or from
        /// the first-sync finished event.
        /// </summary>
        protected override void InitializeShell()
        {
            Tracer.TraceInformation("InitializeShell invoked.");

            // Marked as a background thread so it does not keep the process alive at exit. It is
            // set to STA before Start, because the apartment state cannot be changed once the
            // thread runs.
            var startupThread = new Thread(() =>
            {
                // Progress is forwarded to the splash screen only while Initialize runs. The
                // handler is detached again so later syncs do not update the splash screen unless
                // it is attached again below.
                repository.SynchronizeProgressEvent += RepositoryOnSynchronizeProgressEvent;
                repository.Initialize();
                repository.SynchronizeProgressEvent -= RepositoryOnSynchronizeProgressEvent;

                var cmds = ProgramArgs.Commands();

                // In clean mode the app shuts down right after repository initialization, with no
                // tray icon, jump list or window.
                if (cmds.Clean)
                {
                    (Application.Current as App)!.InitiateShutdown(true);

                    return;
                }

                ((Application.Current as App)!.Dispatcher).InvokeWithCheckAccess(delegate
                {
                    // The WinForms tray icon and its timer are built on the application dispatcher
                    // thread, not on this worker thread.
                    SetupNotifyIcon();
                });

                // prevent process stay alive if the user has used a non-interactive user session (e.g. Terminal-Services) 
                // and the administrator has  logged the RemoteSession-User off onsite (e.g. not via remote)
                if (JalneTroEnvironment.ConfigValueForShutdownOnDisconnect)
                {
                    // The subscription is made only when the config value is set at startup. The
                    // handler reads the value again when the event fires.
                    SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                }

                SetupJumpList();

                // we don't have to sync on every start
                var lastSync = repository.LastSucceededSyncTime;
                // Example: if the last sync was 3 days ago, 3 + 7 days is still later than now, so
                // no sync runs. The finished event is raised so listeners react as after a sync,
                // and startup completes normally. At 10 days the else branch runs.
                // DateTime.MinValue marks a cache that has never been filled.
                if (lastSync.AddDays(7) > DateTime.Now)
                {
                    repository.RaiseRepositoryOnSynchronizeFinishedEvent();

                    FinishStartup();
                }
                else
                {
                    // no sync has succeeded so far, the database has to be filled first.
                    var filldb = (lastSync == DateTime.MinValue);

                    // we may be online, so let's try to sync
                    if (ConnectivityManager.Connect())
                    {
                        // First run with a connection: the splash screen is shown, unless the
                        // silent switch is set, and startup waits for the sync events instead of
                        // finishing here.
                        if (filldb) // show splash screen if executed the first time
                        {
                            SplashScreen.Dispatcher.InvokeWithCheckAccess(delegate
                            {
                                if (!SplashScreen.IsLoaded)
                                {
                                    // commandline-parameter silent prevents splashscreen
                                    if (!cmds.Silent)
                                        SplashScreen.Show();
                                }
                            });
                            // ShowSplashScreenMessage waits at ContextIdle priority, so the text
                            // is rendered before the sync starts.
                            ShowSplashScreenMessage(Resources.SplashScreenPreparingForFirstUse);

                            // do so asynchronously and wait for progress-events.
                            repository.SynchronizeFinishedEvent += RepositoryOnSynchronizeFinishedEvent;
                            repository.SynchronizeProgressEvent += RepositoryOnSynchronizeProgressEvent;
                            repository.SynchronizeFailedEvent += RepositoryOnSynchronizeFailedEvent;
                            // StartSyncWithTicket reports whether a sync actually began. If it did
                            // not, none of the three handlers would fire, so they are detached and
                            // the window opens in backstage mode without loading printers.
                            var syncStarted = repository.StartSyncWithTicket(true, true);
                            if (!syncStarted)
                            {
                                repository.SynchronizeFinishedEvent -= RepositoryOnSynchronizeFinishedEvent;
                                repository.SynchronizeProgressEvent -= RepositoryOnSynchronizeProgressEvent;
                                repository.SynchronizeFailedEvent -= RepositoryOnSynchronizeFailedEvent;
                                FinishStartup(true, false);
                            }
                        }
                        else
                        {
                            Logger?.Log("JalneTroBootstrapper: Invoke sync in 1 minute because the cache is older than a week.", Category.Info, Priority.Medium);
                            // A one-shot timer: the Tick handler stops it after starting the sync,
                            // and it runs on the application dispatcher 60 seconds after startup
                            // finishes. The cache is older than a week but exists, so the user is
                            // not kept waiting.
                            var delayedSyncStart = new DispatcherTimer(DispatcherPriority.Normal, Application.Current.Dispatcher) { Interval = new TimeSpan(0, 0, 0, 60) };
                            delayedSyncStart.Tick += (sender, args) =>
                            {
                                Logger?.Log("JalneTroBootstrapper: Invoke sync since the cache is older than a week and 1 minute elapsed.", Category.Info, Priority.Medium);
                                repository.StartSyncWithTicket(true, false);
                                delayedSyncStart.Stop();
                            };
                            delayedSyncStart.Start();

                            FinishStartup();
                        }
                    }
                    else
                    {
                        // Offline case: with an empty cache (filldb true) this becomes
                        // FinishStartup(true, false), which means backstage and no printers. With
                        // an existing cache it becomes (false, true), which means a normal start
                        // with printers.
                        FinishStartup(filldb, !filldb);
                    }
                }
            })
            { IsBackground = true };
            // Must run before Start.
            startupThread.SetApartmentState(ApartmentState.STA);
            startupThread.Start();
        }

        /// <summary>
        /// Reacts only to a remote disconnect of the session. Other session switches, such as lock
        /// or console changes, are ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.RemoteDisconnect)
            {
                bool shutdownOnDisconnect = JalneTroEnvironment.ConfigValueForShutdownOnDisconnect;

                if (shutdownOnDisconnect)
                {
                    // Runs on the UI thread because the tray icon and Application.Shutdown belong
                    // to it. The icon is hidden and disposed before Shutdown.
                    Application.Current.Dispatcher.InvokeWithCheckAccess(delegate
                    {
                        notifyIcon.Visible = false;
                        notifyIcon.Dispose();
                        Application.Current.Shutdown();
                    });
                }
            }
        }

        /// <summary>
        /// Adds an exit task that starts JalneTro.exe with "/shutdown true". Vista (6.0) gets none.
        /// Without an OS-compatibility manifest, .NET Framework reports 6.2 for every Windows
        /// release from 8 on. Failures are only traced, so startup is never aborted here.
        /// </summary>
        private static void SetupJumpList()
        {
            try
            {
                // 6.0 = Vista
                // 6.1 = 7
                // 6.2 = 8
                // 6.3 = 8.1
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    var enableJumpList = true;
                    if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0) // Vista
                        enableJumpList = false;

                    if (enableJumpList)
                    {
                        var jumpTask = new JumpTask
                        {
                            ApplicationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalneTro.exe"),
                            Arguments = "/shutdown true",
                            Title = Resources.JumpListExitJalneTro
                        };

                        // An existing jump list attached to the application is extended, so its
                        // other items stay. Otherwise a new list is applied and then attached with
                        // SetJumpList.
                        var currentJumpList = JumpList.GetJumpList(Application.Current);

                        if (currentJumpList != null)
                        {
                            currentJumpList.JumpItems.Add(jumpTask);
                            currentJumpList.Apply();
                        }
                        else
                        {
                            var jumpList = new JumpList();
                            jumpList.JumpItems.Add(jumpTask);
                            jumpList.Apply();
                            JumpList.SetJumpList(Application.Current, jumpList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ToMessageStack is a helper extension used to format the exception for the trace.
                Trace.TraceError("Couldn't create JumpList entry. Exception was: {0}", ex.ToMessageStack());
            }
        }

        /// <summary>
        /// Attached only for the first-run sync. It runs on the thread that raises the event, and
        /// FinishStartup then moves the window work to the splash dispatcher.
        /// </summary>
        private void RepositoryOnSynchronizeFinishedEvent(object sender,
            SynchronizedFinishedEventArgs synchronizedFinishedEventArgs)
        {
            // restart will be done, wait for it now.
            if (!synchronizedFinishedEventArgs.RestartAfterSync)
            {
                // A finished sync that did not succeed still opens the window, but in backstage
                // mode without printers.
                if (repository.HasLastSyncSucceeded)
                {
                    Tracer.TraceInformation("First sync succeeded - fire FinishStartup.");
                    FinishStartup(false, false);
                    return;
                }
                else
                {
                    Tracer.TraceWarning("First sync not succeeded - start in backstage mode.");
                    FinishStartup(true, false);
                }
            }
            else
            {
                // Startup is not finished here and the handlers stay attached, because the
                // repository has announced a restart after the sync.
                Tracer.TraceInformation("Waiting for restart...");
            }
        }

        /// <summary>
        /// Fed by the repository during Initialize and during the first-run sync. Every update is
        /// marshalled to the splash dispatcher, because the view model is bound to the splash view.
        /// </summary>
        private void RepositoryOnSynchronizeProgressEvent(object sender, ProxyDataSyncProgressArgs proxyDataSyncProgressArgs)
        {
            SplashScreen.Dispatcher.InvokeWithCheckAccess(delegate
            {
                SplashScreen.ViewViewModel.ProgressMaximum = proxyDataSyncProgressArgs.Total;
                SplashScreen.ViewViewModel.ProgressValue = proxyDataSyncProgressArgs.Current;
                const bool hide = false;
                SplashScreen.ViewViewModel.IsIndeterminate = proxyDataSyncProgressArgs.IsIndeterminate;
                // State text is shown when the event asks for it, or always while a debugger is
                // attached. Otherwise it is cleared.
                if (proxyDataSyncProgressArgs.ShowStateText || hide || Debugger.IsAttached)
                {
                    if (proxyDataSyncProgressArgs.IsIndeterminate)
                    {
                        SplashScreen.ViewViewModel.ProgressState = proxyDataSyncProgressArgs.State;
                    }
                    else
                    {
                        // Example: State "Loading", Current 50 and Total 200 with a determinate
                        // bar give "Loading 50/200".
                        SplashScreen.ViewViewModel.ProgressState = $"{proxyDataSyncProgressArgs.State} {proxyDataSyncProgressArgs.Current}/{proxyDataSyncProgressArgs.Total}";
                    }
                }
                else
                {
                    SplashScreen.ViewViewModel.ProgressState = string.Empty;
                }
            });
        }

        private void RepositoryOnSynchronizeFailedEvent(object sender, ThreadExceptionEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Reached only through FinishStartupAction on the splash dispatcher. It configures the
        /// shell window, wires the connectivity refreshes, starts the background connect and then
        /// shows the window, or loads it invisibly.
        /// </summary>
        private void OpenMainWindow(bool isBackstageMode, bool loadPrinters)
        {
            var mainWindow = (this.Shell as MainView)!;
            // Backstage mode here means there is no usable cache, so the status text is built for
            // the no-cache case.
            UpdateBackstageRegion(mainWindow, !isBackstageMode);
            
            // OpenBackstage is called with true only in backstage mode. With false it is called
            // when the user is not authenticated.
            if (isBackstageMode)
            {
                mainWindow.OpenBackstage(true);
            }
            else if (ConnectivityManager.ConnectionState == ConnectionState.NotAuthenticated)
            {
                mainWindow.OpenBackstage(false);
            }

            if (repository.CurrentUser != null)
                mainWindow.SetLoginName(repository.CurrentUser.Title);

            // EnsureHandle creates the native window handle without showing the window. A zero
            // handle aborts startup with an exception.
            if (new WindowInteropHelper(mainWindow).EnsureHandle() == IntPtr.Zero)
            {
                throw new InvalidOperationException("Failed to create handle fo main window");
            }

            var cmds = ProgramArgs.Commands();
            // Either the hidden switch or a value for New keeps the window from being shown to the
            // user.
            bool showFormHidden = cmds.Hidden || cmds.New.HasValue;

            if (SplashScreen.IsLoaded)
                SplashScreen.Close();

            // Once the window has loaded, and only for a visible start, the configuration
            // assistant is queued on the UI synchronization context as a task.
            mainWindow!.Loaded += (sender, args) =>
            {
                if (!showFormHidden)
                {
                    var configurationAssistantController = ServiceLocator.Current.GetInstance<ConfigurationAssistantController>();
                    Task.Factory.StartNew(() => { configurationAssistantController.InitialConfigurationAssistant(mainWindow); }, new CancellationTokenSource().Token, TaskCreationOptions.AttachedToParent, TaskScheduler.FromCurrentSynchronizationContext());
                }
            };

            MainView.SetupAndApplySkin();

            // connect 
            ConnectivityManager.ConnectivityChanged += (sender, args) =>
            {
                UpdateBackstageRegion(mainWindow);
            };

            SignalRConnectionHandler.ConnectionStateChanged += (sender, args) =>
            {
                UpdateBackstageRegion(mainWindow);
            };

            ((App)Application.Current).SignalExternalCommandLineArgsAsync(Environment.GetCommandLineArgs());

            // call on background thread
            Trace.TraceInformation("Connecting - CurrentCulture is: {0}", System.Globalization.CultureInfo.CurrentCulture);
            // Starts SignalR and then the connectivity check on the thread pool, so the window
            // does not wait for the network.
            Task.Factory.StartNew(() =>
            {
                SignalRConnectionHandler.Init();
                ConnectivityManager.Connect();
            });

            if (loadPrinters)
            {
                if (JalneTroSettingsProvider<JalneTroSettings>.Settings.UsePrintModule)
                {
                    // Printer discovery runs on the thread pool only when the print module is
                    // enabled in the settings, and nothing here waits for the task.
                    Task.Factory.StartNew(() =>
                    {
                        return PrinterHelper.GetPrinters();
                    });
                }
            }

            // A visible start happens only when the window is neither requested hidden nor waiting
            // for a restart after sync.
            if (!(showFormHidden || repository.RestartAfterSync))
            {
                if (Application.Current != null)
                {
                    Application.Current.MainWindow = mainWindow;

                    mainWindow.RestoreMainWindowsPosition();

                    Application.Current.MainWindow.Show();
                }
                else
                {
                    Trace.TraceInformation("Application.Current is null - maybe due to shutdown - Exit Application.");
                    // No application object is left to host the window, so the process ends with
                    // exit code -1.
                    Environment.Exit(-1);
                }
            }
            else
            {
                // Hidden start: the window is still shown once so it loads and gets its Loaded
                // event. It is then hidden at once.
                if (Application.Current != null)
                {
                    Application.Current.MainWindow = mainWindow;

                    mainWindow.ShowInTaskbar = false;
                    mainWindow.IgnoreWindowPlacementChanges = true;

                    // The window is placed off-screen, just past its own size. Example: a window
                    // 600 high and 800 wide goes to Top -610 and Left -810.
                    mainWindow.Top = (-10 - mainWindow.Height);
                    mainWindow.Left = (-10 - mainWindow.Width);

                    mainWindow.Show();
                    mainWindow.HideWindow();
                    // The flag is set only around the Show and Hide pair, then the saved position
                    // is restored for the next time the window appears.
                    mainWindow.IgnoreWindowPlacementChanges = false;

                    mainWindow.RestoreMainWindowsPosition();
                }
                else
                {
                    Trace.TraceInformation("Application.Current is null - maybe due to shutdown - Exit Application.");
                    Environment.Exit(-1);
                }
            }
        }

        /// <summary>
        /// Builds the connection text and the SignalR text, decides whether the backstage has to
        /// stay in the foreground, and passes all of this in one call to the main view.
        /// </summary>
        private void UpdateBackstageRegion(MainView mainWindow, bool cacheAvailable = true)
        {
            string connectivityMessage = "";
            string signalRConnectivityMessage = "";
            bool backstageMode = false;

            // With a cache, the text follows the connection state. Without one, the backstage is
            // forced and only two messages are possible.
            if (cacheAvailable)
            {
                // In trial mode the connection state is not examined, and the text shows the last
                // successful sync time instead.
                if (ConnectivityManager.IsInTrialMode)
                {
                    connectivityMessage = String.Format(Resources.BackstageConnectivityMessageTrial, repository.LastSucceededSyncTime);
                }
                else
                {
                    switch (ConnectivityManager.ConnectionState)
                    {
                        case ConnectionState.Unknown:
                            connectivityMessage = Resources.BackstageConnectivityMessageUnknown;
                            break;
                        case ConnectionState.ConnectedAndAuthenticated:
                            connectivityMessage = Resources.BackstageConnectivityMessageConnected;
                            break;
                        case ConnectionState.ConnectedAndAuthenticatedVersionBad:
                            connectivityMessage = Resources.BackstageConnectivityMessageConnectedBadVersion;
                            break;
                        case ConnectionState.NotReachable:
                            connectivityMessage = Resources.BackstageConnectivityMessageNoServer;
                            break;
                        case ConnectionState.NotAuthenticated:
                            connectivityMessage = Resources.BackstageConnectivityMessageNotAuthenticated;
                            break;
                        case ConnectionState.NotAuthorized:
                            connectivityMessage = Resources.BackstageConnectivityMessageNotAuthorized;
                            break;
                        case ConnectionState.OffLineModeAvailable:
                            connectivityMessage = Resources.BackstageConnectivityPreferredNotAvailable;
                            break;
                        // This is the only state with a cache that also forces backstage mode.
                        case ConnectionState.OffLineModeCacheBoundToAnotherAccount:
                            connectivityMessage = Resources.BackstageConnectivityMessageCacheBoundToAnotherAccount;
                            backstageMode = true;
                            break;
                        case ConnectionState.OffLine:
                        case ConnectionState.OffLineManually:
                            connectivityMessage = Resources.BackstageConnectivityMessageOffline;
                            break;
                        case ConnectionState.ConnectedAndAuthenticatedVersionNoMatch:
                            connectivityMessage = Resources.BackstageConnectivityMessageConnectedBadClientVersion;
                            break;
                        // An unlisted state leaves the connection text empty.
                        default:
                            break;
                    }
                }
            }
            else
            {
                backstageMode = true;
                connectivityMessage = ConnectivityManager.ConnectionState == ConnectionState.OffLineModeAvailable
                    ? Resources.BackstageConnectivityPreferredNotAvailable
                    : Resources.ErrorTextNoCacheNoConnection;
            }

            // The repair button is enabled in trial mode, and otherwise only when SignalR reports
            // NoServer. In trial mode the SignalR text stays empty.
            bool enableRepairRepositoriesButton = false;
            if (!ConnectivityManager.IsInTrialMode)
            {
                switch (SignalRConnectionHandler.ConnectionState)
                {
                    case SignalRConnectionState.Connected:
                        signalRConnectivityMessage = Resources.BackstageSignalRConnectivityMessageConnected;
                        break;
                    case SignalRConnectionState.Disconnected:
                        signalRConnectivityMessage = Resources.BackstageSignalRConnectivityMessageDisconnected;
                        break;
                    case SignalRConnectionState.NoServer:
                        signalRConnectivityMessage = Resources.BackstageSignalRConnectivityMessageNoServer;
                        break;
                    case SignalRConnectionState.Unknown:
                        signalRConnectivityMessage = Resources.BackstageSignalRConnectivityMessageUnkown;
                        break;
                    default:
                        break;
                }

                enableRepairRepositoriesButton =
                    SignalRConnectionHandler.ConnectionState == SignalRConnectionState.NoServer;
            }
            else
            {
                enableRepairRepositoriesButton = true;
            }


            mainWindow.SetConnectivityMessage(connectivityMessage, signalRConnectivityMessage, backstageMode, enableRepairRepositoriesButton);
        }

      

        /// <summary>
        /// Sets the splash message from any thread. The final empty Invoke at ContextIdle blocks
        /// until the dispatcher has worked through queued items of higher priority, including
        /// layout and rendering, so the text is visible before the caller continues.
        /// </summary>
        private void ShowSplashScreenMessage(string message)
        {
            if (SplashScreen == null)
                return;

            // When already on the splash thread the property is set directly. Otherwise the set is
            // marshalled with a blocking Invoke.
            if (SplashScreen.Dispatcher.CheckAccess())
            {
                SplashScreen.ViewViewModel.Message = message;
            }
            else
            {
                SplashScreen.Dispatcher.Invoke(delegate
                {
                    SplashScreen.ViewViewModel.Message = message;
                });
            }

            // now show the message
            SplashScreen.Dispatcher.Invoke(delegate { }, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Common end of every startup path, whether it finishes directly, after the first sync, or
        /// in backstage mode. With no splash screen it returns before opening any window.
        /// </summary>
        private void FinishStartup(bool isBackstageMode = false, bool loadPrinters = true)
        {
            if (SplashScreen == null)
                return;

            // Callers include the background startup thread and sync event handlers, so the window
            // work is moved to the splash dispatcher unless the call is already there.
            if (SplashScreen.Dispatcher.CheckAccess())
            {
                FinishStartupAction(isBackstageMode, loadPrinters);
            }
            else
            {
                SplashScreen.Dispatcher.Invoke(() =>
                {
                    FinishStartupAction(isBackstageMode, loadPrinters);
                });
            }

            //eventhandler if not already done somewhere else.
            if (repository != null)
            {
                // Detaching a handler that was never attached has no effect, so this is done after
                // every startup path.
                repository.SynchronizeFinishedEvent -= RepositoryOnSynchronizeFinishedEvent;
                repository.SynchronizeProgressEvent -= RepositoryOnSynchronizeProgressEvent;
                repository.SynchronizeFailedEvent -= RepositoryOnSynchronizeFailedEvent;
            }
        }

        /// <summary>
        /// Runs on the splash dispatcher. It selects the language, marks the splash screen finished
        /// and opens the window, then starts the IPC host and the mail signature update on the
        /// thread pool.
        /// </summary>
        private void FinishStartupAction(bool isBackstageMode, bool loadPrinters)
        {
            LanguageManager.SelectLanguageOnStartup(null);

            SplashScreen.ViewViewModel.IsFinished = true;
            OpenMainWindow(isBackstageMode, loadPrinters);
            // RunWcfHost runs only after the window is open. Service therefore stays null, and
            // tray clicks are ignored, until this task has resolved it.
            Task.Factory.StartNew(() =>
            {
                RunWcfHost();
                repository.UpdateMailSignature();
            });
        }

        /// <summary>
        /// Awared of custom "ModuleDir" folder here.
        /// Executes once the mef composition is initialized
        /// </summary>
        protected override void ConfigureAggregateCatalog()
        {
            // here we register all internal resources...
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(JalneTroBootstrapper).Assembly));
            // Order of catalogs: the built-in assemblies first, then every DLL under Providers,
            // then only JalneTro.*.dll under Modules, then ModuleDir. DirectoryCatalog scans only
            // the top folder.
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(JalneTroEnvironment).Assembly));

            // this folder can be used by providers for their own needs
            var providersDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers");
            // Each optional folder is added only if it exists.
            if (Directory.Exists(providersDir))
            {
                var providerCatalog = new DirectoryCatalog(providersDir);
                AggregateCatalog.Catalogs.Add(providerCatalog);
            }

            // this folder can be used by modules for their own needs
            var modulesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules");
            if (Directory.Exists(modulesDir))
            {
                // Only files matching JalneTro.*.dll in this folder are scanned.
                var providerCatalog = new DirectoryCatalog(modulesDir, "JalneTro.*.dll");
                AggregateCatalog.Catalogs.Add(providerCatalog);
            }

            // this folder can be used by modules for their own needs
            if (!Directory.Exists(JalneTroEnvironment.ModuleDir))
            {
                // The folder is created when it is absent, so the existence check below succeeds
                // in the normal case and the catalog can be added.
                Directory.CreateDirectory(JalneTroEnvironment.ModuleDir);
            }

            if (Directory.Exists(JalneTroEnvironment.ModuleDir))
            {
                var providerCatalog = new DirectoryCatalog(JalneTroEnvironment.ModuleDir);
                AggregateCatalog.Catalogs.Add(providerCatalog);
            }
        }

        /// <summary>
        /// Default behavior for adding region behaviors
        /// Routine executes once the mef composition is initialized
        /// </summary>
        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            // AddIfMissing keeps any behavior already registered under that key. The auto-populate
            // behavior is therefore added only once.
            var behaviors = base.ConfigureDefaultRegionBehaviors();
            behaviors.AddIfMissing("AutoPopulateExportedViewsBehavior", typeof(AutoPopulateExportedViewsBehavior));
            return behaviors;
        }

        /// <summary>
        /// Uses the container's exported mapping instead of building a new one. It maps Ribbon,
        /// RibbonTabItem and ContentControl regions, each adapter receiving the region behavior
        /// factory.
        /// </summary>
        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = Container.GetExportedValue<RegionAdapterMappings>()!;
            if (mappings != null)
            {
                mappings.RegisterMapping(typeof(Fluent.Ribbon), new RibbonRegionAdapter(Container.GetExportedValue<IRegionBehaviorFactory>()!));
                mappings.RegisterMapping(typeof(RibbonTabItem), new RibbonTabItemRegionAdapter(Container.GetExportedValue<IRegionBehaviorFactory>()!));
                mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(Container.GetExportedValue<IRegionBehaviorFactory>()!));
            }
            return mappings;
        }

        /// <summary>
        /// Prism's TraceLogger writes log entries through System.Diagnostics.Trace. The Logger?.Log
        /// calls during startup go there.
        /// </summary>
        protected override ILoggerFacade CreateLogger()
        {
            return new TraceLogger();
        }

        #endregion

        /// <summary>
        /// Resolves the client service, opens the IPC host for it, and then shows a tray balloon
        /// only for the OffLine and NotAuthorized states. In every other state the timeout stays 0,
        /// so no balloon is shown.
        /// </summary>
        private void RunWcfHost()
        {
            Service = Container.GetExportedValue<IJalneTroClientService>();
            ClientServiceHost = new IPCServiceHost<IJalneTroClientService>(Service);
            ClientServiceHost.Open();

            var ballonText = Resources.NotifyIconBallonTextService;
            var timeout = 0;
            Action<object>? clickAction = null;
            if (ConnectivityManager.ConnectionState == ConnectionState.OffLine)
            {
                ballonText = Resources.NotifyIconBallonTextOffline;
                timeout = 10000;
                // Clicking the offline balloon switches back online.
                clickAction = (args) => { ConnectivityManager.ManuallyGoOnline(); };
            }
            else if (ConnectivityManager.ConnectionState == ConnectionState.NotAuthorized)
            {
                ballonText = Resources.NotifyIconBalloonTextNotAuthorized;
                timeout = 10000;
                clickAction = GoToBackstage;
            }

            if ((timeout > 0) && (clickAction != null))
                ShowNotifyIconBalloonTip(Resources.NotifyIconBallonTitle, ballonText, ToolTipIcon.Info, timeout, clickAction);
        }

        /// <summary>
        /// Runs once on the application dispatcher. It builds the tray icon and its context menu,
        /// and ties the menu state to ConnectivityManager through the ConnectivityChanged event.
        /// </summary>
        private void SetupNotifyIcon()
        {
            notifyIcon = new NotifyIcon();
            // The icon bitmap depends on a feature check and is converted to an Icon through its
            // native handle.
            notifyIcon.Icon = Icon.FromHandle((FeaturesHelper.IsJalneTroMail() ? Resources.icon_OffixxMail_invers_32 : Resources.icon_Offixx_invers_32).GetHicon());
            notifyIcon.ContextMenu = new ContextMenu();
            offlineTimer = new DispatcherTimer();
            offlineTimer.Tick += (sender, args) =>
            {
                ConnectivityManager.Connect();
            };

            // In the OffLine state the item first switches online and then syncs. In any other
            // state it syncs, and opens the backstage if the user is still not authenticated
            // afterwards.
            var loginMenuItem = new MenuItem(Resources.NotifyIconMenuConnect, (sender, args) =>
            {
                if (ConnectivityManager.ConnectionState == ConnectionState.OffLine)
                {
                    ConnectivityManager.ManuallyGoOnline();
                    repository.TrySync();
                   
                }
                else
                {
                    repository.TrySync();
                   
                    if (ConnectivityManager.ConnectionState == ConnectionState.NotAuthenticated)
                        GoToBackstage(null);
                }
            })
            {
                // Enabled only while disconnected. The ConnectivityChanged handler below keeps it
                // up to date.
                Enabled = !ConnectivityManager.IsConnected()
            };

            notifyIcon.ContextMenu.MenuItems.Add(loginMenuItem);

            offlineMenuItem = new MenuItem(Resources.NotifyIconMenuGoOffline);
            offlineMenuItem.MenuItems.Add(new MenuItem(Resources.NotifyIconMenuGoOfflineShort, (sender, args) =>
            {
                // Forces offline mode for 60 minutes and arms the reconnect timer for the same
                // span.
                ConnectivityManager.ManuallyGoOffline(DateTime.Now.AddMinutes(60));
                ResetOfflineTimer(new TimeSpan(0, 60, 0));
                ((MenuItem)sender).Checked = true;
            })
            {
                // Initial check state, read at build time: true when the forced offline end lies
                // in the future but less than 60 minutes away. Example: 30 minutes ahead checks
                // this item.
                Checked = ConnectivityManager.ForceOfflineModeTimestamp > DateTime.Now && ConnectivityManager.ForceOfflineModeTimestamp.Subtract(DateTime.Now) < new TimeSpan(0, 60, 0)
            });
            offlineMenuItem.MenuItems.Add(new MenuItem(Resources.NotifyIconMenuGoOfflineToday, (sender, args) =>
            {
                // Offline until midnight at the end of today. Example: at 15:00 the end is 00:00
                // the next day, and the timer is set to about 9 hours. The stored timestamp is
                // read back before the span is computed.
                var goOfflineTime = DateTime.Now;
                goOfflineTime = goOfflineTime.AddDays(1);
                ConnectivityManager.ManuallyGoOffline(goOfflineTime.Date);
                goOfflineTime = ConnectivityManager.ForceOfflineModeTimestamp; //save access to config
                ResetOfflineTimer(goOfflineTime.Subtract(DateTime.Now));
                ((MenuItem)sender).Checked = true;
            })
            {
                // Checked when the forced offline end is more than 60 minutes but less than a day
                // away. Example: 9 hours ahead.
                Checked = ConnectivityManager.ForceOfflineModeTimestamp > DateTime.Now && ConnectivityManager.ForceOfflineModeTimestamp.Subtract(DateTime.Now) > new TimeSpan(0, 60, 0) && ConnectivityManager.ForceOfflineModeTimestamp < DateTime.Now.Add(new TimeSpan(1, 0, 0, 0))
            });
            offlineMenuItem.MenuItems.Add(new MenuItem(Resources.NotifyIconMenuGoOfflineForever, (sender, args) =>
            {
                // Offline with no end time. ResetOfflineTimer without a span leaves the reconnect
                // timer stopped.
                ConnectivityManager.ManuallyGoOffline();
                ResetOfflineTimer();
                ((MenuItem)sender).Checked = true;
            })
            {
                // Checked when the forced offline end is more than a day away.
                Checked = ConnectivityManager.ForceOfflineModeTimestamp > DateTime.Now.Add(new TimeSpan(1, 0, 0, 0))
            });
            notifyIcon.ContextMenu.MenuItems.Add(offlineMenuItem);

            var synchronizeMenuItem = new MenuItem(Resources.NotifyIconMenuSync, (sender, args) =>
            {
                if (repository != null)
                {
                    repository.TrySync();
                }
            })
            {
                // Enabled only while connected, the opposite of the login item.
                Enabled = ConnectivityManager.IsConnected()
            };

            notifyIcon.ContextMenu.MenuItems.Add(synchronizeMenuItem);

            // The add-ins submenu is inserted before the shutdown item, so shutdown stays last.
            SetupAddinsNotifyIcon();

            notifyIcon.ContextMenu.MenuItems.Add(new MenuItem(Resources.NotifyIconMenuShutdown, (sender, args) =>
            {
                // The icon is hidden and disposed before the application shuts down.
                notifyIcon.Visible = false;
                notifyIcon.Dispose();

                if (Application.Current != null)
                {
                    Application.Current.Shutdown();
                }
                else
                {
                    Tracer.TraceError("Invoking shutdown from NotifyIcon. Application.Current is null.");
                    Environment.Exit(-1);
                }
            }));

            // A left click opens the main window through the client service, but only once
            // RunWcfHost has set Service.
            notifyIcon.MouseClick += (sender, e) =>
            {
                if ((e.Button == MouseButtons.Left) && (Service != null))
                {
                    Tracer.TraceInformation("Invoke Window from NotifyIcon.");
                    Service.OpenMainWindow();
                }
            };

            // Both balloon events advance the balloon queue. A click also runs the current
            // balloon's action first.
            notifyIcon.BalloonTipClosed += notifyIcon_BalloonTipClosed;
            notifyIcon.BalloonTipClicked += notifyIcon_BalloonTipClicked;

            notifyIcon.Visible = true;

            // forward to icon
            ConnectivityManager.ConnectivityChanged += (sender, args) =>
            {
                // Leaving the OffLine state stops the reconnect timer and clears the offline check
                // marks.
                if (args.OldState == ConnectionState.OffLine)
                    ResetOfflineTimer();
                // Connect, offline and sync options are hidden in trial mode or when the client
                // version does not match.
                var optionsVisible = !ConnectivityManager.IsInTrialMode && ConnectivityManager.ConnectionState != ConnectionState.ConnectedAndAuthenticatedVersionNoMatch;
                synchronizeMenuItem.Visible = optionsVisible;
                offlineMenuItem.Visible = optionsVisible;
                loginMenuItem.Visible = optionsVisible;

                synchronizeMenuItem.Enabled = ConnectivityManager.IsConnected();
                loginMenuItem.Enabled = !ConnectivityManager.IsConnected();

                // A short 1000 ms balloon whose click opens the backstage.
                if (ConnectivityManager.ConnectionState == ConnectionState.NotAuthenticated)
                    ShowNotifyIconBalloonTip(Resources.NotifyIconBallonTitle, Resources.NotifyIconBalloonTextNotAuthenticated, ToolTipIcon.Info, 1000, GoToBackstage);
            };

            ConnectivityManager.ClientVersionChanged += OnClientVersionChanged;
        }

        /// <summary>
        /// Detaches itself first, so only the first client version change shows an update balloon.
        /// </summary>
        private void OnClientVersionChanged(object sender, ClientVersionChangedEventArgs args)
        {
            // don't need to know, we got enough informations from the balloons.
            ConnectivityManager.ClientVersionChanged -= OnClientVersionChanged;

            var title = Resources.ClientUpdate_Title;
            var content = args.Info.GetUpdateMessage(Resources.ClientUpdate_Text);
            var timeout = 2500;
            // The click passes the update link to ExecuteLink, which starts it only if it is a
            // string.
            ShowNotifyIconBalloonTip(title, content, ToolTipIcon.Info, timeout, ExecuteLink, args.Info.UpdateWebLink);
        }

        /// <summary>
        /// Runs the current balloon's click action with its stored argument, then moves on to the
        /// next queued balloon. The lock serializes this with new balloons being queued.
        /// </summary>
        private void notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            lock (balloonSyncRoot)
            {
                currentBalloon!.Item5(currentBalloon.Item6);
                ShowNextBalloon();
            }
        }

        /// <summary>
        /// Must be called while balloonSyncRoot is held. Balloons are shown in first-in, first-out
        /// order, and an empty queue resets currentBalloon to null, so the next request is shown at
        /// once.
        /// </summary>
        private void ShowNextBalloon()
        {
            if (balloons.Count > 0)
            {
                currentBalloon = balloons.Dequeue();
                ShowCurrentBalloon();
            }
            else
            {
                currentBalloon = null;
            }
        }

        /// <summary>
        /// A balloon closed without a click moves on to the next one without running its action.
        /// </summary>
        private void notifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            lock (balloonSyncRoot)
            {
                ShowNextBalloon();
            }
        }

        /// <summary>
        /// Tuple fields in order: title, text, icon, timeout in milliseconds, click action, and the
        /// argument passed to that action.
        /// </summary>
        private readonly Queue<Tuple<string, string, ToolTipIcon, int, Action<object>?, object?>> balloons = new Queue<Tuple<string, string, ToolTipIcon, int, Action<object>?, object?>>();

        /// <summary>
        /// Null means no balloon is showing. Any other value is the balloon whose click action a
        /// BalloonTipClicked will run.
        /// </summary>
        private Tuple<string, string, ToolTipIcon, int, Action<object>?, object?>? currentBalloon = null;

        private readonly object balloonSyncRoot = new object();

        /// <summary>
        /// Shows the balloon at once when none is current, and otherwise queues it. The check and
        /// the assignment happen under the same lock as the dequeue.
        /// </summary>
        private void ShowNotifyIconBalloonTip(string title, string content, ToolTipIcon icon, int timeout, Action<object>? tipClicked, object? clickArgument = null)
        {
            Tuple<string, string, ToolTipIcon, int, Action<object>?, object?> balloon = new Tuple<string, string, ToolTipIcon, int, Action<object>?, object?>(title, content, icon, timeout, tipClicked, clickArgument);
            lock (balloonSyncRoot)
            {
                if (currentBalloon == null)
                {
                    currentBalloon = balloon;
                    ShowCurrentBalloon();
                }
                else
                {
                    balloons.Enqueue(balloon);
                }
            }
        }

        /// <summary>
        /// The stored timeout is passed straight to ShowBalloonTip.
        /// </summary>
        private void ShowCurrentBalloon()
        {
            notifyIcon.BalloonTipTitle = currentBalloon!.Item1;
            notifyIcon.BalloonTipText = currentBalloon.Item2;
            notifyIcon.BalloonTipIcon = currentBalloon.Item3;
            notifyIcon.ShowBalloonTip(currentBalloon.Item4);
        }

        /// <summary>
        /// Builds the add-ins submenu once. Item visibility and check state are refreshed from the
        /// add-in states each time the submenu opens.
        /// </summary>
        private void SetupAddinsNotifyIcon()
        {
            var addinsItem = new MenuItem(Resources.NotifyIconAddInsMenuItem);

            var noAddins = new MenuItem(Resources.NotifyIconNoAddInsInstalled) { Visible = false };

            // Each entry ties a licensed feature to an add-in identifier and its menu label.
            var addInInfos = new[]
            {
                (Feature: Feature.Word, ProgId: "JalneTro.Word.Addin", Label: Resources.NotifyIconAddInsWord),
                (Feature: Feature.Outlook, ProgId: "JalneTro.Outlook.Addin", Label: Resources.NotifyIconAddInsOutlook),
                (Feature: Feature.Excel, ProgId: "JalneTro.Excel.Addin", Label: Resources.NotifyIconAddInsExcel),
                (Feature: Feature.PowerPoint, ProgId: "JalneTro.PowerPoint.Addin", Label: Resources.NotifyIconAddInsPowerPoint),
                (Feature: Feature.Booklet, ProgId: "JalneTro.Word.Regulations.Addin", Label: Resources.NotifyIconAddInsBooklet),
                (Feature: Feature.Law, ProgId: "JalneTro.Word.OfferOfEvidence.Addin", Label: Resources.NotifyIconAddInsLaw)
            };
            var menuItemsWithProgIds = addInInfos
                .Select(addInInfo =>
                {
                    var mi = new MenuItem(addInInfo.Label);
                    // The toggle handler is attached only when the feature is enabled. Otherwise
                    // the item is still added, but clicking it does nothing.
                    if (FeaturesHelper.IsEnabled(addInInfo.Feature))
                    {
                        mi.Click += (sender, args) =>
                        {
                            // Toggles: an activated add-in is deactivated, and any other state
                            // leads to an activation attempt.
                            if (AddInHelper.GetAddInState(addInInfo.ProgId) == AddInState.Activated)
                                AddInHelper.Deactivate(addInInfo.ProgId);
                            else
                                AddInHelper.TryActivateAddIn(addInInfo.ProgId);
                        };
                    }
                    return (mi, addInInfo.ProgId);
                })
                .ToArray();

            var items = menuItemsWithProgIds.Select(x => x.mi).ToArray();
            addinsItem.MenuItems.AddRange(items);
            // Each time the menu opens, the settings are reloaded and every add-in's state is read
            // again.
            addinsItem.Popup += (sender, args) =>
            {
                JalneTroSettingsProvider<JalneTroSettings>.Refresh();

                foreach (var (miAddin, progId) in menuItemsWithProgIds)
                {
                    var addInState = AddInHelper.GetAddInState(progId);
                    SetAddInMenuItem(miAddin, addInState);
                }

                // The placeholder is shown only when every add-in item is hidden.
                var visibleItems = addinsItem.MenuItems.Cast<MenuItem>()
                    .Any(item => (item != noAddins) && (item.Visible));

                noAddins.Visible = !visibleItems;
            };
            addinsItem.MenuItems.Add(noAddins);
            notifyIcon.ContextMenu.MenuItems.Add(addinsItem);
        }

        /// <summary>
        /// NotRegistered hides the item, Unknown and SecurityException disable it, and Activated checks
        /// it. A hidden item keeps its earlier Enabled and Checked values.
        /// </summary>
        private static void SetAddInMenuItem(MenuItem addinItem, AddInState addInState)
        {
            // Example: Activated gives a visible, enabled and checked item. SecurityException
            // gives a visible, disabled and unchecked item.
            addinItem.Visible = addInState != AddInState.NotRegistered;
            if (addinItem.Visible)
            {
                addinItem.Enabled = (addInState != AddInState.NotRegistered) && (addInState != AddInState.SecurityException) && (addInState != AddInState.Unknown);
                addinItem.Checked = addInState == AddInState.Activated;
            }
        }

        /// <summary>
        /// The argument is ignored. The backstage opens only if the current main window is a
        /// MainView.
        /// </summary>
        private void GoToBackstage(object? args)
        {
            var main = Application.Current.MainWindow as MainView;
            main?.OpenBackstage(false);
        }

        /// <summary>
        /// Strings are handed to Process.Start. Any other argument is ignored.
        /// </summary>
        private void ExecuteLink(object? args)
        {
            if (args is string link)
            {
                Process.Start(link);
            }
        }

        /// <summary>
        /// Stops the reconnect timer and unchecks every offline item. With a span it restarts the
        /// timer. Example: 60 minutes makes Connect run when that span has elapsed.
        /// </summary>
        private void ResetOfflineTimer(TimeSpan? timeSpan = null)
        {
            if (offlineTimer == null)
                return;

            offlineTimer.Stop();
            if (offlineMenuItem != null)
                foreach (MenuItem item in offlineMenuItem.MenuItems)
                    item.Checked = false;
            if (timeSpan != null)
            {
                offlineTimer.Interval = timeSpan.Value;
                offlineTimer.Start();
            }
        }

        #endregion
    }
}
