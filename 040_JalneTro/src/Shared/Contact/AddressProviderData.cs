/*
 * Records what an address provider returned for a contact: id and name as attributes, optional
 * timestamps, a formatted label, the raw response and typed links written as repeated Link
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class Link
    {
        [XmlAttribute]
        public LinkTypeEnum Type { get; set; }

        [XmlText]
        public string Href { get; set; }
    }

    [Serializable]
    public class AddressLabel
    {
        [XmlAttribute]
        public LabelTypeEnum Type { get; set; }

        /// <summary>
        /// SetFixedFullAddress stores address lines here, joined by the ¦ character.
        /// </summary>
        [XmlText]
        public string FormattedString { get; set; }

        [XmlAttribute]
        public bool ParseAddressData { get; set; }
    }

    [Serializable]
    public class AddressProviderData
    {
        /// <summary>
        /// Links starts empty so entries can be added without a null check.
        /// </summary>
        public AddressProviderData()
        {
            Links = new List<Link>();
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public DateTime? Updated { get; set; }

        public DateTime? Published { get; set; }

        public AddressLabel Label { get; set; }

        public string ProviderResponse { get; set; }

        [XmlElement("Link")]
        public List<Link> Links { get; set; }
    }
}
