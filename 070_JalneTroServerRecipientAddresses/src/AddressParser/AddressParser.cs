using Newtonsoft.Json;
using System.Globalization;
using JalneTro.Shared.Utilities;

namespace JalneTro.Server.RecipientAddresses.AddressParser {
    public class Address {
        public Person FirstPerson { get; set; }
        public Person SecondPerson { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// Country is written and read through CountryRegionName and CountryName instead. Setting
        /// either to a non-null value replaces the other, so the later non-null one in the JSON wins.
        /// </summary>
        [JsonIgnore]
        public Or<RegionInfo, string> Country { get; set; }
        public string StreetNumber { get; set; }
        public string Company { get; set; }

        public string CountryRegionName {
            get { return Country.HasT1 ? ((RegionInfo)Country).Name : null; }
            // A name RegionInfo does not know throws ArgumentException.
            set { if (value != null) Country = (Or<RegionInfo, string>)new RegionInfo(value); }
        }

        public string CountryName {
            get { return Country.HasT2 ? Country.Field2 : null; }
            set { if (value != null) Country = (Or<RegionInfo, string>)value; }
        }
    }

    public class Person {
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public override string ToString() => $"{FirstName} {LastName}";
    }
}
