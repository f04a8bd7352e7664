/*
 * Runs one configurable action off the UI thread while exposing its progress text and running
 * state for binding. SetBackgroundAction stores the action, sets IsRunning, and creates a fresh
 * cancellation source, so it must come before CancellationToken or Start is used. Start runs the
 * action on the thread pool, and the action calls ReportProgress, which marshals each text change
 * onto UiDispatcher. RequestCancelling only signals the token when cancellation was allowed.
 * UiDispatcher must be set before progress is reported or the action ends, because ExecuteOnUi
 * dereferences it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using JalneTro.Shared.Helper;
using JalneTro.UI.Components.Infrastructure;

// ReSharper disable once CheckNamespace
namespace JalneTro.UI.Components.Shared.MessageBox
{
    public class BackgroundTaskViewModel : BaseViewModel
    {
        private CancellationTokenSource _cancellationTokenSource;
        private Action<BackgroundTaskViewModel> _progressAction;
        private string _text;
        private bool _isRunning;

        /// <summary>
        /// IsRunning turns true here rather than in Start, so bound views treat the task as running
        /// as soon as it is configured.
        /// </summary>
        public void SetBackgroundAction(Action<BackgroundTaskViewModel> progressAction, bool canBeCancelled, string initialProgressText)
        {
            IsRunning = true;
            _progressAction = progressAction;
            CanBeCancelled = canBeCancelled;
            Text = initialProgressText;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public bool CanBeCancelled { get; private set; }

        public string Text
        {
            get => _text;
            private set => RaisePropertyChanged(ref _text, value);
        }

        public bool HasAction => _progressAction != null;

        public bool HasCancelableAction => HasAction && CanBeCancelled;

        public bool IsRunning
        {
            get => _isRunning;
            private set => RaisePropertyChanged(ref _isRunning, value);
        }

        /// <summary>
        /// Reading this before SetBackgroundAction dereferences a null source, because the source
        /// is only created there.
        /// </summary>
        public CancellationToken CancellationToken => _cancellationTokenSource.Token;

        public Dispatcher UiDispatcher { get; internal set; }

        /// <summary>
        /// Returns true when nothing is running, false when the running task refused cancellation,
        /// and true after signalling the token.
        /// </summary>
        public bool RequestCancelling()
        {
            if (!IsRunning)
                return true;

            if (!CanBeCancelled)
                return false;

            _cancellationTokenSource.Cancel();
            return true;
        }

        public async Task ReportProgress(string text)
        {
            Action action = () => Text = text;
            await ExecuteOnUi(action);
        }

        /// <summary>
        /// On the UI thread the action runs inline; otherwise the await completes only after the
        /// dispatcher has executed it.
        /// </summary>
        private async Task ExecuteOnUi(Action action)
        {
            if (UiDispatcher.CheckAccess())
                action();
            else
                await UiDispatcher.InvokeAsync(action);
        }

        internal void Start()
        {
            // The action runs on a thread-pool thread and is expected to poll CancellationToken;
            // IsRunning is reset on the UI thread once it finishes.
            Task.Run(async () =>
            {
                try
                {
                    _progressAction?.Invoke(this);
                }
                catch (Exception ex)
                {
                    // Nobody awaits this task, so a failure is traced here rather than lost with it.
                    Trace.TraceError($"Background task error: {ex.ToMessageStack()}@{ex.ToFullStackTrace()}");
                }
                finally
                {
                    // Done in finally so IsRunning clears after both normal completion and a
                    // traced exception.
                    await ExecuteOnUi(() => { IsRunning = false; }).ConfigureAwait(false);
                }
            });
        }
    }
}
