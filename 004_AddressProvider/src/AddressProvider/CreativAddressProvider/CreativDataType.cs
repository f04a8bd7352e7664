/*
 * Holds one configured data type: the identifier sent to the service and a display name, which
 * defaults to the identifier.
 */
namespace AddressProvider.CreativAddressProvider
{
    // ReSharper disable once InconsistentNaming
    public class CreativDataType
    {
        public string Name { get; set; }
        public string Ident { get; set; }
    }
}
