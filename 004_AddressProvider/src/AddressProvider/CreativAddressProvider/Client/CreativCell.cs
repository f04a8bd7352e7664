/*
 * One named value in a result row: the column name and the cell text.
 */
namespace AddressProvider.CreativAddressProvider.Client
{
    public class CreativCell
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
