/*
 * Provides a WCF client for the basis service whose binding is derived from the endpoint URI, with
 * the same user name and password set for both user-name and Windows authentication. GetBinding
 * starts from GetDefaultBinding, which sends HTTP Basic credentials without transport encryption,
 * and switches to Transport mode when the URI is an absolute https address.
 */
using System;
using System.Net;
using System.ServiceModel;
using BasisService2018 = AddressProvider.NestAddressProvider.BasisService2018;

namespace AddressProvider.NestAddressProvider.Client
{
    /// <summary>
    /// Used to create the NestClient.
    /// </summary>
    /// <seealso cref="AddressProvider.NestAddressProvider.BasisService2018.BasisServiceClient" />
    public class NestClient : BasisService2018.BasisServiceClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NestClient" /> class.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        public NestClient(string uri, string userName, string password) : base(GetBinding(uri), new EndpointAddress(uri))
        {
            ClientCredentials.UserName.UserName = userName;
            ClientCredentials.UserName.Password = password;
            ClientCredentials.Windows.ClientCredential = new NetworkCredential(userName, password);
        }

        private static BasicHttpBinding GetBinding(string uri)
        {
            var binding = GetDefaultBinding();

            // A relative or unparsable uri, or any scheme other than https (compared
            // case-insensitively, so "HTTPS" also matches), keeps TransportCredentialOnly from the
            // default binding.
            if (Uri.TryCreate(uri, UriKind.Absolute, out var endpointUri) &&
                string.Equals(endpointUri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
            }

            return binding;
        }

        private static BasicHttpBinding GetDefaultBinding()
        {
            var binding = new BasicHttpBinding();
            // Raises the receive limit from the default of 65536 bytes so that large result lists
            // are not rejected.
            binding.MaxReceivedMessageSize = Int32.MaxValue;

            binding.Security = new BasicHttpSecurity
            {
                Mode = BasicHttpSecurityMode.TransportCredentialOnly,
                Transport = new HttpTransportSecurity
                {
                    ClientCredentialType = HttpClientCredentialType.Basic
                }
            };

            return binding;
        }
    }
}
