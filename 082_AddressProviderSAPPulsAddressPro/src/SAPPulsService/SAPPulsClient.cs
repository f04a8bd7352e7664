/*
 * Creates the generated SOAP client with a basic HTTP binding whose security follows the
 * arguments. With neither a user name nor a password no security is used. Otherwise Basic
 * credentials are sent, with transport security for an https address and credential-only mode for
 * any other scheme. Credentials are only assigned in that case, matching the chosen mode.
 */
using System;
using System.ServiceModel;

namespace AddressProvider.SAPPulsAddressProvider.SAPPulsService {
    public class SAPPulsClient : SI_JALNETRO_Request_OUTClient {
        /// <summary>
        /// int.MaxValue lifts the binding's default receive size limit, so large result lists are
        /// not rejected.
        /// </summary>
        public SAPPulsClient(string uri, string userName, string password) : base(
            new BasicHttpBinding {
                MaxReceivedMessageSize = int.MaxValue,
                Security = new BasicHttpSecurity {
                    Mode = string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password)
                        ? BasicHttpSecurityMode.None
                        : uri?.StartsWith("https:", StringComparison.OrdinalIgnoreCase) == true
                            ? BasicHttpSecurityMode.Transport
                            : BasicHttpSecurityMode.TransportCredentialOnly,
                    Transport = new HttpTransportSecurity {
                        ClientCredentialType = HttpClientCredentialType.Basic
                    }
                }
            },
            new EndpointAddress(uri)) {
            if (ClientCredentials is null) return;
            // One non-empty value is enough to send credentials; for example, a user name with an
            // empty password still sends Basic credentials with an empty password.
            if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password)) return;
            
            ClientCredentials.UserName.UserName = userName;
            ClientCredentials.UserName.Password = password;
        }
    }
}
