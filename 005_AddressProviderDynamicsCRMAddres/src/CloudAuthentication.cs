/*
 * Decrypts the Azure AD authority, resource, client id and either a redirect URI or a user name
 * and password, all with one symmetric key while the object is built, and later uses them to get a
 * bearer token from an ADAL AuthenticationContext. Which constructor ran decides the flow: a
 * stored user credential means a non-interactive token request, and no credential means an
 * interactive one. Equality and hashing look at the decrypted settings and the user name, never
 * the password.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Helper;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace AddressProvider.DynamicsCRMAddressProvider
{
    public class CloudAuthentication
    {
        [Import]
        internal ILoggerFacade Logger { get; set; }

        private string ClientId { get; set; }
        /// <summary>
        /// Set only by the user-name constructor; AcquireAccessTokenAsync checks it for null to
        /// choose between the two token flows.
        /// </summary>
        private UserCredential UserCredentials { get; set; }
        private string AuthorityUri { get; set; }
        private Uri RedirectUri { get; set; }
        private string Resource { get; set; }

        /// <summary>
        /// Sets up the interactive flow, so UserCredentials stays null. A null argument is
        /// decrypted as an empty string. The redirect value must decrypt to an absolute URI, or the
        /// Uri constructor throws.
        /// </summary>
        public CloudAuthentication(string authorityUri, string resource, string clientId, string redirectUri)
        {
            // The unprotected key lives only inside this using block and is disposed once all four
            // values are decrypted.
            using (var clearSymmKey = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                AuthorityUri = Secure.DecryptSecretString(clearSymmKey, authorityUri ?? string.Empty);
                Resource = Secure.DecryptSecretString(clearSymmKey, resource ?? string.Empty);
                ClientId = Secure.DecryptSecretString(clearSymmKey, clientId ?? string.Empty);
                RedirectUri = new Uri(Secure.DecryptSecretString(clearSymmKey, redirectUri ?? string.Empty));
            }
        }

        /// <summary>
        /// Sets up the non-interactive flow, so RedirectUri stays null. The user name and password
        /// are decrypted and wrapped in a UserPasswordCredential.
        /// </summary>
        public CloudAuthentication(string authorityUri, string resource, string clientId, string username, string password)
        {
            using (var clearSymmKey = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                AuthorityUri = Secure.DecryptSecretString(clearSymmKey, authorityUri ?? string.Empty);
                Resource = Secure.DecryptSecretString(clearSymmKey, resource   ?? string.Empty);
                ClientId = Secure.DecryptSecretString(clearSymmKey, clientId    ?? string.Empty);
                UserCredentials = new UserPasswordCredential(Secure.DecryptSecretString(clearSymmKey, username ?? string.Empty), Secure.DecryptSecretString(clearSymmKey, password ?? string.Empty));
            }
        }

        /// <summary>
        /// Builds a fresh AuthenticationContext on each call, so any token reuse is left to ADAL.
        /// It returns the token, or an empty string when the result is null. It returns null only
        /// when an exception was caught and logged, and callers test for that null to spot failure.
        /// </summary>
        public async Task<string> AcquireAccessTokenAsync()
        {
            string accessToken = null;
            try
            {
                var authenticationContext = new AuthenticationContext(AuthorityUri);
                AuthenticationResult result = null;

                if (UserCredentials != null)
                {
                    result = await authenticationContext.AcquireTokenAsync(Resource, ClientId, UserCredentials);
                }
                else
                {
                    // PromptBehavior.Auto shows a login dialog only when ADAL cannot get a token
                    // without one.
                    result = await authenticationContext.AcquireTokenAsync(Resource, ClientId, RedirectUri, new PlatformParameters(PromptBehavior.Auto));
                }
                return result?.AccessToken ?? string.Empty;
            }
            catch (System.Exception exc)
            {
                Logger?.Log($"DynamicsCRMAddressProvider exception: Error trying to acquire access token: {exc.ToMessageStack()}\n{exc.ToFullStackTrace()}", Category.Exception, Priority.Medium);
                return accessToken;
            }
        }

        /// <summary>
        /// Two instances that differ only in password are equal, because just the user names are
        /// compared. RedirectUri uses Uri equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CloudAuthentication cloudAuth)
            {
                if (cloudAuth.ClientId == ClientId &&
                    cloudAuth.UserCredentials?.UserName == UserCredentials?.UserName &&
                    cloudAuth.AuthorityUri == AuthorityUri &&
                    cloudAuth.RedirectUri == RedirectUri &&
                    cloudAuth.Resource == Resource)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Sums each setting's hash times 17. A missing user name or redirect URI adds 1 × 17 = 17
        /// instead of a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ClientId.GetHashCode() * 17 +
                (UserCredentials?.UserName?.GetHashCode() ?? 1) * 17 +
                AuthorityUri.GetHashCode() * 17 +
                (RedirectUri?.GetHashCode() ?? 1) * 17 +
                Resource.GetHashCode() * 17;
        }
    }
}
