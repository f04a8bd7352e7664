/*
 * Event argument types: one carries the update version info when the client version changes, the
 * other the old and new connection states.
 */
using System;

namespace JalneTro.Core.Network
{
    using JalneTro.Core.JalneTroService;

    public class ClientVersionChangedEventArgs : EventArgs
    {
        public ClientVersionChangedEventArgs(WindowsClientUpdateVersionInfo info)
        {
            Info = info;
        }
        public WindowsClientUpdateVersionInfo Info { get; }
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionState OldState { get; set; }
        public ConnectionState NewState { get; set; }
    }
}
