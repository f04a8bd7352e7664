/*
 * Builds one bindable row of a contact list from a ContactItem: a display name, a street, a city
 * line and one phone number, each chosen by the contact's address type. The constructor or Update
 * passes the contact to Init. Init stores it in Item, copies the address type and addressing type,
 * and fills the text fields through their setters so each raises change notification. At the end
 * it may replace Detail with the first node an XPath mapping selects from the contact's serialized
 * XML. Setting AddressingType afterwards writes the value back into the contact's view options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.RecipientAddresses;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;

namespace JalneTro.RecipientAddresses.ViewModel
{
    /// <summary>
    /// This model is used for the UI representation
    /// </summary>
    public class ContactListItem : NotificationObject
    {
        #region Private fields
        
        private AddressTypEnum type;
        private string name;
        private string street;
        private string city;
        private string detail;
        private string initials;
        private bool selected;
        /// <summary>
        /// Kept as an int for binding and cast to and from AddressingTypeEnum when it is read from
        /// or written to the contact.
        /// </summary>
        private int addressingType;
        private List<string> addressingTypes;
        private ContactItem item;
        #endregion

        #region Public properties

        /// <summary>
        /// The type of the contact (Company or Person)
        /// </summary>
        public AddressTypEnum Type
        {
            get { return type; }
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// Each compares the same field with a different value, so at most one of these is true at
        /// a time.
        /// </summary>
        public bool TypeIsCompanyAndPersonData => type == AddressTypEnum.CompanyAndPersonData;
        public bool TypeIsCompanyData => type == AddressTypEnum.CompanyData;
        public bool TypeIsPersonData => type == AddressTypEnum.PersonData;

        /// <summary>
        /// The name of the contact (either Lastname or Company)
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string RowTitle => $"{Resources.WindowTitleRecipientDetails} {name}";

        /// <summary>
        /// The contact's address (Street)
        /// </summary>
        public string Street
        {
            get { return street; }
            set
            {
                street = value;
                RaisePropertyChanged(() => Street);
            }
        }

        /// <summary>
        /// The contact's address (City)
        /// </summary>
        public string City
        {
            get { return city; }
            set
            {
                city = value;
                RaisePropertyChanged(() => City);
            }
        }

        /// <summary>
        /// Contact's Details XML Path Mapping 
        /// </summary>
        public string DetailsColumnMapping { get; set; }

        /// <summary>
        /// Some contact details (currently phone numbers)
        /// </summary>
        public string Detail
        {
            get { return detail; }
            set
            {
                // Every value passes through CheckWhitespaces, whether it comes from the phone
                // lookup or from the XPath mapping, so null or empty input is stored as null.
                detail = CheckWhitespaces(value);
                RaisePropertyChanged(() => Detail);
            }
        }

        public string Initials
        {
            get { return initials; }
            set
            {
                // Unlike the other setters here, an unchanged value returns early and raises no
                // notification.
                if (value == initials)
                    return;
                initials = value;
                RaisePropertyChanged(() => Initials);
            }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                RaisePropertyChanged(() => Selected);
            }
        }

        public int AddressingType
        {
            get { return addressingType; }
            set
            {
                // The value is written back only while a contact is attached; with Item null it is
                // just kept for binding.
                addressingType = value;
                if (Item != null)
                {
                    Item.ContactViewOptions.AddressingType = (AddressingTypeEnum)addressingType;
                }
                RaisePropertyChanged(() => AddressingType);
            }
        }

        public List<string> AddressingTypes
        {
            get { return addressingTypes; }
            set
            {
                addressingTypes = value;
                RaisePropertyChanged(() => AddressingTypes);
            }
        }

        /// <summary>
        /// Access to the underlying model
        /// </summary>
        public ContactItem Item
        {
            get { return item; }
            set
            {
                // Replacing the contact raises no notification; the displayed fields change only
                // through Init.
                if (Equals(item, value)) return;
                item = value;
            }
        }

        #endregion

        /// <summary>
        /// Creates an empty list item
        /// </summary>
        public ContactListItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactListItem"/> class.
        /// </summary>
        /// <param name="contact">The contact.</param>
        /// <param name="addressingTypes">The addressing types</param>
        /// <param name="detailsColumnMapping">The details column mapping.</param>
        public ContactListItem(ContactItem contact, List<string> addressingTypes,
            string detailsColumnMapping = null)
        {
            // Set before Init runs, because Init reads the mapping at its end to decide whether to
            // evaluate it.
            DetailsColumnMapping = detailsColumnMapping;
            AddressingTypes = addressingTypes;
            Init(contact);
        }

        /// <summary>
        /// Updates the specified contact.
        /// </summary>
        /// <param name="contact">The contact.</param>
        public void Update(ContactItem contact)
        {
            // Passing the contact already held (as judged by ==) skips the rebuild; a null contact
            // reaches Init and is ignored there, so the previous values stay.
            if (contact == Item)
                return;
            Init(contact);
        }

        private void Init(ContactItem contact)
        {
            if (contact == null)
                return;
            Person p = contact.Person;
            Company c = contact.Company;
            // Item is assigned before AddressingType so that the setter writes the contact's
            // addressing type back into this contact and not into the one held before.
            Item = contact;
            Type = contact.AddressType;
            AddressingType = (int) contact.ContactViewOptions.AddressingType;
            if (contact.Person != null)
            {
                // Initials refresh only when a person exists, so a company-only contact keeps any
                // initials set earlier.
                Initials = contact.Person.Initials;
            }
            switch (contact.AddressType)
            {
                case AddressTypEnum.CompanyAndPersonData:
                    // For example, company line "ACME", last name "Doe" and first name "Jan" give
                    // "ACME Doe Jan"; an empty company name list gives a leading space.
                    Name = string.Format("{0} {1} {2}", c.CompanyName.Lines.FirstOrDefault(), p.LastName, p.FirstName);
                    Street = c.Address.Street;
                    // A blank city name falls back to the post office box city, so box city zip
                    // "12345" with name "Town" gives the line "12345 Town".
                    City c1 = !string.IsNullOrWhiteSpace(c.Address.City.Name) ? c.Address.City : c.Address.PostOfficeBoxCity;
                    City = $"{c1.ZipCode} {c1.Name}";
                    // Only direct or central company phones with a non-blank value count; they are
                    // sorted ascending by Prefered and the first one is taken.
                    var com = c.Communication.Where(x =>
                        (x.Type == CompanyCommunicationTypeEnum.Phone_direct ||
                         x.Type == CompanyCommunicationTypeEnum.Phone_central) &&
                        !string.IsNullOrWhiteSpace(x.Value)).OrderBy(x => x.Prefered).FirstOrDefault();
                    if (com != null)
                    {
                        Detail = com.Value;
                    }
                    else
                    {
                        // Without a usable company phone, the person's first direct phone by the
                        // same ordering is used, with no blank-value filter; the empty string used
                        // when none exists becomes null through CheckWhitespaces.
                        var per = p.Communication
                                      .Where(x => x.Type == PersonCommunicationTypeEnum.Phone_direct)
                                      .OrderBy(x => x.Prefered)
                                      .FirstOrDefault();
                        
                        Detail = per != null ? per.Value : string.Empty;
                    }
                    break;
                case AddressTypEnum.CompanyData:
                    Name = string.Format("{0}", c.CompanyName.Lines.FirstOrDefault());
                    Street = c.Address.Street;
                    City c2 = !string.IsNullOrWhiteSpace(c.Address.City.Name) ? c.Address.City : c.Address.PostOfficeBoxCity;
                    City = $"{c2.ZipCode} {c2.Name}";
                    var comCo = c.Communication.Where(x =>
                        (x.Type == CompanyCommunicationTypeEnum.Phone_direct ||
                         x.Type == CompanyCommunicationTypeEnum.Phone_central) &&
                        !string.IsNullOrWhiteSpace(x.Value)).OrderBy(x => x.Prefered).FirstOrDefault();
                    Detail = comCo != null ? comCo.Value : string.Empty;
                    break;
                case AddressTypEnum.PersonData:
                    Name = string.Format("{0} {1}", p.LastName, p.FirstName);
                    Street = p.Address.Street;
                    City city = !string.IsNullOrWhiteSpace(p.Address.City.Name) ? p.Address.City : p.Address.PostOfficeBoxCity;
                    City = $"{city.ZipCode} {city.Name}";
                    var comper = p.Communication.Where(x => x.Type == PersonCommunicationTypeEnum.Phone_direct).OrderBy(x => x.Prefered).FirstOrDefault();
                    Detail = comper != null ? comper.Value : string.Empty;
                    break;
                default:
                    // Any other address type ends Init with an exception after Item, Type and
                    // AddressingType have already been set.
                    throw new ArgumentOutOfRangeException();
            }
            if (string.IsNullOrWhiteSpace(DetailsColumnMapping))
                return;
            try
            {   
                // The XPath runs on the contact serialized to XML, so the mapping must name
                // elements and attributes as XmlHelper writes them.
                var xdoc = XElement.Parse(XmlHelper.Serialize(contact));
                // Scalar XPath results (boolean, number, string) are not IEnumerable<object>, so
                // the cast yields null and Detail stays unchanged.
                var splittedXml = xdoc.XPathEvaluate(DetailsColumnMapping) as IEnumerable<object>;
                if (splittedXml == null)
                    return;
                var enumerable = splittedXml as object[] ?? splittedXml.ToArray();
                if (!enumerable.Any())
                    return;
                // Only the first selected node is used: an element gives its concatenated text, an
                // attribute gives its value, and any other node kind, such as a text node, only
                // logs a warning.
                var element = enumerable.First() as XElement;
                if (element != null)
                {
                    Detail = element.Value;
                    return;
                }
                var attribute = enumerable.First() as XAttribute;
                if (attribute != null)
                {
                    Detail = attribute.Value;
                    return;
                }
                Trace.TraceWarning("Invalid details column mapping: {0}", DetailsColumnMapping);
            }
            catch (Exception ex)
            {
                // Errors in serialization, parsing or evaluation are logged and swallowed, so
                // Detail keeps the phone number chosen above.
                Trace.TraceWarning("Error reading details column '{0}': {1}", DetailsColumnMapping, ex);
            }
        }

        /// <summary>
        /// Checks whitespaces for correctness.
        /// </summary>
        /// <param name="input">The string to check.</param>
        /// <returns>NULL if the string is NULL or empty, otherwise the trimmed string without line breaks</returns>
        static string CheckWhitespaces(string input)
        {
            // Environment.NewLine is the full line-break sequence ("\r\n" on Windows), so "  12
            // 34\r\n56 " becomes "12 3456", while a lone "\n" is kept.
            return string.IsNullOrEmpty(input) ? null : input.Trim().Replace(Environment.NewLine, string.Empty);
        }
    }
}
