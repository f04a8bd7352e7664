/*
 * Bundles a search request: an id, the entered values keyed by string, and the encrypted
 * configuration that ConfigAsXml decrypts.
 */
using System.Collections.Generic;
using JalneTro.Security.Cryptography;

namespace JalneTro.Extensions.AddressProvider
{
    public class AddressSearchQuery
    {
        public string Id { get; set; }

        public IDictionary<string, string> QueryValues { get; set; }

        public EncryptedString Configuration { get; set; }
    }
}
