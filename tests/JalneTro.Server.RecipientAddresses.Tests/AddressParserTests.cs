using System.Globalization;
using System.Linq;
using JalneTro.Server.RecipientAddresses.AddressParser;
using JalneTro.Server.RecipientAddresses.AddressParser.ML;
using JalneTro.Shared.Contact;
using Newtonsoft.Json;
using ParsedAddress = JalneTro.Server.RecipientAddresses.AddressParser.Address;
using Xunit;

namespace JalneTro.Server.RecipientAddresses.Tests
{
    public class AddressParserTests
    {
        private static readonly Parser TrainedParser = new Parser(DecisionTreeTrainer.TrainFromResourceFile());

        [Fact]
        public void ParseContactItemSplitsAFreeTextAddressIntoCompanyAndPerson()
        {
            var contact = TrainedParser.ParseContactItem("Nordwind Logistik AG\nHerr Daniel Vogel\nGartenstrasse 17\n8002 Zürich", "CH");

            Assert.Equal(AddressTypEnum.CompanyAndPersonData, contact.AddressType);
            Assert.Equal("Nordwind Logistik AG", contact.Company.CompanyName.Lines.Single());
            Assert.Equal("Daniel", contact.Person.FirstName);
            Assert.Equal("Vogel", contact.Person.LastName);
            Assert.Equal("Gartenstrasse 17", contact.Company.Address.Street);
            Assert.Equal("8002", contact.Company.Address.City.ZipCode);
            Assert.Equal("Zürich", contact.Company.Address.City.Name);
            Assert.Equal("CH", contact.Company.Address.Country.ShortCode);
        }

        [Fact]
        public void ACountryPrefixOnTheZipGivesTheCountry()
        {
            var contact = TrainedParser.ParseContactItem("Frau Monika Zeller, Birkenweg 5, DE-80331 München", "CH");

            Assert.Equal(AddressTypEnum.PersonData, contact.AddressType);
            Assert.Equal("Zeller", contact.Person.LastName);
            Assert.Equal("80331", contact.Person.Address.City.ZipCode);
            Assert.Equal("München", contact.Person.Address.City.Name);
            Assert.Equal("DE", contact.Person.Address.Country.ShortCode);
        }

        [Fact]
        public void AnAddressCountryComesBackFromJson()
        {
            var region = JsonConvert.DeserializeObject<ParsedAddress>(JsonConvert.SerializeObject(new ParsedAddress { Country = new RegionInfo("CH") }));
            var name = JsonConvert.DeserializeObject<ParsedAddress>(JsonConvert.SerializeObject(new ParsedAddress { Country = "Atlantis" }));

            Assert.Equal("CH", region.CountryRegionName);
            Assert.Equal("Atlantis", name.CountryName);
        }
    }
}
