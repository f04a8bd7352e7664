/*
 * Holds a postal address for XML serialization, with City and Country each written as element text
 * plus an attribute.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class City
    {
        [XmlAttribute]
        public string ZipCode { get; set; }

        [XmlText]
        public string Name { get; set; }
    }

    [Serializable]
    public class Country
    {
		[XmlAttribute]
        public string ShortCode { get; set; }

        [XmlText]
        public string Name { get; set; }
    }

    [Serializable]
    public class Address
    {
        /// <summary>
        /// City, PostOfficeBoxCity and Country are created up front, so code such as the
        /// ContactItem country constructor can set nested values without null checks.
        /// </summary>
        public Address()
        {
            City = new City();
            PostOfficeBoxCity = new City();
            Country = new Country();
        }

        public string Street { get; set; }

        public string CareOf { get; set; }

        public string Apartment { get; set; }

        public string Floor { get; set; }

        public City City { get; set; }

        public string PostOfficeBox { get; set; }

        public City PostOfficeBoxCity { get; set; }

        public Country Country { get; set; }
    }
}
