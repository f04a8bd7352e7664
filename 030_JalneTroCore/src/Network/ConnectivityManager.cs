using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.Cache;
using JalneTro.Core.Repository.ServiceAdapter;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// Connects the client to the JalneTro web service and tracks the connection: its state, the
    /// login (Windows or OIDC tokens), the data source and whether the user chose to work offline.
    /// Everything is static, one connection per process.
    /// </summary>
    public static class ConnectivityManager
    {
        /// <summary>
        /// URI scheme the identity provider redirects to after an OIDC login.
        /// </summary>
        public const string OidcProtocol = "jalnetro-oidc";

        private static readonly object s_lock = new object();
        private static ConnectionState s_connectionState = ConnectionState.Unknown;
        private static ServiceInfo s_serviceInfo;
        private static DateTime? s_syncStartedUtc;
        private static IdentityServerAuthenticatorResult s_loginInfo;

        /// <summary>
        /// True from the start of an interactive login or logout until it is processed or
        /// cancelled; whichever of the two comes second has no effect.
        /// </summary>
        private static volatile bool s_oidcFlowPending;

        /// <summary>
        /// The browser of the interactive login; the client hands it the identity provider's
        /// redirect to <see cref="OidcProtocol"/>.
        /// </summary>
        public static OidcFlowCompletion OidcFlowCompletionFlow { get; } = new OidcFlowCompletion();

        /// <summary>
        /// Raised whenever <see cref="ConnectionState"/> changes.
        /// </summary>
        public static event EventHandler<ConnectionStateChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// Raised when the server announces a newer client.
        /// </summary>
        public static event EventHandler<ClientVersionChangedEventArgs> ClientVersionChanged;

        public static ConnectionState ConnectionState => s_connectionState;

        /// <summary>
        /// Until this time the client stays offline; DateTime.MinValue when the user did not choose
        /// to work offline.
        /// </summary>
        public static DateTime ForceOfflineModeTimestamp { get; private set; } = DateTime.MinValue;

        public static string ServiceUrl => JalneTroEnvironment.ConfigValueForServiceUrl;

        /// <summary>
        /// From the configuration: a client secret means the client-credentials flow, a client id
        /// alone the interactive OIDC login, neither the Windows login.
        /// </summary>
        public static Authenticator UsedAuthenticator
        {
            get
            {
                if (string.IsNullOrWhiteSpace(JalneTroEnvironment.ConfigValueForAuthClientId))
                    return Authenticator.None;
                return string.IsNullOrWhiteSpace(JalneTroEnvironment.ConfigValueForAuthClientSecret) ? Authenticator.Oidc : Authenticator.ClientCredentials;
            }
        }

        /// <summary>
        /// The data source the user picked (command line /DatasourceId or the account page); it wins
        /// over the one the server reports.
        /// </summary>
        public static Guid? PreferredDataSourceId { get; set; }

        public static string ServiceVersion => s_serviceInfo?.ServiceVersion;

        public static bool IsReadonly => s_serviceInfo?.IsReadonly ?? false;

        public static bool IsInTrialMode => s_serviceInfo?.IsInTrialMode ?? false;

        public static List<ConnectedDatasourceDto> ConnectedDatasources { get; private set; }

        public static WindowsClientUpdateVersionInfo WindowsClientUpdateInfo { get; private set; }

        /// <summary>
        /// The tokens of the last login, read from the client cache when not yet in memory.
        /// </summary>
        public static IdentityServerAuthenticatorResult IdentityServerLoginInfo
        {
            get
            {
                return s_loginInfo ?? (s_loginInfo = ObjectFileCache.Instance.GetOrDefault<IdentityServerAuthenticatorResult>(WellKnownCacheKeys.IdentityServerLoginInfo)
                                                      ?? new IdentityServerAuthenticatorResult());
            }
            set
            {
                s_loginInfo = value;
                ObjectFileCache.Instance.Insert(WellKnownCacheKeys.IdentityServerLoginInfo, value);
            }
        }

        /// <summary>
        /// Pings the web service and sets <see cref="ConnectionState"/> from the answer. Returns
        /// false without trying while the user works offline or no service is configured.
        /// </summary>
        public static bool Connect()
        {
            if (ForceOfflineModeTimestamp > DateTime.Now)
            {
                SetConnectionState(ConnectionState.OffLineManually);
                return false;
            }

            if (string.IsNullOrWhiteSpace(ServiceUrl))
            {
                SetConnectionState(ConnectionState.NoConnectionPossible);
                return false;
            }

            try
            {
                using (var client = WcfProxyFactory.CreateInstance<SettingWebServiceClient>())
                {
                    s_serviceInfo = client.Ping();
                    ConnectedDatasources = client.GetConnectedDatabases();
                }

                SetConnectionState(ConnectionState.ConnectedAndAuthenticated);
                return true;
            }
            catch (FaultException<NotAuthenticatedFault> e)
            {
                Trace.TraceWarning("Connect: not authenticated: {0}", e.Message);
                SetConnectionState(ConnectionState.NotAuthenticated);
            }
            catch (Exception e) when (e is SecurityAccessDeniedException || e is SecurityException)
            {
                Trace.TraceWarning("Connect: not authorized: {0}", e.Message);
                SetConnectionState(ConnectionState.NotAuthorized);
            }
            catch (MessageSecurityException e)
            {
                Trace.TraceWarning("Connect: not authenticated: {0}", e.Message);
                SetConnectionState(ConnectionState.NotAuthenticated);
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Connect: service '{0}' not reachable: {1}", ServiceUrl, e.ToMessageStack());
                SetConnectionState(ConnectionState.OffLine);
            }

            return false;
        }

        public static bool IsConnected()
        {
            return s_connectionState == ConnectionState.Connected || s_connectionState == ConnectionState.ConnectedAndAuthenticated;
        }

        /// <summary>
        /// On premises the client logs in with Windows; in the cloud with an identity provider.
        /// </summary>
        public static bool IsOnPremises()
        {
            return UsedAuthenticator == Authenticator.None || UsedAuthenticator == Authenticator.Windows;
        }

        /// <summary>
        /// Only a user who logged in at the identity provider can log out.
        /// </summary>
        public static bool CanLogout()
        {
            return UsedAuthenticator == Authenticator.Oidc;
        }

        /// <summary>
        /// Whether the data source is the primary one of the connected service.
        /// </summary>
        public static bool IsDefaultDatabase(Guid datasourceId)
        {
            return ConnectedDatasources != null && ConnectedDatasources.Any(x => x.Id == datasourceId && x.IsPrimary);
        }

        /// <summary>
        /// Works offline until the given time, without one for good (until ManuallyGoOnline).
        /// </summary>
        public static void ManuallyGoOffline(DateTime? until = null)
        {
            ForceOfflineModeTimestamp = until ?? DateTime.MaxValue;
            SetConnectionState(ConnectionState.OffLineManually);
        }

        public static void ManuallyGoOnline()
        {
            ForceOfflineModeTimestamp = DateTime.MinValue;
            Connect();
        }

        /// <summary>
        /// The preferred data source, else the one the server reported, else the one cached at the
        /// last successful sync; Guid.Empty for the primary data source of a fresh client.
        /// </summary>
        public static Guid GetCurrentExactDatasourceIdEvenForPrimaryDataSource()
        {
            if (PreferredDataSourceId.HasValue)
                return PreferredDataSourceId.Value;
            if (s_serviceInfo != null && s_serviceInfo.DatasourceId != Guid.Empty)
                return s_serviceInfo.DatasourceId;
            return ObjectFileCache.Instance.GetOrDefaultStruct<Guid>("DatasourceId");
        }

        /// <summary>
        /// A sync may start unless another one of this client runs; a sync that did not report its
        /// end within an hour is taken as dead.
        /// </summary>
        public static SyncTicket GetSyncTicket()
        {
            lock (s_lock)
            {
                var running = s_syncStartedUtc.HasValue && s_syncStartedUtc.Value.AddHours(1) > DateTime.UtcNow;
                return new SyncTicket
                {
                    CanSync = !running,
                    WaitingClients = running ? 1 : 0,
                    ExpectedSyncTimeUtc = running ? s_syncStartedUtc.Value.AddHours(1) : DateTime.UtcNow
                };
            }
        }

        public static void StartSync()
        {
            lock (s_lock)
            {
                s_syncStartedUtc = DateTime.UtcNow;
            }
        }

        public static void SyncFinished()
        {
            lock (s_lock)
            {
                s_syncStartedUtc = null;
            }
        }

        public static bool HasNewVersion()
        {
            return WindowsClientUpdateInfo != null && WindowsClientUpdateInfo.Version > JalneTroEnvironment.GetVersion();
        }

        /// <summary>
        /// Takes note of a client version the server announced and tells the listeners.
        /// </summary>
        internal static void OnClientVersionAnnounced(WindowsClientUpdateVersionInfo info)
        {
            WindowsClientUpdateInfo = info;
            ClientVersionChanged?.Invoke(null, new ClientVersionChangedEventArgs(info));
        }

        /// <summary>
        /// Shows the identity provider's login page in the browser and waits for its answer. With
        /// showFullLoginUi the provider asks for the credentials even if it still knows the user.
        /// The result's Error is "UserCancel" when the flow was cancelled.
        /// </summary>
        public static async Task<LoginResult> OidcLoginWindow(bool showFullLoginUi)
        {
            s_oidcFlowPending = true;
            var request = new LoginRequest();
            if (showFullLoginUi)
            {
                request.FrontChannelExtraParameters = new Dictionary<string, string> { { "prompt", "login" } };
            }

            try
            {
                return await CreateOidcClient().LoginAsync(request);
            }
            catch (Exception e)
            {
                Trace.TraceError("OIDC login failed: {0}", e.ToMessageStack());
                return new LoginResult(e.Message);
            }
        }

        /// <summary>
        /// Ends a waiting login as cancelled by the user.
        /// </summary>
        public static void OidcLoginWindowCancel()
        {
            if (!s_oidcFlowPending)
                return;
            s_oidcFlowPending = false;
            OidcFlowCompletionFlow.Cancel();
        }

        /// <summary>
        /// Keeps the tokens of a successful login and connects with them.
        /// </summary>
        public static void OidcLoginProcess(LoginResult result)
        {
            if (!s_oidcFlowPending || result == null || result.IsError)
                return;
            s_oidcFlowPending = false;

            IdentityServerLoginInfo = new IdentityServerAuthenticatorResult
            {
                AccessToken = result.AccessToken,
                RefreshToken = result.RefreshToken,
                AccessTokenExpiration = result.AccessTokenExpiration,
                Claims = result.User?.Claims.GroupBy(c => c.Type).ToDictionary(g => g.Key, g => g.First().Value) ?? new Dictionary<string, string>()
            };
            SetConnectionState(ConnectionState.OidcValidating);
            Connect();
        }

        /// <summary>
        /// Ends the session at the identity provider in the browser.
        /// </summary>
        public static async Task OidcLogoutWindow()
        {
            s_oidcFlowPending = true;
            try
            {
                await CreateOidcClient().LogoutAsync(new LogoutRequest());
            }
            catch (Exception e)
            {
                Trace.TraceWarning("OIDC logout at the identity provider failed: {0}", e.ToMessageStack());
            }
        }

        /// <summary>
        /// Drops the tokens; the user has to log in again.
        /// </summary>
        public static void OidcLogoutProcess()
        {
            if (!s_oidcFlowPending)
                return;
            s_oidcFlowPending = false;
            IdentityServerLoginInfo = new IdentityServerAuthenticatorResult();
            SetConnectionState(ConnectionState.OidcPage);
        }

        /// <summary>
        /// Gets new tokens with the refresh token, without showing a login page.
        /// </summary>
        public static IdentityServerAuthenticatorResult OidcTokenSilentRefresh(string refreshToken, Dictionary<string, string> claims, bool storeResult)
        {
            var client = CreateOidcClient();
            var refreshed = client.RefreshTokenAsync(refreshToken).GetAwaiter().GetResult();
            var result = refreshed.IsError
                ? new IdentityServerAuthenticatorResult { Error = refreshed.Error, Claims = claims }
                : new IdentityServerAuthenticatorResult
                {
                    AccessToken = refreshed.AccessToken,
                    RefreshToken = refreshed.RefreshToken ?? refreshToken,
                    AccessTokenExpiration = refreshed.AccessTokenExpiration,
                    Claims = claims
                };
            return Store(result, storeResult);
        }

        /// <summary>
        /// Gets a token for the configured client id and secret (no user involved).
        /// </summary>
        public static IdentityServerAuthenticatorResult OidcTokenRefreshWithClientCredentialFlow(bool storeResult)
        {
            using (var http = new HttpClient())
            {
                var discovery = http.GetDiscoveryDocumentAsync(JalneTroEnvironment.ConfigValueForAuthAuthority).GetAwaiter().GetResult();
                if (discovery.IsError)
                {
                    return Store(new IdentityServerAuthenticatorResult { Error = discovery.Error }, storeResult);
                }

                var response = http.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
                {
                    Address = discovery.TokenEndpoint,
                    ClientId = JalneTroEnvironment.ConfigValueForAuthClientId,
                    ClientSecret = JalneTroEnvironment.ConfigValueForAuthClientSecret
                }).GetAwaiter().GetResult();
                var result = response.IsError
                    ? new IdentityServerAuthenticatorResult { Error = response.Error }
                    : new IdentityServerAuthenticatorResult
                    {
                        AccessToken = response.AccessToken,
                        AccessTokenExpiration = DateTime.Now.AddSeconds(response.ExpiresIn)
                    };
                return Store(result, storeResult);
            }
        }

        private static OidcClient CreateOidcClient()
        {
            return new OidcClient(new OidcClientOptions
            {
                Authority = JalneTroEnvironment.ConfigValueForAuthAuthority,
                ClientId = JalneTroEnvironment.ConfigValueForAuthClientId,
                Scope = "openid profile offline_access",
                RedirectUri = OidcProtocol + "://callback",
                PostLogoutRedirectUri = OidcProtocol + "://logout",
                Browser = OidcFlowCompletionFlow,
                LoadProfile = false
            });
        }

        /// <summary>
        /// Failed refreshes are not stored, so the last good tokens stay; a failure throws, because
        /// the caller needs a token.
        /// </summary>
        private static IdentityServerAuthenticatorResult Store(IdentityServerAuthenticatorResult result, bool storeResult)
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                SetConnectionState(ConnectionState.NotAuthenticated);
                throw new MessageSecurityException("Token refresh failed: " + result.Error);
            }

            if (storeResult)
            {
                IdentityServerLoginInfo = result;
            }

            return result;
        }

        private static void SetConnectionState(ConnectionState newState)
        {
            var oldState = s_connectionState;
            s_connectionState = newState;
            if (oldState != newState)
            {
                Trace.TraceInformation("ConnectionState changed from {0} to {1}", oldState, newState);
                ConnectivityChanged?.Invoke(null, new ConnectionStateChangedEventArgs { OldState = oldState, NewState = newState });
            }
        }
    }
}
