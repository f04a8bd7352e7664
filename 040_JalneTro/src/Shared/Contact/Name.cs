/*
 * A plain holder for first, last and additional names, with no serialization attributes.
 */
namespace JalneTro.Shared.Contact
{
    public class Name
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AdditionalNames { get; set; }
    }
}
