using JalneTro.Shared.Helper;

namespace AddressProvider.AbacusAddressProvider.Models
{
    /// <summary>
    /// A key field of an Abacus index as configured; the search mask edits its Value.
    /// </summary>
    public class SearchParamModel
    {
        private static readonly ResourceByStringLookupBase ResourceLookup = new ResourceByStringLookup();

        public string Name { get; set; }

        /// <summary>
        /// String, Long, Boolean or Date.
        /// </summary>
        public string Type { get; set; }

        public int? Length { get; set; }

        public int? Sort { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// The field's label from the resources, else its name.
        /// </summary>
        public override string ToString()
        {
            return ResourceLookup.GetStringOrNull(Name) ?? Name;
        }
    }
}
