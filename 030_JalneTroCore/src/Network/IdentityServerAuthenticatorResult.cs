using System;
using System.Collections.Generic;
using MessagePack;

namespace JalneTro.Core.Network
{
    /// <summary>
    /// The tokens of the last OIDC login or refresh; kept in the client cache between runs.
    /// </summary>
    [MessagePackObject(true)]
    public class IdentityServerAuthenticatorResult
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime AccessTokenExpiration { get; set; }

        public Dictionary<string, string> Claims { get; set; }

        /// <summary>
        /// Empty when the login or refresh succeeded.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// True when there is no token or it expires within the next minute.
        /// </summary>
        public bool ShouldRenewAccessToken()
        {
            return string.IsNullOrEmpty(AccessToken) || AccessTokenExpiration <= DateTime.Now.AddMinutes(1);
        }
    }

    /// <summary>
    /// Whether this client may synchronize now; if not, when to try again.
    /// </summary>
    public class SyncTicket
    {
        public bool CanSync { get; set; }

        public DateTime ExpectedSyncTimeUtc { get; set; }

        public int WaitingClients { get; set; }
    }

    /// <summary>
    /// A newer client version the server announced.
    /// </summary>
    public class WindowsClientUpdateVersionInfo
    {
        public WindowsClientUpdateVersionInfo(Version version, string updateWebLink)
        {
            Version = version;
            UpdateWebLink = updateWebLink;
        }

        public Version Version { get; }

        public string UpdateWebLink { get; }

        /// <summary>
        /// The message text with {0} replaced by the new version.
        /// </summary>
        public string GetUpdateMessage(string format)
        {
            return string.Format(format, Version);
        }
    }
}
