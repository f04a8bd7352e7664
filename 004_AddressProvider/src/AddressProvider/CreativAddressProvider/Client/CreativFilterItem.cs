/*
 * One search condition: the field it applies to and its text.
 */
namespace AddressProvider.CreativAddressProvider.Client
{
    internal class CreativFilterItem
    {
        public FilterType Type { get; set; }
        public string Value { get; set; }
    }
}
