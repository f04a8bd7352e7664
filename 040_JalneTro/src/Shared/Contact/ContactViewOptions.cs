/*
 * Holds per-contact display flags, each serialized as an XML attribute, which pick the address
 * type and switch parts of the rendered address on or off.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class ContactViewOptions
    {
        /// <summary>
        /// Salutation display and its separate line default to true; every other flag starts false
        /// and the enums start at their zero value.
        /// </summary>
        public ContactViewOptions()
        {
			SalutationView = true;
			SalutationSeparatetLine = true;
		}

		/// <summary>
		/// Stored under the attribute name SelectedAddress; GetPreferredEmail checks it for
		/// Business.
		/// </summary>
		[XmlAttribute(AttributeName = "SelectedAddress")]
		public AddressTypeEnum AddressType { get; set; }

        [XmlAttribute]
        public AddressingTypeEnum AddressingType { get; set; }

        [XmlAttribute]
        public bool ShowProviderLayout { get; set; }

        [XmlAttribute]
        public bool PersonOverFirm { get; set; }

        [XmlAttribute]
        public bool CountryView { get; set; }

        [XmlAttribute]
        public bool CountryCodeView { get; set; }

        [XmlAttribute]
        public bool CompanyView { get; set; }

        [XmlAttribute]
        public bool CapitalizedCity { get; set; }

        [XmlAttribute]
        public bool SalutationView { get; set; }

        [XmlAttribute]
        public bool SalutationSeparatetLine { get; set; }

        [XmlAttribute]
        public bool SecondNameView { get; set; }

        [XmlAttribute]
        public bool PositionView { get; set; }

        [XmlAttribute]
        public bool InterneAddress { get; set; }
	}
}
