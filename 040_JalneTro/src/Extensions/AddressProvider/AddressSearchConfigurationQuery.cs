/*
 * Requests a search configuration from an encrypted configuration and an optional UiLcid value.
 */
using JalneTro.Security.Cryptography;

namespace JalneTro.Extensions.AddressProvider
{
    public class AddressSearchConfigurationQuery
    {
        public EncryptedString Config { get; set; }

        public int? UiLcid { get; set; }

    }
}
