// Stand-in for NetOffice OutlookApi.dll: the session's address lists and their entries (as filled by whoever
// drives the stand-in). No directory is reached: an entry finds only the session's own contacts.
namespace NetOffice.OutlookApi
{
    public class AddressLists : StandInCollection<AddressList>
    {
    }

    public class AddressList : COMObject
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public AddressEntries AddressEntries { get; } = new AddressEntries();

        /// <summary>Stand-in only (not NetOffice): the contacts folder the list shows, as set by whoever drives the stand-in.</summary>
        public MAPIFolder ContactsFolder { get; set; }

        /// <summary>The contacts folder the list shows; null for a directory list.</summary>
        public MAPIFolder GetContactsFolder()
        {
            return ContactsFolder;
        }
    }

    public class AddressEntries : StandInCollection<AddressEntry>
    {
    }

    public class AddressEntry : COMObject
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>"SMTP" or "EX" (Exchange).</summary>
        public string Type { get; set; }

        public Enums.OlAddressEntryUserType AddressEntryUserType { get; set; }

        internal _NameSpace Session { get; set; }

        /// <summary>The contact of the session's folders with this e-mail address, else null.</summary>
        public _ContactItem GetContact()
        {
            return Session?.FindContact(Address);
        }

        /// <summary>No Exchange directory to look in: null.</summary>
        public ExchangeUser GetExchangeUser()
        {
            return null;
        }
    }

    public class ExchangeUser : COMObject
    {
        public string ID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public string Department { get; set; }

        public string CompanyName { get; set; }

        public string StreetAddress { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string BusinessTelephoneNumber { get; set; }

        public string MobileTelephoneNumber { get; set; }

        public string PrimarySmtpAddress { get; set; }
    }

    /// <summary>An Outlook form region (named by the form region interfaces of the Outlook add-in).</summary>
    public class FormRegion : COMObject
    {
    }
}
