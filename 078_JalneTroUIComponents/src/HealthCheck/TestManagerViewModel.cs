/*
 * Manages health-check test cases in a window. Load reads the stored test cases, keeps those whose
 * template is among the published templates and lists them in TestCases. Running one test case or
 * all of them happens on a background task: it regenerates images from each stored case, compares
 * them with the stored images, stores the comparison under a new run id and then updates Status.
 * Every change to test-case or window state made from the background goes through ExecuteOnUI,
 * which blocks until the dispatcher has applied it. Property setters re-query the commands'
 * can-execute state, so the commands follow IsRunning, the selection and the directories.
 */
using FontAwesome.WPF;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Shared.MessageBox;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using JalneTro.Core.HealthCheck;
using JalneTro.Core.Repository;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro.UI.Components.HealthCheck
{
    public class TestManagerViewModel : BaseViewModel
    {
        #region fields

        private IRepositoryProxy _repositoryProxy;
        private bool _isRunning;
        private string _testCaseDirectory;
        private string _runDirectory;
        private TestCaseViewModel _selectedTestCase;
        #endregion

        public ObservableCollection<TestCaseViewModel> TestCases { get; } = new ObservableCollection<TestCaseViewModel>();

        #region ctor
        /// <summary>
        /// The commands must exist before Load runs, because Load sets TestCaseDirectory and that
        /// setter raises RevealInExplorerCommand's can-execute change. Owner is still null at this
        /// point, so Load works without the window.
        /// </summary>
        public TestManagerViewModel()
        {
            _repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            StartAllTestsCommand = new DelegateCommand<object>(StartAllTests, p => !IsRunning);
            RevealInExplorerCommand = new DelegateCommand<string>(RevealInExplorer, p => Directory.Exists(p));
            DeleteSelectedTestCaseCommand = new DelegateCommand<object>(DeleteSelectedTestCase, p => SelectedTestCase != null);
            RunSelectedTestCaseCommand = new DelegateCommand<object>(RunSelectedTestCase, p => !IsRunning && SelectedTestCase != null);

            Load();
        }

        private void RunSelectedTestCase(object obj)
        {
            // Taking a local copy keeps the background run on this test case even if the selection
            // changes in the meantime.
            var localTestCaseCopy = SelectedTestCase;
            IsRunning = true;
            localTestCaseCopy.IsRunning = true;
            Status = string.Format(Core.Resources.TestManagerWindow_StatusSingleTestCase, localTestCaseCopy.Name);
            Task.Run(() =>
            {
                var runId = HealthCheckStorage.GetNewRunId();
                RunTestCase(runId, localTestCaseCopy);

                ExecuteOnUI(() =>
                {
                    // The run's result folder is the test case directory joined with the run id.
                    RunDirectory = Path.Combine(HealthCheckStorage.GetTestCaseDirectory(), runId);
                    IsRunning = false;
                    ShowResults();
                });
            });
        }

        /// <summary>
        /// A test case with a result counts as OK, as a fault when it threw, or as a diff
        /// otherwise, and cases without a result are ignored. Diffs take priority. For example, 3
        /// OK, 1 diff and 2 faults show the diff message with the run directory, while 3 OK, 0
        /// diffs and 2 faults show the fault message. The success message with the OK count appears
        /// only when both diffs and faults are zero.
        /// </summary>
        private void ShowResults()
        {
            var okCount = TestCases.Count(t => t.HasResult && t.IsOK);
            var faultCount = TestCases.Count(t => t.HasResult && t.HasError);
            var diffCount = TestCases.Count(t => t.HasResult && !t.IsOK && !t.HasError);
            if (diffCount > 0)
            {
                Status = string.Format(Core.Resources.TestManagerWindow_StatusResultsWithDiff, okCount, diffCount, faultCount, RunDirectory);
            }
            else if (faultCount > 0)
            {
                Status = string.Format(Core.Resources.TestManagerWindow_StatusResultsNoDiffButFault, okCount, diffCount, faultCount);
            }
            else
            {
                Status = string.Format(Core.Resources.TestManagerWindow_StatusResultsSuccess, okCount);
            }
        }

        private void DeleteSelectedTestCase(object obj)
        {
            // Owner must be set, because the callback runs on its dispatcher. The callback deletes
            // only when the Delete button returned true, and any other close gives the default
            // false. After deleting, Load rebuilds the whole list.
            GenericMessageBox.ShowDialog<bool>(Owner, "Delete?", "Unwiderruflich gelöscht", FontAwesomeIcon.Trash, iconBrush: null, helpText: null)
            .WithButton("Delete", true)
            .WithButton("Cancel", false)
            .DefaultResult(false)
            .InvokeCallbackOn(Owner.Dispatcher)
            .Show(res =>
            {
                if (!res)
                {
                    return;
                }
                HealthCheckStorage.DeleteTestCase(SelectedTestCase.TemplateId, SelectedTestCase.Name);
                Load();
            });
        }

        private void RevealInExplorer(string directory)
        {
            if (Directory.Exists(directory))
            {
                // Passing a directory path to Process.Start lets the shell open that folder.
                Process.Start(directory);
            }
        }

        private void Load()
        {
            TestCases.Clear();

            // ToDictionary requires unique template ids. Stored test cases whose template is not
            // among the published ones are skipped silently.
            var templates = _repositoryProxy.GetPublishedTemplatesOrdered().ToDictionary(t => t.TemplateId, t => t);
            TestCaseDirectory = HealthCheckStorage.GetTestCaseDirectory();
            foreach (var (templateId, testCaseName) in HealthCheckStorage.GetTestCases())
            {
                if (templates.TryGetValue(templateId, out var template))
                {
                    TestCases.Add(new TestCaseViewModel
                    {
                        Name = testCaseName,
                        TemplateId = templateId,
                        Template = template.GetFullName(),
                        HasResult = false,
                        IsRunning = false
                    });
                }
            }
        }
        #endregion

        #region commands
        public DelegateCommand<object> StartAllTestsCommand { get; }
        public DelegateCommand<string> RevealInExplorerCommand { get; }
        public DelegateCommand<object> DeleteSelectedTestCaseCommand { get; }
        public DelegateCommand<object> RunSelectedTestCaseCommand { get; }
        #endregion

        #region start test cases
        private void StartAllTests(object param)
        {
            // The loop works on a snapshot, so it is unaffected if Load clears or refills
            // TestCases meanwhile. Every result is reset first, so ShowResults counts only this
            // run.
            var localTestCasesCopy = this.TestCases.ToList();
            localTestCasesCopy.ForEach(t => { t.IsRunning = false; t.HasResult = false; });
            IsRunning = true;
            Task.Run(() =>
            {
                var runId = HealthCheckStorage.GetNewRunId();

                var testCaseCounter = 0;
                foreach (var testCase in localTestCasesCopy)
                {
                    // Invoke is synchronous, so the counter shown is the number of test cases
                    // already finished: the first case shows 0 of N.
                    ExecuteOnUI(() => { Status = string.Format(Core.Resources.TestManagerWindow_StatusRunAll, testCase.Name, testCaseCounter, localTestCasesCopy.Count); });
                    RunTestCase(runId, testCase);
                    testCaseCounter++;
                }

                ExecuteOnUI(() =>
                {
                    RunDirectory = Path.Combine(HealthCheckStorage.GetTestCaseDirectory(), runId);
                    IsRunning = false;
                    ShowResults();
                });
            });
        }

        /// <summary>
        /// This runs on the background task. It loads the stored template text and images,
        /// regenerates the images with the default document language and the owner window's handle,
        /// and compares the two sets. The test case is OK only if every entry of the comparison
        /// result is null. Any exception marks the case as faulty and is traced instead of ending
        /// the run, so the loop in StartAllTests continues with the next case.
        /// </summary>
        private void RunTestCase(string runId, TestCaseViewModel testCase)
        {
            var isOK = false;
            ExecuteOnUI(() =>
            {
                testCase.IsRunning = true;
                testCase.HasResult = false;
            });
            Bitmap[] imagesOfConnect = null;
            Bitmap[] imagesGenerated = null;
            Bitmap[] diffCollageForTestRunResult = null;
            var hasError = false;
            try
            {
                string xtt;
                (xtt, imagesOfConnect) = HealthCheckStorage.LoadTestCase(testCase.TemplateId, testCase.Name);
                var windowInteropHelper = new ThreadSafeWindowInteropHelper(Owner);
                imagesGenerated = Core.HealthCheck.HealthCheck.GenerateImagesFromConnect(xtt, _repositoryProxy.GetDefaultDocumentLanguage().LCID, windowInteropHelper.Handle);
                diffCollageForTestRunResult = Core.HealthCheck.HealthCheck.CompareImages(imagesOfConnect, imagesGenerated);

                isOK = diffCollageForTestRunResult.All(p => p == null);

                // This is reached only when generation and comparison succeeded, so faulty test
                // cases store nothing for this run.
                HealthCheckStorage.StoreRun(runId, testCase.TemplateId, testCase.Name, diffCollageForTestRunResult);
            }
            catch (Exception ex)
            {
                isOK = false;
                hasError = true;
                Trace.TraceError(
                    $"Testcase error {testCase.TemplateId}-{testCase.Name}" +
                    ex.ToMessageStack() + "@" +
                    ex.ToFullStackTrace());
            }
            finally
            {
                // Bitmaps hold GDI+ resources, so each array is disposed whether or not the run
                // failed. Arrays that were never assigned and null entries are skipped.
                imagesOfConnect?.ForEach(b => b?.Dispose());
                imagesGenerated?.ForEach(b => b?.Dispose());
                diffCollageForTestRunResult?.ForEach(b => b?.Dispose());
            }

            // HasResult is set last, after IsOK and HasError, so anything reacting to it sees the
            // final state.
            ExecuteOnUI(() =>
            {
                testCase.IsRunning = false;
                testCase.IsOK = isOK;
                testCase.HasError = hasError;
                testCase.HasResult = true;
            });
        }
        #endregion

        #region utils
        /// <summary>
        /// Invoke waits for the action to finish. When no Owner window is set, the application
        /// dispatcher is used instead.
        /// </summary>
        private void ExecuteOnUI(Action action)
        {
            (Owner?.Dispatcher ?? Application.Current.Dispatcher).Invoke(action);
        }
        #endregion

        #region properties

        /// <summary>
        /// This must be set before deleting or running test cases, because the delete dialog uses
        /// its dispatcher and RunTestCase takes its window handle.
        /// </summary>
        public Window Owner { get; set; }

        public string TestCaseDirectory
        {
            get => _testCaseDirectory;
            private set
            {
                RaisePropertyChanged(ref _testCaseDirectory, value);
                RevealInExplorerCommand.RaiseCanExecuteChanged();
            }
        }

        public string RunDirectory
        {
            get => _runDirectory;
            private set
            {
                RaisePropertyChanged(ref _runDirectory, value);
                RevealInExplorerCommand.RaiseCanExecuteChanged();
            }
        }

        private string _status = Core.Resources.TestManagerWindow_StatusNotStarted;

        public string Status
        {
            get => _status;
            set => RaisePropertyChanged(ref _status, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                // Both run commands are re-queried, so they are disabled while a run is in
                // progress and enabled again afterwards.
                RaisePropertyChanged(ref _isRunning, value);
                StartAllTestsCommand.RaiseCanExecuteChanged();
                RunSelectedTestCaseCommand.RaiseCanExecuteChanged();
            }
        }

        public TestCaseViewModel SelectedTestCase
        {
            get => _selectedTestCase;
            set
            {
                RaisePropertyChanged(ref _selectedTestCase, value);
                DeleteSelectedTestCaseCommand.RaiseCanExecuteChanged();
                RunSelectedTestCaseCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion
    }
}
