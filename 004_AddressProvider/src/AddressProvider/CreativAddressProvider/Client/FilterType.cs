/*
 * The field a search condition applies to; its integer value is sent to the service as the filter
 * type.
 */
namespace AddressProvider.CreativAddressProvider.Client
{
    internal enum FilterType
    {
        FullText = 1,
        FirmFamilie = 2,
        LastName = 3,
        FirstName = 4,
        Street = 5,
        Zip = 6,
        City = 7,
        Country = 8,
        CustomerNo = 9
    }
}
