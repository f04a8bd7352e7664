/*
 * Holds shared web API settings and helpers. It checks whether the server supports the configured
 * API version and caches that answer for a day, builds endpoint URLs from the configured service
 * URL, and adds authentication and client headers to requests. IsAvailable must run before
 * GetWebApiEndPoint, because only IsAvailable sets the service URI; ThrowIfUnavailable, which the
 * other adapters call, runs it.
 */
using System;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using System.Diagnostics;
using System.IO;
using System.Net;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public static class WebApiAdapter
    {
        /// <summary>
        /// Used both in endpoint paths and as the text the status response must contain.
        /// </summary>
        public static readonly string apiVersion = "v1";

        private static bool isWebApiAvailable;
        /// <summary>
        /// MinValue makes the first IsAvailable call probe the server.
        /// </summary>
        private static DateTime cachedApiAvailableTime = DateTime.MinValue;
        /// <summary>
        /// Set only inside IsAvailable, and read by both endpoint getters.
        /// </summary>
        private static Uri wcfUri;

        private static object _cacheSyncRoot = new Object();

        public static Guid GetDatasourceId()
        {
            return ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource();
        }

        public static bool IsAvailable()
        {
            // The check is repeated under the lock so that threads which waited do not each probe
            // the server again after the first one has refreshed the cache.
            if (!IsAvailabilityCached())
                lock (_cacheSyncRoot)
                    if (!IsAvailabilityCached())
                    {
                        try
                        {
                            wcfUri = new Uri(JalneTroEnvironment.ConfigValueForServiceUrl);
                            var request = (HttpWebRequest) WebRequest.Create(GetStatusWebApiEndPoint());
                            EnhanceWithHeadersAndAuth(request);
                            request.Method = "GET";
                            // Five seconds; a timeout lands in the catch below and marks the API
                            // as unavailable.
                            request.Timeout = 5000;

                            string status;
                            using (var responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
                            using (var responseReader = new StreamReader(responseStream))
                            {
                                status = responseReader.ReadToEnd();
                            }

                            // The API counts as available when the status body contains the
                            // version text, for example "v1".
                            isWebApiAvailable = status.Contains(apiVersion);
                        }
                        catch (Exception ex)
                        {
                            isWebApiAvailable = false;
                            Trace.TraceInformation("WebApi not available: exceptional reason: " + ex.Message);
                        }
                        Trace.TraceInformation("WebApi Availability detection returned: " + isWebApiAvailable);
                        // The time is stamped after failures too, so an unavailable result is also
                        // kept for a day.
                        cachedApiAvailableTime = DateTime.Now;
                    }
            return isWebApiAvailable;
        }

        public static void EnhanceWithHeadersAndAuth(HttpWebRequest request)
        {
            if (ConnectivityManager.UsedAuthenticator != Authenticator.None)
            {
                // Add authentication header - could be different implementation know when sspi and basic available
                var authResult = ConnectivityManager.IdentityServerLoginInfo;
                var accessToken = string.Empty;

                // A token due for renewal is refreshed by the flow that matches the authenticator;
                // otherwise the stored token is used as it is.
                if (authResult.ShouldRenewAccessToken())
                {
                    if (ConnectivityManager.UsedAuthenticator == Authenticator.ClientCredentials)
                    {
                        accessToken = ConnectivityManager.OidcTokenRefreshWithClientCredentialFlow(true).AccessToken;
                    }
                    else if (ConnectivityManager.UsedAuthenticator == Authenticator.Oidc)
                    {
                        accessToken = ConnectivityManager.OidcTokenSilentRefresh(authResult.RefreshToken, authResult.Claims, true).AccessToken;
                    }
                    else
                    {
                        // Any other authenticator with a token to renew stops the request here.
                        throw new ArgumentException($"Unkown Authenticator '{ConnectivityManager.UsedAuthenticator}' used for Oidc/AccessToken handling.");
                    }
                }
                else
                {
                    accessToken = authResult.AccessToken;
                }

                request.Headers.Add("Authorization", "Bearer " + accessToken);
            }
            else
            {
                // Without an authenticator, the default credentials of the current security
                // context are sent instead of a bearer token.
                request.UseDefaultCredentials = true;
            }
            // These headers are sent on every request, whichever auth path ran.
            request.Headers.Add("X-OO-CustomDatasource", ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource().ToString());
            request.Headers.Add("X-OO-ClientVersion", JalneTroEnvironment.GetVersion().ToString());
            request.Headers.Add("X-OO-ClientHost", JalneTroEnvironment.GetHost());
        }

        private static bool IsAvailabilityCached()
        {
            // The cache lifetime is one day, measured from the last probe.
            return (DateTime.Now - cachedApiAvailableTime).TotalDays < 1;
        }

        public static string GetWebApiEndPoint()
        {
            // The URL is lowercased so the replace matches however the URL was configured. For
            // example, …/JalneTroService.svc becomes …/jalnetroservice.svc and then …/api/v1. A
            // URL without that segment comes back unchanged.
            var baseUrl = wcfUri.ToString().ToLowerInvariant();
            return baseUrl.Replace(@"jalnetroservice.svc", @"api/" + apiVersion);
        }

        private static string GetStatusWebApiEndPoint()
        {
            var baseUrl = wcfUri.ToString().ToLowerInvariant();
            // Uses the same lowercasing and replace as GetWebApiEndPoint but points to the status
            // route, so …/jalnetroservice.svc becomes …/api/Status.
            return baseUrl.Replace(@"jalnetroservice.svc", @"api/Status");
        }

        internal static void ThrowIfUnavailable()
        {
            if (!IsAvailable()) throw new NotSupportedException("Server does not support the OneOffix web api version.");
        }
    }
}
