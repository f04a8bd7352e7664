using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// The browser of the interactive OIDC login and logout: opens the identity provider's page in
    /// the system browser and waits until the provider redirects to the client's protocol
    /// (ConnectivityManager.OidcProtocol). The redirect starts the client, which hands the URI over
    /// with <see cref="SetResponse"/>. One flow at a time; a new flow cancels the waiting one.
    /// </summary>
    public class OidcFlowCompletion : IBrowser
    {
        private readonly object _lock = new object();
        private TaskCompletionSource<BrowserResult> _pending;

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            var pending = new TaskCompletionSource<BrowserResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            Complete(new BrowserResult { ResultType = BrowserResultType.UserCancel });
            lock (_lock)
            {
                _pending = pending;
            }

            cancellationToken.Register(() => pending.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel }));
            Trace.TraceInformation("OIDC: opening the identity provider's page in the browser.");
            Process.Start(new ProcessStartInfo(options.StartUrl) { UseShellExecute = true });
            return pending.Task;
        }

        /// <summary>
        /// The redirect URI the identity provider sent; completes the waiting flow. Without a
        /// waiting flow it is ignored.
        /// </summary>
        public void SetResponse(string response)
        {
            Complete(new BrowserResult { ResultType = BrowserResultType.Success, Response = response });
        }

        /// <summary>
        /// Ends the waiting flow as cancelled by the user.
        /// </summary>
        public void Cancel()
        {
            Complete(new BrowserResult { ResultType = BrowserResultType.UserCancel });
        }

        private void Complete(BrowserResult result)
        {
            TaskCompletionSource<BrowserResult> pending;
            lock (_lock)
            {
                pending = _pending;
                _pending = null;
            }

            pending?.TrySetResult(result);
        }
    }
}
