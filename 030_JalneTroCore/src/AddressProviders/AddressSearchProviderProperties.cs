using System.Collections.Generic;
using System.Net;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Scripting.Mapping;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.AddressProviders
{
    /// <summary>
    /// The settings every address search provider shares, read by
    /// <see cref="BaseAddressSearchProvider.Init"/> from the provider's configuration.
    /// </summary>
    public class AddressSearchProviderProperties
    {
        public string Uri { get; set; }

        /// <summary>
        /// Timeout of one request in milliseconds.
        /// </summary>
        public int Timeout { get; set; }

        public int MaxResults { get; set; }

        /// <summary>
        /// Logs requests and results, and lets a misconfigured provider still show up.
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>
        /// XPath into a contact that picks the text of the details column of the result list.
        /// </summary>
        public string DetailsColumnMapping { get; set; }

        public Mappings Mapping { get; set; }

        public List<SearchParameter> SearchParameters { get; set; } = new List<SearchParameter>();

        /// <summary>
        /// Encrypted like the other credentials of the configuration.
        /// </summary>
        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }

        public string ProxyDomain { get; set; }

        /// <summary>
        /// The configured proxy user, decrypted; without one, the given credentials.
        /// </summary>
        public ICredentials ProxyCredentials(ICredentials credentials)
        {
            if (string.IsNullOrEmpty(ProxyUserName))
            {
                return credentials;
            }

            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                return new NetworkCredential(
                    Secure.DecryptSecretString(key, ProxyUserName),
                    Secure.DecryptSecretString(key, ProxyPassword),
                    Secure.DecryptSecretString(key, ProxyDomain));
            }
        }
    }
}
