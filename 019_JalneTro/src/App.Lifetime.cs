/*
 * Starts, runs and shuts down the desktop application as a single instance. Main parses the
 * command line and sets up the process-wide state that startup needs: the encryption key
 * container, OIDC protocol registration and error handlers. It then runs the WPF app, whose
 * OnStartup builds the bootstrapper kept in Core. Later launches pass their arguments to the
 * running instance through SignalExternalCommandLineArgsAsync, which can complete an OIDC login,
 * create a document from a template or run a connector batch. Shutdown is explicit:
 * InitiateShutdown ends the dispatcher loop, Main then disposes the service host and releases the
 * single-instance hold, and an optional clean thread waits for that release before deleting local
 * data.
 */
namespace JalneTro
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.IO.Abstractions;
  using System.Linq;
  using System.Reflection;
  using System.Security.Cryptography;
  using System.Security.Principal;
  using System.ServiceModel;
  using System.Text;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Xml;

  using Microsoft.Practices.ServiceLocation;

  using JalneTro.Controls.Helper;
  using JalneTro.Core;
  using JalneTro.Core.Classes;
  using JalneTro.Core.Connect;
  using JalneTro.Core.Helper;
  using JalneTro.Core.Interfaces;
  using JalneTro.Core.Network;
  using JalneTro.Core.JalneTroService;
  using JalneTro.Core.Repository;
  using JalneTro.Core.Settings;
  using JalneTro.DocumentEngine.Connect;
  using JalneTro.Ribbon.Interface;
  using JalneTro.Security.Cryptography;
  using JalneTro.Shared.Connect;
  using JalneTro.Shared.DocumentFunction;
  using JalneTro.Shared.Helper;
  using JalneTro.Shared.Help;
  using JalneTro.Shared.NetStandard.Infrastructure;
  using JalneTro.Shared.Utilities;
  using JalneTro.Shell.ViewModels;
  using JalneTro.Shell.Views;
  using JalneTro.TemplatePicker;
  using JalneTro.UI.Components.Infrastructure;

  using CoreResources = JalneTro.Core.Resources;

  /// <summary>
  /// Interaction logic for App
  /// </summary>
  public partial class App : ISingleInstanceApp
  {
    /// <summary>
    /// Set by InitiateShutdown so that DoShutdown runs at most once, even if shutdown is requested
    /// again.
    /// </summary>
    private bool _shutdownCalled;

    /// <summary>
    /// Gets the core/bootstrapper.
    /// </summary>
    /// <value>
    /// The core to be used by e.g. the shell views.
    /// </value>
    public static JalneTroBootstrapper Core { get; private set; }

    /// <summary>
    /// Main entry-point
    /// </summary>
    /// <param name="args">The arguments.</param>
    [STAThread]
    public static void Main(string[] args)
    {
      ProgramArgs cmd;
      // Returns true when help was requested or the arguments failed to parse. The help text has
      // already been written to the console then, so the process ends before any environment
      // setup.
      if (ProgramArgsHandler(args, out cmd))
      {
        return;
      }

      JalneTroEnvironment.Init();

      // Only the first instance runs the body. A later launch skips straight to the final trace,
      // and its arguments are delivered to the running instance through
      // SignalExternalCommandLineArgsAsync.
      if (SingleInstance<App>.InitializeAsFirstInstance("JalneTro"))
      {
        if (cmd.Shutdown)
        {
          //// if a shutdown was wished (but app couldn't start b/c no database/not configured/... )
          //// we must call Cleanup here to avoid that no other instance can be started
          SingleInstance<App>.Cleanup();
          return;
        }

#pragma warning disable CA1416
        WindowsEnvironment.EnforceIEEdgeRenderingMode();
#pragma warning restore CA1416

        // Registers the OIDC protocol for this executable. The OIDC branch in
        // SignalExternalCommandLineArgsAsync recognises a token response by that same protocol
        // prefix on the first forwarded argument.
        if (ConnectivityManager.UsedAuthenticator == Authenticator.Oidc)
        {
          new OidcProtocolRegistryHandler(ConnectivityManager.OidcProtocol, Assembly.GetExecutingAssembly().Location).Configure();
        }

        // A data source id from the command line overrides the one ConnectivityManager would
        // otherwise prefer, and it must be set before the bootstrapper connects.
        if (cmd.DatasourceId.HasValue)
        {
          ConnectivityManager.PreferredDataSourceId = cmd.DatasourceId.Value;
        }

        // The key is read from the object file cache. The container always gets registered, and
        // its IsAvailable value records whether a cached key existed, so that later decryption can
        // tell the two cases apart.
        var byteArray = ObjectFileCache.Instance.GetOrDefault<byte[]>("SymmetricEncryptionKey");
        if (byteArray == null)
        {
          Trace.TraceWarning("No symmetric key found during startup. Decrypting secrets will fail. Make sure that a key is configured on the server.");
          KeyContainer.FromUnprotected("SymmetricEncryptionKey", new byte[32], DataProtectionScope.CurrentUser, true)
            .StoreValue("IsAvailable", false);
        }
        else
        {
          KeyContainer.FromProtected("SymmetricEncryptionKey", byteArray, DataProtectionScope.CurrentUser, true)
            .StoreValue("IsAvailable", true);
        }

        // Add-in activation is a one-shot action. It needs the key container above, but the
        // process returns before the WPF app, the error handlers or the language are set up.
        if (!string.IsNullOrWhiteSpace(cmd.ActivateAddIn) && AddInHelper.IsJalneTroProgId(cmd.ActivateAddIn))
        {
          AddInHelper.TryActivateAddIn(cmd.ActivateAddIn);
          return;
        }

#pragma warning disable CA1416
        WindowsEnvironment.EnforceInvalidSslHandling(JalneTroEnvironment.ConfigValueForIgnoreSslErrors);
#pragma warning restore CA1416

        // Both handlers are defined in App.cs. The process-exit handler hides and disposes the
        // tray icon, and the unhandled-exception handler dumps and reports the error and then
        // exits with code 0.
        AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

        LanguageManager.SelectLanguageOnStartup();

        var app = new App();
        app.InitializeComponent();

#pragma warning disable CA1416
        WindowsEnvironment.EnforceConfiguredRenderingMode();
#pragma warning restore CA1416

        // With OnExplicitShutdown, closing windows does not end the app. Run returns only after
        // Shutdown is called, which in this code happens through DoShutdown.
        app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        app.Run();

        try
        {
          // Core may be unset if startup failed, and ClientServiceHost may be null, hence the
          // null-conditional access. Disposal can throw when the server side is unreachable, so
          // the failure is only traced.
          Core.ClientServiceHost?.Dispose();
        }
        catch (Exception e)
        {
          //// in this case just logging should be sufficient - touching UI stuff not required/shouldn't do...
          //// i.E. CommunicationStateException when no server running + don't unregister from any event
          Trace.TraceError("JalneTro - Exit1:{0}", e.ToMessageStack());
        }

        try
        {
          // The clean thread started in DoShutdown polls IsMutexAlive, so any requested cleanup
          // starts only after this call has run.
          SingleInstance<App>.Cleanup();
        }
        catch (Exception e)
        {
          //// i.E. ThreadAbortException in case of "ShutDown"
          Trace.TraceError("JalneTro - Exit2:{0}", e.ToMessageStack());
        }
      }

      Trace.TraceInformation("JalneTro - Good bye!");
    }

    /// <summary>
    /// The clean thread is a foreground thread, so the process stays alive until cleanup finishes
    /// even after Main returns. It waits for the mutex to go away and then one more second before
    /// deleting files.
    /// </summary>
    private void DoShutdown(bool clean)
    {
      if (clean)
      {
        new Thread(
          () =>
          {
            while (SingleInstance<App>.IsMutexAlive())
            {
              Thread.Sleep(100);
            }
            Thread.Sleep(1000);
            CleanJalneTro();
          })
        { IsBackground = false }.Start();
      }

      // Shutdown has to run on the dispatcher thread, and callers may be on a pool thread, for
      // example SignalExternalCommandLineArgsAsync after a connector run.
      Current.Dispatcher.Invoke(() => Current.Shutdown());
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      var args = ProgramArgs.Commands();
      // The splash screen is suppressed when a document is to be created directly (New) or the app
      // starts hidden. The check further down also suppresses it for silent and clean starts.
      var showSplashScreen = !args.New.HasValue && !args.Hidden;
      var infoVersion = JalneTroEnvironment.GetVersion().ToString();
      Trace.TraceInformation("Starting " + infoVersion);

      // setup views
      var splashScreenView = new SplashScreenView
      {
        ViewViewModel = new SplashScreenViewModel
        {
          ProgressValue = 0,
          ProgressMaximum = 1,
          Message = CoreResources.SplashScreenInitialization,
          ProgressState = string.Empty,
          Copyright = CoreResources.SplashScreenDisclaimer,
          Version = CoreResources.SplashScreenVersion + CoreResources.Version,
          ProgressColor = System.Windows.Media.Brushes.LightGray
        }
      };

      if (showSplashScreen && !args.Silent && !args.Clean)
      {
        Trace.TraceInformation("Show Splash-Screen on startup");
        splashScreenView.Show();
      }

      // Set the help language globally
      HelpProvider.LanguageId = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId;
      var processName = Process.GetCurrentProcess().ProcessName;
      Trace.TraceInformation("Setting help for app {0} and language {1}", processName, JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId);
      // The help namespace is keyed by the two-letter code of the neutral UI language, so a
      // regional UI language falls back to its base language's help pages.
      var neutralUILanguage = JalneTroSettingsProvider<JalneTroSettings>.Settings.GetCurrentNeutralUiLanguage();
      var helpNamespace = FeaturesHelper.IsJalneTroMail()
                            ? $"https://help.jalnetro.example/mail/{neutralUILanguage.TwoLetterISOLanguageName}/"
                            : $"https://help.jalnetro.example/suite/{neutralUILanguage.TwoLetterISOLanguageName}/";
      Trace.TraceInformation("Setting help namespace to {0}", helpNamespace);
      HelpProvider.HelpNamespace = helpNamespace;
      HelpProvider.ShowHelp = true;
      Trace.TraceInformation("JalneTroBootstrapper going to be created.");
      // The bootstrapper receives the splash view so that it can report progress during Run. Main
      // and the process-exit handler read Core afterwards.
      Core = new JalneTroBootstrapper(splashScreenView);
      Trace.TraceInformation("Invoking Run for JalneTroBootstrapper.");
      Core.Run();
      Trace.TraceInformation("... and done.");
    }

    /// <summary>
    /// Clean JalneTro by deleting caches, signatures, themes and app data.
    /// </summary>
    private static void CleanJalneTro(
      bool deleteSignatures = true,
      bool deleteThemes = true,
      bool deleteCache = true,
      bool deleteAppData = true,
      bool executeDfCleanup = true,
      bool deleteIEEdgeRegistryValue = true)
    {
      // Each flag selects one cleanup step, and all of them default to true. The steps run in the
      // order listed, and DoShutdown calls this with all defaults.
      Trace.TraceInformation(
        $"{nameof(CleanJalneTro)} called: {nameof(deleteSignatures)}={deleteSignatures}, " +
        $"{nameof(deleteThemes)}={deleteThemes}, {nameof(deleteCache)}={deleteCache}, " +
        $"{nameof(deleteAppData)}={deleteAppData}, {nameof(executeDfCleanup)}={executeDfCleanup}, " +
        $"{nameof(deleteIEEdgeRegistryValue)}={deleteIEEdgeRegistryValue}");

      if (executeDfCleanup)
      {
        ServiceLocator.Current.GetInstance<IRepositoryProxy>()
          .CleanupDistributedTemplates();
      }

      // Failures from the registry and cache deletion are swallowed, so that the later steps still
      // run.
      if (deleteIEEdgeRegistryValue)
      {
        try
        {
#pragma warning disable CA1416
          WindowsEnvironment.DeleteIEEdgeRenderingModeForTheCurrentUser();
#pragma warning restore CA1416
        }
        catch
        {
        }
      }

      if (deleteCache)
      {
        try
        {
          ObjectFileCache.Instance.Delete();
        }
        catch
        {
        }
      }

      if (deleteSignatures)
      {
        new OutlookSignatureRegistryAndFolderHandler(new RegistryHelper()).CleanSignatureFolder();
      }

      if (deleteThemes)
      {
        ThemeHandler.RemoveJalneTroThemes();
      }

      // All three directory deletions share one try block. If deleting the app data directory
      // throws, the settings and log directories are not attempted, and only the first error is
      // traced.
      if (deleteAppData)
      {
        try
        {
          var appDataDir = JalneTroEnvironment.AppDataDir;
          var settingsDir = JalneTroEnvironment.SettingsDir;
          var logDir = JalneTroEnvironment.LogDir;

          if (Directory.Exists(appDataDir))
          {
            Trace.TraceInformation("Deleting app data directory: {0}", JalneTroEnvironment.AppDataDir);
            Directory.Delete(JalneTroEnvironment.AppDataDir, true);
          }

          if (Directory.Exists(settingsDir))
          {
            Trace.TraceInformation("Deleting setting directory: {0}", JalneTroEnvironment.SettingsDir);
            Directory.Delete(JalneTroEnvironment.SettingsDir, true);
          }

          if (Directory.Exists(logDir))
          {
            Trace.TraceInformation("Deleting log directory: {0}", JalneTroEnvironment.LogDir);
            Directory.Delete(JalneTroEnvironment.LogDir, true);
          }
        }
        catch (Exception e)
        {
          Trace.TraceError("Error deleting app data directory: {0}", e.ToMessageStack());
        }
      }
    }

    /// <summary>
    /// Closes JalneTro (including <see cref="ClientServiceHost"/> and <see cref="SingleInstance{A}"/>).
    /// </summary>
    /// <param name="clean">if set to <c>true</c> a background thread waits until the single instance mutex is released and then cleans caches, signatures, themes and app data.</param>
    public void InitiateShutdown(bool clean)
    {
      Trace.TraceInformation("JalneTro shutdown called - clean cache: {0}", clean);
      // Repeated calls are traced and ignored. This covers, for example, a shutdown argument
      // forwarded again while the first shutdown is still in progress.
      if (this._shutdownCalled)
      {
        Trace.TraceWarning("JalneTro shutdown called more than once");
        return;
      }

      this._shutdownCalled = true;
      this.DoShutdown(clean);
    }

    /// <summary>
    /// <see cref="SingleInstance{App}"/> manages communication between application instances
    /// </summary>
    /// <param name="args">The command line arguments.</param>
    /// <returns><c>true</c></returns>
    public async Task<bool> SignalExternalCommandLineArgsAsync(IList<string> args)
    {
      // skip first argument because it's the process path
      var targetArguments = args.Skip(1);

      var firstArgument = targetArguments.FirstOrDefault();
      // A first argument starting with the OIDC protocol is treated as the login callback. It
      // completes the pending OIDC flow and brings the main window forward, and the remaining
      // arguments are ignored.
      if (firstArgument != null && firstArgument.StartsWith(ConnectivityManager.OidcProtocol))
      {
        Trace.TraceInformation("Oidc Token response received.");

        ConnectivityManager.OidcFlowCompletionFlow.SetResponse(firstArgument);

        if (Current?.MainWindow is MainView mainWindow)
        {
          mainWindow.Activate();
        }

        return true;
      }

      // These commands are not exclusive. An output URL is stored first, so that a document
      // created by New or by a connector in the same call is saved there.
      var cmds = ProgramArgs.Commands(targetArguments);
      if (!string.IsNullOrEmpty(cmds.OutputUrl))
      {
        Trace.TraceInformation("Invoked with OutputUrl: '{0}'", cmds.OutputUrl);
        SaveDocumentLocation(cmds.OutputUrl);
      }

      if (cmds.New != null)
      {
        // For example, if DLCID is 0 or missing, the current document language from the settings
        // is used. A missing profile becomes Guid.Empty, which CreateDocumentFromCommandLine
        // treats as keeping the default profile.
        var profile = cmds.ProfileId != null ? cmds.ProfileId.Value : Guid.Empty;
        if (cmds.DLCID <= 0)
        {
          var dlcId = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId;
          CreateDocumentFromCommandLine((Guid)cmds.New, dlcId, profile);
        }
        else
        {
          CreateDocumentFromCommandLine((Guid)cmds.New, cmds.DLCID, profile);
        }

        return true;
      }

      if (!string.IsNullOrEmpty(cmds.Connector))
      {
        // The connector batch runs on a pool thread. Its template picker callback and message
        // boxes therefore go through the dispatcher or are shown off the UI thread. Every path of
        // this method returns true.
        await Task.Run(() => ExecuteConnectAsync(cmds))
                    .ConfigureAwait(false);
      }

      if (cmds.Shutdown)
      {
        this.InitiateShutdown(false);
        return true;
      }

      return true;
    }

    private static async Task ExecuteConnectAsync(ProgramArgs cmds)
    {
      var repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
      ClientSideConnectExecuter connectExecutor = new(
        repositoryProxy: repository,
        windowHandle: null,
        onTemplateNotFound: Callback);

      JalneTroConnectAnalyser analyser = new(SingleHttpClient.HttpClient);

      // Starts as an empty lookup, so that the catch block can query batch settings even when
      // analysis failed before any settings were read.
      ILookup<string, string> settingsLookup = new string[0]
                                                        .ToLookup(k => k);

      var connectorKeepConnector = cmds.KeepConnector;

      JalneTroConnectResult connectResult;

      try
      {
        var connector = cmds.Connector.ToLower();

        //// get analysis with templates and document language
        JalneTroConnectAnalyser.ConnectBatchAnalysis analysis;

        // The lower-cased value only decides between the URI and file analysis. The original
        // connector string, with its casing, is passed on.
        if (connector.StartsWith("http://") || connector.StartsWith("https://"))
        {
          analysis = await analyser.FromUriAsync(
                                      cmds.Connector,
                                      cmds.ValidateConnector,
                                      cmds.InterfaceType,
                                      cmds.InterfaceVersion,
                                      GetInterfaceConverterInterfaceConfiguration(),
                                      JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId)
                                   .ConfigureAwait(false);
        }
        else
        {
          analysis = await analyser.FromFileAsync(
                                      cmds.Connector,
                                      cmds.ValidateConnector,
                                      cmds.InterfaceType,
                                      cmds.InterfaceVersion,
                                      GetInterfaceConverterInterfaceConfiguration(),
                                      JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId)
                                   .ConfigureAwait(false);
        }

        settingsLookup = analysis.BatchSettings.ToLookup(s => s.Key, s => s.Value);

        // The command-line flag wins. Otherwise the batch setting KeepConnector must parse as
        // true. TryParse writes into the same variable, and the final && keeps it false when
        // parsing fails.
        connectorKeepConnector = connectorKeepConnector
                                     || bool.TryParse(
                                          settingsLookup["KeepConnector"]
                                            .FirstOrDefault()
                                            ?.ToLowerInvariant(),
                                          out connectorKeepConnector)
                                     && connectorKeepConnector;

        ConnectCommandContext result = await connectExecutor.HandleConnectAsync(analysis)
                                                            .ConfigureAwait(false);

        connectResult = connectExecutor.CreateResult(result);

        // A result file is written when the batch asks for it, when the command line asks for it,
        // or when the run ended in error and a result was requested for errors only.
        if (result.CreateConnectorResult
            || cmds.CreateConnectorResult
            || result.OverallResult == ExecutionResultType.Error && cmds.CreateConnectorResultOnError)
        {
          await CreateResultFileAsync(connectResult, new FileSystem())
            .ConfigureAwait(false);
        }

        if (!connectorKeepConnector)
        {
          DeleteFile(result.ConnectInputFilePath);
        }
      }
      catch (Exception ex)
      {
        bool parsedValue;
        // In the error case, a result file is written if any of the four sources asks for one,
        // whether on success or on error. The batch-setting checks only see values if the analysis
        // completed before the exception.
        var createConnectorResult =
          cmds.CreateConnectorResult
          || cmds.CreateConnectorResultOnError
          || bool.TryParse(
            settingsLookup["CreateConnectorResult"].FirstOrDefault()?.ToLowerInvariant(),
            out parsedValue)
          && parsedValue
          || bool.TryParse(
            settingsLookup["CreateConnectorResultOnError"].FirstOrDefault()?.ToLowerInvariant(),
            out parsedValue)
          && parsedValue;

        connectResult = connectExecutor.CreateResultOnException(ex, cmds.Connector);

        if (createConnectorResult)
        {
          await CreateResultFileAsync(connectResult, new FileSystem()).ConfigureAwait(false);
        }

        if (!connectorKeepConnector)
        {
          DeleteFile(cmds.Connector);
        }
      }

      // Failed runs are traced with full messages. Template admins also see the details in the
      // box, while other users get a generic connect-error text.
      if (!cmds.SilentConnectorError && connectResult.Result == JalneTroConnectResult.ResultType.Error)
      {
        Trace.TraceError("Connect Failed {0}", ExecutionResult.RenderMessages(connectResult.Messages, true, LogMessageType.Error, ";"));

        if (repository.TemplateAdminMode)
        {
          MessageBox.Show(ExecutionResult.RenderMessages(connectResult.Messages, false, LogMessageType.Error, ";"), "JalneTro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        else
        {
          MessageBox.Show(
            CoreResources.MessageBoxTextConnectError,
            "JalneTro",
            MessageBoxButton.OK,
            MessageBoxImage.Error);
        }
      }
      
      // Called when a batch entry needs the user to choose a template; opens the picker preset
      // with the entry's language, profile and tag filters. The batch runs on a pool thread, so the
      // picker is shown on the UI thread, which WPF windows need.
      void Callback(JalneTroConnectAnalyser.ConnectAnalysis analysis, ConnectExecuter.CreateDocumentDelegate callbackWithTemplateId)
      {
        Current.Dispatcher.Invoke(() => WpfModalDialogHelper.ShowModal(
          () =>
          {
            // Each preset below is applied only when it matches an entry the picker actually
            // offers; otherwise the picker's own defaults stay.
            var arguments = analysis.Connect.Arguments;
            var vm = new TemplatePickerViewModel(arguments.TemplateTagFilter)
            {
              ConnectAnalysis = analysis,
              Callback = callbackWithTemplateId,
              CreateConnectorResult = cmds.CreateConnectorResult,
              CreateConnectorResultOnError = cmds.CreateConnectorResultOnError,
              SilentConnectorError = cmds.SilentConnectorError,
            };

            //// select language (if matches exactly)
            if (arguments.LanguageLcid != null
                && vm.AvailableLanguages.FirstOrDefault(x => x.LCID == arguments.LanguageLcid.Value)
                is not null)
            {
              vm.Filter.SelectedDocumentLanguage = (int)arguments.LanguageLcid;
            }

            //// select profile (if matches exactly)
            if (string.IsNullOrEmpty(arguments.ProfileId) == false)
            {
              ProfileItem profile;
              // A non-empty GUID selects a profile by id. Any other text is matched against
              // profile titles or users.
              if (Guid.TryParse(arguments.ProfileId, out var profileId)
                  && profileId != Guid.Empty)
              {
                profile = vm.Profiles.FirstOrDefault(p => p.Id == profileId);
              }
              else
              {
                profile = vm.Profiles.FirstOrDefault(p => p.Title == arguments.ProfileId || p.User == arguments.ProfileId);
              }

              if (profile != null)
              {
                vm.SelectedProfile = profile;
              }
            }

            //// apply filter tags (if given)
            if (arguments.TemplateTagFilter?.Count > 0)
            {
              // The tooltip lists one filter per line, and the tags inside a filter are joined
              // with the localized "and". For example, filters "a; b" and "c" give a line "a and
              // b" followed by a line "c".
              var tooltip = string.Empty;
              foreach (var filter in arguments.TemplateTagFilter)
              {
                if (string.IsNullOrWhiteSpace(filter) == false)
                {
                  tooltip += "\n";

                  if (filter.Contains(';'))
                  {
                    var tags = filter.Split(';');

                    foreach (var tag in tags)
                    {
                      if (string.IsNullOrWhiteSpace(tag) == false)
                      {
                        if (tag != tags.First())
                        {
                          tooltip += $" {CoreResources.TemplatePickerFilterAnd} ";
                        }

                        tooltip += tag.Trim();
                      }
                    }
                  }
                  else
                  {
                    tooltip += filter.Trim();
                  }
                }
              }

              vm.FilterTooltip = CoreResources.TemplatePickerFilterTooltip + tooltip;
              // Results are refreshed with the preset filters applied, and the first matching
              // template is preselected, or none when nothing matches.
              vm.UpdateResults();

              if (vm.Templates != null)
              {
                vm.SelectedTemplate = vm.Templates.Any() ? vm.Templates.First() : null;
              }
            }

            return new TemplatePickerDialog { DataContext = vm };
          },
          (Window)null,
          null,
          false));
      }
    }

    /// <summary>
    /// Failures are only traced, so a file that cannot be deleted never stops the connector result
    /// handling.
    /// </summary>
    private static void DeleteFile(string file)
    {
      try
      {
        File.Delete(file);
      }
      catch (Exception ex)
      {
#pragma warning disable S1449 // Culture should be specified
        Trace.TraceError(string.Format("Failed to delete \"{0}\" Reason: \"{1}\"", file, ex));
#pragma warning restore S1449 // Culture should be specified
      }
    }

    /// <summary>
    /// Creates an Result-File (xml) beside the given input file. 
    /// Errors are traced and not passed on to the caller.
    /// </summary>
    /// <param name="result">The <see cref="JalneTroConnectResult"/> to be stored inside the result file..</param>
    /// <param name="fileSystem">The <see cref="FileSystem"/> abstraction.</param>
    public static async Task CreateResultFileAsync(JalneTroConnectResult result, IFileSystem fileSystem)
    {
      try
      {
        // The entry index is added to the name only when present. For example, input "order.xml"
        // with index 2 gives result_order_<yyyyMMddHHmmssfff>_2.xml next to the input. An input
        // path without a directory writes relative to the current directory.
        int? resultEntryIndex = result.EntryIndex;
        var fileName = Path.GetFileNameWithoutExtension(result.InputFile);
#pragma warning disable S3431 // Date and number formatters should be invariant
        var resultFilePath = Path.Combine(Path.GetDirectoryName(result.InputFile) ?? string.Empty,
          $"result_{fileName}_{DateTime.Now:yyyyMMddHHmmssfff}{(resultEntryIndex != null? $"_{resultEntryIndex}" : "")}.xml");
#pragma warning restore S3431 // Date and number formatters should be invariant

        var writerSettings = new XmlWriterSettings
        {
          Encoding = new UTF8Encoding(false),
          Indent = true,
          OmitXmlDeclaration = false
        };

        // The stream is written without a byte order mark, matching the writer settings passed to
        // the serializer.
        using (var sw = new StreamWriter(fileSystem.File.OpenWrite(resultFilePath), new UTF8Encoding(false)))
        {
          var serialized = XmlHelper.Serialize(result, writerSettings);
          await sw.WriteAsync(serialized);
        }
      }
      catch (Exception e)
      {
        Trace.TraceError($"JalneTroConnect exception on result file creation: {e.ToMessageStack()}");
      }
    }

    private static string GetInterfaceConverterInterfaceConfiguration()
    {
      // Returns null when no module with this id is registered. Otherwise the module's global
      // configuration is used, falling back to its default configuration.
      IFunctionModule currentConfig = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>()
        .GetFunctionModule(Guid.Parse("6D6BC5DC-BBB2-4AF8-8490-20AD4287D63E"));

      if (currentConfig == null)
      {
        return null;
      }

      return currentConfig.GlobalConfiguration ?? currentConfig.DefaultConfiguration;
    }

    /// <summary>
    /// Saves the via command-line given output location - so that new documents are saved directly to this location.
    /// </summary>
    /// <param name="url">The URL.</param>
    private static void SaveDocumentLocation(string url)
    {
      // Every registered save-location service receives the same URI.
      ServiceLocator.Current.GetAllInstances<IDocumentSaveLocation>()
        .ToList()
        .ForEach(x => x.Uri = url);
    }

    private void CreateDocumentFromCommandLine(
      Guid templateId,
      int documentLanguageLcid,
      Guid profileId)
    {
      Trace.TraceInformation("CreateDocumentFromCommandLine invoked for TemplateId '{0}', Language '{1}' and profile {2}", templateId, documentLanguageLcid, profileId);

      var repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
      var messageService = ServiceLocator.Current.GetInstance<IMessageService>();
      var defaultProfileId = repositoryProxy.DefaultProfileId;

      try
      {
        // A requested profile that differs from the default is switched in only for this one
        // document. The finally block restores the previous default under the same condition. If
        // the profile is missing, the user is told and the current default is used.
        if (profileId != Guid.Empty && defaultProfileId != profileId)
        {
          var profile = repositoryProxy.GetProfileContainer(profileId);
          if (profile != null)
          {
            repositoryProxy.DefaultProfileId = profileId;
          }
          else
          {
            messageService.Information(CoreResources.MessageBoxProfileNotFoundTitle, CoreResources.MessageBoxProfileNotFoundText);
          }
        }

        var templateConfiguration = TemplateIds.Published(templateId);

        var executionResult = Template.CreateDocument(
          templateConfiguration,
          documentLanguageLcid,
          MainView.HWnd,
          (JalneTroConnect)null);

        // An error result is shown to the user as a missing template, since the document was
        // created from the published version of the given template id.
        if (executionResult.GetResultType() == ExecutionResultType.Error)
        {
          messageService.Information(
            CoreResources.MessageBoxTemplateNotFoundTitle,
            CoreResources.MessageBoxTemplateNotFoundText);
        }
      }
      finally { if (profileId != Guid.Empty && defaultProfileId != profileId) repositoryProxy.DefaultProfileId = defaultProfileId; }
    }
  }
}
