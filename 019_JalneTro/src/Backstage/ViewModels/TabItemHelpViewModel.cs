/*
 * Backs the help tab of the backstage view. It opens the log folder, sends pending error reports,
 * starts context help, and shows version and server text built from application information and
 * configuration. IsDevUser depends on an attached debugger or the current user, so it is re-raised
 * after every synchronization. The test manager and performance statistics windows reuse an open
 * instance when one can be activated.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Backstage.Views;
using JalneTro.Core;
using JalneTro.Core.Diagnostics.Reporting;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Events;
using JalneTro.Shared.Help;
using JalneTro.Shared.Helper;
using User = JalneTro.Core.JalneTroService.User;
using JalneTro.UI.Components.HealthCheck;

namespace JalneTro.Backstage.ViewModels
{
    [Export]
    public class TabItemHelpViewModel : NotificationObject
    {
        private IRepositoryProxy _repositoryProxy;

        /// <summary>
        /// Parameterless, so the repository proxy is resolved through the service locator. The sync
        /// subscription lets IsDevUser follow the current user.
        /// </summary>
        public TabItemHelpViewModel()
        {
            _repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            _repositoryProxy.SynchronizeFinishedEvent += _repositoryProxy_SynchronizeFinishedEvent;
        }

        void _repositoryProxy_SynchronizeFinishedEvent(object sender, SynchronizedFinishedEventArgs e)
        {
            RaisePropertyChanged(() => IsDevUser);
        }

        public void OnNavigatedTo()
        {

        }

        public void OpenLogFolder()
        {
            // Opens Explorer at the configured log directory.
            Process.Start(new ProcessStartInfo("explorer", JalneTroEnvironment.LogDir));
        }

        public void SendReport()
        {
            ErrorReporter.ReportPendingErrors(ErrorReportingTime.Now);
        }

        public void StartHelp(object sender)
        {
            HelpProvider.Execute(sender);
        }

        public string SystemInformation
        {
            get
            {
                var service = FeaturesHelper.IsJalneTroSuite() ? "SUITE" : "MAIL";
                var version = ApplicationInformation.ExecutingAssemblyVersion;
                var dtCompile = ApplicationInformation.CompileDate;

                // The format arguments are, in order: the service kind (SUITE or MAIL), the
                // version label, major, minor, build, the compile date and revision. The resource
                // text decides where each one appears.
                return string.Format(Resources.BackstageHelpVersionInfo, service, Resources.Version, version.Major, version.Minor, version.Build, dtCompile, version.Revision);
            }
        }

        internal void OpenTestManager()
        {
            // Creates a window only when a test case directory is configured and no open instance
            // could be activated.
            if (HasTestManager && 
                !(TestManagerWindow.OpenInstance?.Activate() ?? false))
            {
                // create window
                var window = new TestManagerWindow();
                window.DataContext = new TestManagerViewModel
                {
                    Owner = window
                };
                window.Show();
            }
        }

        /// <summary>
        /// True under an attached debugger even when the current user is not a developer.
        /// </summary>
        public bool IsDevUser => Debugger.IsAttached || _repositoryProxy.CurrentUser.IsDeveloper();
        public bool HasTestManager => !string.IsNullOrEmpty(JalneTroEnvironment.ConfigValueForTestCaseDirectory);

       internal void OpenPerformanceStatistics()
        {
            if (PerformanceStatistics.OpenInstance == null)
            {
                var viewModel = new PerformanceStatisticsViewModel();
                var window = new PerformanceStatistics();

                // Statistics collection starts before the window is shown and stops when it
                // closes.
                viewModel.Start();
                window.DataContext = viewModel;
                window.Closed += (sender, e) =>
                {
                    viewModel.Stop();
                };
                window.Show();
            }
            else
            {
                PerformanceStatistics.OpenInstance?.Activate();
            }
        }

        public string ServerInformation
        {
            get
            {
                // The address comes from configuration, not from the live connection shown on the
                // account tab.
                var server = JalneTroEnvironment.ConfigValueForServiceUrl;
                return string.Format(Core.Resources.BackstageHelpServerInfo, server);
            }
        }
    }
}
