using System;
using System.Diagnostics;
using Microsoft.AspNet.SignalR.Client;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// Keeps a SignalR connection to the web service's message hub, over which the server
    /// announces new client versions.
    /// </summary>
    public static class SignalRConnectionHandler
    {
        private const string HubName = "ClientMessageHub";

        private static HubConnection s_connection;

        public static event EventHandler ConnectionStateChanged;

        public static SignalRConnectionState ConnectionState { get; private set; } = SignalRConnectionState.Unknown;

        /// <summary>
        /// Connects to the hub beside the service ("…/JalneTroService.svc" becomes "…/signalr").
        /// Without a service or when the server has no hub the state becomes NoServer.
        /// </summary>
        public static void Init()
        {
            var serviceUrl = ConnectivityManager.ServiceUrl;
            if (string.IsNullOrWhiteSpace(serviceUrl))
            {
                SetState(SignalRConnectionState.NoServer);
                return;
            }

            try
            {
                var baseUrl = serviceUrl.Substring(0, serviceUrl.LastIndexOf('/') + 1);
                s_connection?.Dispose();
                s_connection = new HubConnection(baseUrl) { Credentials = System.Net.CredentialCache.DefaultCredentials };
                var hub = s_connection.CreateHubProxy(HubName);
                hub.On<string, string>("ClientVersionChanged", (version, updateWebLink) =>
                    ConnectivityManager.OnClientVersionAnnounced(new WindowsClientUpdateVersionInfo(new Version(version), updateWebLink)));
                s_connection.StateChanged += change =>
                    SetState(change.NewState == Microsoft.AspNet.SignalR.Client.ConnectionState.Connected ? SignalRConnectionState.Connected : SignalRConnectionState.Disconnected);
                s_connection.Start().Wait();
            }
            catch (Exception e)
            {
                Trace.TraceWarning("SignalR connection to '{0}' failed: {1}", serviceUrl, e.ToMessageStack());
                SetState(SignalRConnectionState.NoServer);
            }
        }

        private static void SetState(SignalRConnectionState state)
        {
            if (ConnectionState == state)
                return;
            ConnectionState = state;
            ConnectionStateChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
