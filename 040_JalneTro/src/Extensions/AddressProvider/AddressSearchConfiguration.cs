/*
 * Describes one search setup: an id, an encrypted configuration, a title, an icon and the search
 * parameters offered for input.
 */
using System.Collections.Generic;
using JalneTro.Security.Cryptography;

namespace JalneTro.Extensions.AddressProvider
{
    public class AddressSearchConfiguration
    {
        public string Id { get; set; }

        public EncryptedString Config { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public IEnumerable<SearchParameter> SearchParameters { get; set; }
    }
}
