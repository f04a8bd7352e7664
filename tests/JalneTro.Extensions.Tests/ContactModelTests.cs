using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Contact;
using Xunit;

namespace JalneTro.Extensions.Tests
{
    public class ContactModelTests
    {
        private const string ListXml =
            "<ContactList>" +
            "<ContactItem id=\"7\" Selected=\"true\">" +
            "<AddressType>CompanyAndPersonData</AddressType>" +
            "<Company><CompanyName><Line>Muster AG</Line><Line>Informatik</Line></CompanyName>" +
            "<Address><Street>Hauptgasse 1</Street><City ZipCode=\"3000\">Bern</City><Country ShortCode=\"CH\">Schweiz</Country></Address>" +
            "<Communication Type=\"Email_central\">info@muster.example</Communication>" +
            "<Communication Type=\"Email_direct\">anna@muster.example</Communication></Company>" +
            "<Person><LastName>Muster</LastName><FirstName>Anna</FirstName></Person>" +
            "<ExtendentFields><Item Key=\"LegalSeat\">Bern</Item></ExtendentFields>" +
            "<AddressProviderData Id=\"42\" Name=\"zefix\"><Link Type=\"WebPage\">http://127.0.0.1/42</Link></AddressProviderData>" +
            "<ContactViewOptions SelectedAddress=\"Business\" AddressingType=\"Cc\" />" +
            "</ContactItem></ContactList>";

        private static ContactList Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (ContactList)new XmlSerializer(typeof(ContactList)).Deserialize(reader);
        }

        [Fact]
        public void ContactListRoundTripsThroughXmlSerializer()
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(ContactList)).Serialize(writer, Read(ListXml));
            var item = Read(writer.ToString()).ContactItems.Single();

            Assert.Equal("7", item.Id);
            Assert.True(item.Selected);
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, item.AddressType);
            Assert.Equal(new[] { "Muster AG", "Informatik" }, item.Company.CompanyName.Lines);
            Assert.Equal("3000", item.Company.Address.City.ZipCode);
            Assert.Equal("CH", item.Company.Address.Country.ShortCode);
            Assert.Equal("Anna", item.Person.FirstName);
            Assert.Equal("Bern", item.ExtendentFields.Single(f => f.Key == "LegalSeat").Value);
            Assert.Equal(LinkTypeEnum.WebPage, item.AddressProviderData.Single().Links.Single().Type);
            Assert.Equal(AddressTypeEnum.Business, item.ContactViewOptions.AddressType);
            Assert.Equal(AddressingTypeEnum.Cc, item.ContactViewOptions.AddressingType);
            Assert.True(item.ContactViewOptions.SalutationView);
            Assert.Equal("Business", (string)XElement.Parse(writer.ToString()).Descendants("ContactViewOptions").Single().Attribute("SelectedAddress"));
        }

        [Fact]
        public void PreferredEmailFollowsTheSelectedAddress()
        {
            var item = Read(ListXml).ContactItems.Single();
            item.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Mobile, Value = "079" });
            item.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Email_direct, Value = "anna@home.example" });

            Assert.Equal("anna@muster.example", item.GetPreferredEmail());
            item.Company.Communication[0].Prefered = true;
            Assert.Equal("info@muster.example", item.GetPreferredEmail());

            item.ContactViewOptions.AddressType = AddressTypeEnum.Private;
            Assert.Equal("anna@home.example", item.GetPreferredEmail());
            item.Person.Communication.Clear();
            Assert.Equal(string.Empty, item.GetPreferredEmail());
        }

        [Fact]
        public void FixedFullAddressGoesToTheFirstProviderEntryOnly()
        {
            var item = Read(ListXml).ContactItems.Single();
            item.AddressProviderData.Add(new AddressProviderData { Label = new AddressLabel { FormattedString = "old" } });

            item.SetFixedFullAddress("Muster AG\r\nHauptgasse 1\n3000 Bern");

            Assert.Equal("Muster AG¦Hauptgasse 1¦3000 Bern", item.AddressProviderData[0].Label.FormattedString);
            Assert.Equal(LabelTypeEnum.text, item.AddressProviderData[0].Label.Type);
            Assert.Null(item.AddressProviderData[1].Label);
        }

        [Fact]
        public void CloneIsAnIndependentCopy()
        {
            var item = Read(ListXml).ContactItems.Single();

            var clone = item.Clone();
            clone.Company.CompanyName.Lines[0] = "Andere AG";

            Assert.Equal("Muster AG", item.Company.CompanyName.Lines[0]);
            Assert.Equal("anna@muster.example", clone.Company.Communication[1].Value);
        }
    }
}
