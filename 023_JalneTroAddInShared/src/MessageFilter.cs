// --------------------------------------------------------
// A basic implementation of the IOleMessageFilter interface.
// Supports safe concurrency for OLE calls.
// --------------------------------------------------------

namespace JalneTro.AddIn.Shared
{
    using System;
    using System.Runtime.InteropServices;

    public class MessageFilter : IMessageFilter, IDisposable
    {
        /// <summary>
        /// Set by RegisterFilter to the filter that was active before, so Revoke can reinstate it.
        /// </summary>
        private IMessageFilter oldMessageFilter;

        [DllImport("ole32.dll")]
        private static extern int CoRegisterMessageFilter(
            IMessageFilter lpMessageFilter, out IMessageFilter lplpMessageFilter);

        public void RegisterFilter()
        {
            // Installs this instance as the calling thread's COM message filter; the returned
            // HRESULT is discarded.
            _ = CoRegisterMessageFilter(this, out this.oldMessageFilter);
        }

        public void Revoke()
        {
            // The out argument receives the filter being replaced, which the next line overwrites
            // with this.
            _ = CoRegisterMessageFilter(this.oldMessageFilter, out this.oldMessageFilter);
            this.oldMessageFilter = this;
        }

        public int HandleInComingCall(
            uint dwCallType, IntPtr htaskCaller, uint dwTickCount, Interfaceinfo[] lpInterfaceInfo)
        {
            // 0 is SERVERCALL_ISHANDLED, so every incoming call is accepted.
            return 0;
        }

        public int RetryRejectedCall(
            IntPtr htaskCallee, uint dwTickCount, uint dwRejectType)
        {
            // Retry the thread call immediately if return >= 0.
            // -1 cancels the call unless it was rejected with SERVERCALL_RETRYLATER (2).
            return dwRejectType == 2 ? 1 : -1;
        }

        public int MessagePending(IntPtr htaskCallee, uint dwTickCount, uint dwPendingType)
        {
            // 1 is PENDINGMSG_WAITNOPROCESS: keep waiting without dispatching the pending message.
            return 1;
        }

        public void Dispose()
        {
            // Call RegisterFilter first; otherwise the saved filter is still null when it is
            // passed here.
            this.Revoke();
        }
    }
}
