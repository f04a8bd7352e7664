using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Xml;
using System.ServiceModel;

namespace JalneTro.Core.IPC
{
    /// <summary>
    /// Basisklasse für die Verbindung über IPC "NetNamedPipe" zwischen 2 JalneTro Instanzen.
    /// </summary>
    /// <typeparam name="T">Service-Contract-Type</typeparam>
    public abstract class IPCService<T>
    {
        /// <summary>
        /// Both bindings run without transport security. Host and proxy find each other only
        /// through the same Address.
        /// </summary>
        protected IPCService()
        {
            // Im Debug-Modus ist das Debugging gewünscht und deshalb dürfen diese Timeout-Werte nicht überschritten werden
            var defaultTimeout = TimeSpan.FromSeconds(30);
            // With a debugger attached, all timeouts become infinite so that pausing at a
            // breakpoint does not fault the channel.
            if (Debugger.IsAttached)
            {
                defaultTimeout = TimeSpan.MaxValue;
            }

            // Reader quotas are unlimited, so MaxReceivedMessageSize is the effective limit:
            // 1024*1024*1000/16 = 65,536,000 bytes.
            var readerQuotas = new XmlDictionaryReaderQuotas()
            {
                MaxArrayLength = int.MaxValue,
                MaxStringContentLength = int.MaxValue,
            };

            //prepare binding for communication
            BindingClient = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = 1024 * 1024 * 1000 / 16,  // max 62.5 MB
                SendTimeout = defaultTimeout, // time in which every package must arrive, otherwise exception
                ReceiveTimeout = defaultTimeout, // time in which a partial package must arrive, otherwise exception
                OpenTimeout = defaultTimeout,
                CloseTimeout = defaultTimeout,
                ReaderQuotas = readerQuotas
            };

            BindingServer = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                MaxReceivedMessageSize = 1024 * 1024 * 1000 / 16,  // max 62.5 MB
                SendTimeout = defaultTimeout,
                ReceiveTimeout = TimeSpan.FromHours(30), // Wert muss erhöht werden, damit während des Dokument Editierens der Server nicht abbricht.
                OpenTimeout = defaultTimeout,
                CloseTimeout = defaultTimeout,
                ReaderQuotas = readerQuotas
            };
        }

        protected NetNamedPipeBinding BindingServer
        {
            get;
            private set;
        }
        protected NetNamedPipeBinding BindingClient
        {
            get;
            private set;
        }

        /// <summary>
        /// Built from the contract name, the current user SID and the session id, so host and proxy
        /// match only when they run as the same user in the same session. Without a user SID that
        /// part is empty.
        /// </summary>
        protected string Address
        {
            get
            {
                var currentIdentity = WindowsIdentity.GetCurrent();
                var const_SID = currentIdentity != null && currentIdentity.User != null ? currentIdentity.User.Value : "";
                var sessionId = Process.GetCurrentProcess().SessionId;
                return string.Format("net.pipe://localhost/{0}_{1}_{2}", typeof(T).Name, const_SID, sessionId);
            }
        }
    }
}
