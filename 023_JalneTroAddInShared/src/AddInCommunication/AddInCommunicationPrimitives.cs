namespace JalneTro.AddIn.Shared.AddInCommunication
{
    using System;
    using System.Diagnostics;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;

    /// <summary>
    /// Collection of code primitives that aim to help write code for IPC locking
    /// </summary>
    public static class AddInCommunicationPrimitives
    {
        /// <summary>
        /// Creates a named <see cref="EventWaitHandle" /> that is accessible to the Windows group "Everyone" and has the specified <see cref="SynchronizationScope" />
        /// </summary>
        public static EventWaitHandle CreateWaitHandle(string id, EventResetMode eventMode, SynchronizationScope scope, out bool isNewlyCreated)
        {
            // The name is scoped before the security object is built, so callers may pass either a
            // bare ID or one already carrying a Global\ or Local\ prefix.
            id = GetIdForScope(id, scope);

            // Granting FullControl to the world SID lets processes running under other accounts
            // open the same event, not only the account that created it.
            var accessRule = new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                EventWaitHandleRights.FullControl, AccessControlType.Allow);

            var handleSecurity = new EventWaitHandleSecurity();
            handleSecurity.AddAccessRule(accessRule);

#pragma warning disable CA1416 // Validate platform compatibility
            // The event always starts unsignalled; if the name already exists, the existing event
            // is opened, isNewlyCreated comes back false and the security argument is not applied
            // to it.
            return new EventWaitHandle(initialState: false, eventMode, id, out isNewlyCreated, handleSecurity);
#pragma warning restore CA1416 // Validate platform compatibility
        }

        /// <summary>
        /// Returns an updated ID based on the specified synchronization scope.
        /// This is necessary because the .NET Framework treats Global\ and Local\ prefixes in the same way that operating systems do, e.g. it namespaces them differently
        /// </summary>
        public static string GetIdForScope(string id, SynchronizationScope scope, IntPtr ptr = default)
        {
            // Only Global scope lands in the Global\ namespace; every other scope, including User
            // and Process, is placed under Local\.
            if (scope == SynchronizationScope.Global)
            {
                // A prefix already present is kept, so calling this twice on its own output does
                // not stack a second prefix, though the scope suffixes below are appended again.
                if (!id.StartsWith(@"Global\"))
                {
                    id = @"Global\" + id;
                }
            }
            else
            {
                if (!id.StartsWith(@"Local\"))
                {
                    id = @"Local\" + id;
                }
            }

            // Example: a User-scoped "Sync" in session 2 becomes "Local\Sync_sid_2", shared by
            // every process in that session.
            if (scope == SynchronizationScope.User)
            {
                var thisProcess = Process.GetCurrentProcess();
                id += "_sid_" + thisProcess.SessionId;
            }
            else if (scope == SynchronizationScope.Process)
            {
                // Example: a Process-scoped "Sync" in process 4120 becomes "Local\Sync_pid_4120",
                // so no other process derives the same name.
                var thisProcess = Process.GetCurrentProcess();
                id += "_pid_" + thisProcess.Id;
            }

            // A zero pointer adds nothing, so the default leaves the name keyed on scope alone; a
            // non-zero value gives each instance its own name.
            if (ptr != IntPtr.Zero)
            {
                id += "_ptr_" + ptr;
            }

            return id;
        }
    }
}
