using System.Net;
using System.Net.Security;

namespace AddressProvider.ExchangeAddressProvider.EWS
{
    public static class CertificateCallback
    {
        /// <summary>
        /// Accepts a server certificate only when it validates without errors.
        /// </summary>
        public static void Initialize()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
