/*
 * Defines the contact record exchanged as XML and the helpers that read and change it. A
 * ContactItem owns a company, two persons, transmission and view settings, provider data and extra
 * key/value fields, and the default constructor creates all of them non-null. Clone makes a deep
 * copy by round-tripping the object through XmlSerializer, so only serializable state carries
 * over. GetPreferredEmail picks an email according to the selected address type, and
 * SetFixedFullAddress stores a free-text address as the label of the first provider entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    /// <summary>
    /// Holds one free-form key/value pair, written as an Item element with a Key attribute.
    /// </summary>
    [Serializable]
    public class ExtendentFieldItem
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    public class ContactItem
    {
        /// <summary>
        /// Labels is the one list not created here, so it stays null until it is set or
        /// deserialized.
        /// </summary>
        public ContactItem()
        {
            Company = new Company();
            Person = new Person();
            AdditionalPerson = new Person();
            Transmission = new Transmission();
            ContactViewOptions = new ContactViewOptions();
            AddressProviderData = new List<AddressProviderData>();
            ExtendentFields = new List<ExtendentFieldItem>();
        }

        /// <summary>
        /// Special constructor to prefill country short codes
        /// </summary>
        public ContactItem(string countryShortCode) : this()
        {
            // A blank or whitespace code leaves both countries unset; a given code goes to the
            // person and company addresses but not to AdditionalPerson.
            if (!string.IsNullOrWhiteSpace(countryShortCode))
            {
                Person.Address.Country.ShortCode = countryShortCode;
                Company.Address.Country.ShortCode = countryShortCode;
            }
        }

        [XmlAttribute]
        public bool Selected { get; set; }

        /// <summary>
        /// Serialized as a lowercase id attribute.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlArrayItem("Label")]
        public List<int> Labels { get; set; }

        public string LabelPreview { get; set; }

        public AddressTypEnum AddressType { get; set; }

        public Company Company { get; set; }

        public Person Person { get; set; }

        public Person AdditionalPerson { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof (ExtendentFieldItem), ElementName = "Item")]
        public List<ExtendentFieldItem> ExtendentFields { get; set; }

        [XmlElement]
        public List<AddressProviderData> AddressProviderData { get; set; }

        public Transmission Transmission { get; set; }

        public ContactViewOptions ContactViewOptions { get; set; }

        /// <summary>
        /// Members without a public setter or marked XmlIgnore are not copied;
        /// Transmission.IsDefault, for example, is derived again from the copied
        /// TypeOfDistribution.
        /// </summary>
        public ContactItem Clone()
        {
            // use XmlSerializer to clone the ContactItem object
            var serializer = new XmlSerializer(typeof (ContactItem));
            using (var writer = new StringWriter())
            {
                // serialize object to string
                serializer.Serialize(writer, this);
                writer.Flush();

                using (var reader = new StringReader(writer.ToString()))
                {
                    // deserialize string back to object
                    return (ContactItem) serializer.Deserialize(reader);
                }
            }
        }
    }

    public static class ContactItemExtension
    {
        /// <summary>
        /// A Business selection searches company communications for central or direct emails; any
        /// other address type searches only the person's direct emails.
        /// </summary>
        public static string GetPreferredEmail(this ContactItem contactItem)
        {
            // Order ranks preferred entries 0, company direct 1 and company central 2. For a
            // non-preferred direct entry a and a preferred central entry b, b wins with 0. OrderBy
            // is stable, so equal ranks keep list order.
            var sorted = (contactItem.ContactViewOptions.AddressType == AddressTypeEnum.Business
                              ? contactItem.Company.Communication
                                  .Where(x => !string.IsNullOrEmpty(x.Value) &&
                                              (x.Type == CompanyCommunicationTypeEnum.Email_central ||
                                               x.Type == CompanyCommunicationTypeEnum.Email_direct))
                                  .Select(x =>
                                          new
                                              {
                                                 Order = x.Prefered ? 0 : x.Type == CompanyCommunicationTypeEnum.Email_direct ? 1 : 2,
                                                  Value = x.Value
                                              })
                              : contactItem.Person.Communication
                                    .Where(x => !string.IsNullOrEmpty(x.Value) &&
                                                x.Type == PersonCommunicationTypeEnum.Email_direct)
                                    .Select(x => new { Order = x.Prefered ? 0 : 1, Value = x.Value })).OrderBy(x => x.Order);

            var preferredEmail = sorted.FirstOrDefault();

            // Returns an empty string, not null, when no non-empty email of the relevant type
            // exists.
            if (preferredEmail == null)
            {
                return string.Empty;
            }

            return preferredEmail.Value;
        }

        /// <summary>
        /// Example: "Line1\r\nLine2" becomes "Line1¦Line2". "\r\n" is listed before "\n" so a
        /// Windows line break counts as one separator and not two.
        /// </summary>
        public static void SetFixedFullAddress(this ContactItem contactItem, string address)
        {
            // translate Environment.NewLine to a pipe (¦), because pipe is the separator for address lines in the full address data of AddressProviderData
            var fixedAddess = string.Join("¦", address.Split(new[]
                     {
                         "\r\n", "\n", "\r"
                     }, StringSplitOptions.None));

            // set address provider data
            contactItem.AddressProviderData = contactItem.AddressProviderData ?? new List<AddressProviderData>();
            // Every existing label is cleared so that only the first provider entry carries the
            // fixed address.
            contactItem.AddressProviderData.ForEach(a => a.Label = null);
            // The first entry is reused, and a new one is added when the list is empty, so at
            // least one entry exists afterward.
            var addressProvider = contactItem.AddressProviderData.FirstOrDefault();
            if (addressProvider == null)
            {
                addressProvider = new AddressProviderData();
                contactItem.AddressProviderData.Add(addressProvider);
            }
            // The label has type text, and ParseAddressData keeps its default of false.
            addressProvider.Label = new AddressLabel { Type = LabelTypeEnum.text, FormattedString = fixedAddess };
        }
    }
}
