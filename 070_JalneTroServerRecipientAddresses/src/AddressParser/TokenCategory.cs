/*
 * Labels a token can receive. Tree outputs map to these by ordinal, and Undefined is 0.
 */
namespace JalneTro.Server.RecipientAddresses.AddressParser
{
    public enum TokenCategory
    {
        Undefined,
        FirstName,
        LastName,
        City,
        Street,
        Company,
        Country,
        Zip,
        CountryAndZip,
        Salutation,
        StreetNumber,
        Title
    }
}
