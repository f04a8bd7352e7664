using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using Xunit;

namespace JalneTro.Shared.Tests
{
    /// <summary>
    /// The two stylesheets that 003 and 083 were compiled from, run through their converters.
    /// </summary>
    public class CompiledStylesheetTests
    {
        private static ContactItem ConvertContact(string provider, string mapping) =>
            ContactMappingConverter.Convert(XDocument.Parse(provider), XElement.Parse(mapping),
                new Dictionary<string, object> { { "Provider_ID", "TEST" }, { "Provider_Name", "Test provider" } })
            .ContactItems.Single();

        [Fact]
        public void ProviderXmlWithMappingBecomesContacts()
        {
            var contact = ConvertContact(
                "<Contacts><Contact><Typ>CompanyAndPerson</Typ><Firma>Acme AG</Firma><Strasse>Bahnhofstrasse 1</Strasse><PLZ>8000</PLZ><Ort>Zürich</Ort>" +
                "<Vorname>Hans</Vorname><Name>Muster</Name><Tel>044 123 45 67</Tel><Geburt>31.12.1970</Geburt><Farbe>blau</Farbe></Contact></Contacts>",
                "<ContactMapping>" +
                "<ContactElement id='ContactType'>Typ</ContactElement>" +
                "<ContactElement id='Company_Name'>Firma</ContactElement>" +
                "<ContactElement id='Company_Street'>Strasse</ContactElement>" +
                "<ContactElement id='Company_ZipCode'>PLZ</ContactElement>" +
                "<ContactElement id='Company_City'>Ort</ContactElement>" +
                "<ContactElement id='Company_PhoneDirect'>Tel</ContactElement>" +
                "<ContactElement id='Person_FirstName'>Vorname</ContactElement>" +
                "<ContactElement id='Person_LastName'>Name</ContactElement>" +
                "<ContactElement id='Person_BirthDate'>Geburt</ContactElement>" +
                "<ContactElement id='ExtendedField_Color'>Farbe</ContactElement>" +
                "</ContactMapping>");

            Assert.Equal("1", contact.Id);
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, contact.AddressType);
            Assert.Equal("Acme AG", contact.Company.CompanyName.Lines.Single());
            Assert.Equal("Bahnhofstrasse 1", contact.Company.Address.Street);
            Assert.Equal("8000", contact.Company.Address.City.ZipCode);
            Assert.Equal("044 123 45 67", contact.Company.Communication.Single(c => c.Type == CompanyCommunicationTypeEnum.Phone_direct).Value);
            Assert.Equal("Muster", contact.Person.LastName);
            Assert.Equal(new System.DateTime(1970, 12, 31), contact.Person.Birthday);
            Assert.Equal("blau", contact.ExtendentFields.Single(f => f.Key == "Dynamic.Color").Value);
            Assert.Equal("Test provider", contact.AddressProviderData.Single().Name);
        }

        [Fact]
        public void MappedValuesAreJoinedConditionedAndFormatted()
        {
            var contact = ConvertContact(
                "<Contacts><Contact><Vorname>Hans</Vorname><Zweitname></Zweitname><Name>Muster</Name><Land>CH</Land></Contact></Contacts>",
                "<ContactMapping>" +
                "<ContactElement id='Company_Name'>Vorname</ContactElement>" +
                "<ContactElement id='Company_Name' separator=', '>Zweitname</ContactElement>" +
                "<ContactElement id='Company_Name' fCase='upper'>Name</ContactElement>" +
                "<ContactElement id='Company_Supplement' when=\"Land = 'DE'\">Name</ContactElement>" +
                "<ContactElement id='Company_Department' whenNot=\"Land = 'DE'\">\"Zentrale\"</ContactElement>" +
                "</ContactMapping>");

            Assert.Equal("Hans MUSTER", contact.Company.CompanyName.Lines.Single());
            Assert.Null(contact.Company.Supplement);
            Assert.Equal("Zentrale", contact.Company.Department);
        }

        private static XElement ConvertScript(string nodes)
        {
            var script = XElement.Parse(
                "<Script version='2'><DataModel><Contact>" +
                "<Text id='Contact.Recipient.Selected.Person.FirstName'>Hans</Text>" +
                "<Text id='Contact.Recipient.Selected.Person.LastName'>Muster</Text>" +
                "<Text id='Contact.Recipient.Selected.Company.Name'></Text>" +
                "</Contact></DataModel>" + nodes + "</Script>");
            var result = new ScriptToCustomDataPartConverter().Convert(script, new Dictionary<string, object> { { "Cmd", "Init" }, { "LCID", "2055" } }, out var hash);
            Assert.NotEmpty(hash);
            return result.Value;
        }

        [Fact]
        public void ScriptXmlBecomesCustomDataNodes()
        {
            var section = ConvertScript(
                "<CustomDataNode id='Greeting' tracked='true'>" +
                "<Line><Text>Dear</Text><Element id='Contact.Recipient.Selected.Person.FirstName' prefix=' '/><Element id='Contact.Recipient.Selected.Person.LastName' prefix=' ' fCase='upper'/></Line>" +
                "<Line><Element id='Contact.Recipient.Selected.Company.Name'/></Line>" +
                "<Condition when=\"Contact.Recipient.Selected.Company.Name = ''\"><Line><Text>Private</Text></Line></Condition>" +
                "<Line><Text>Kind regards</Text></Line>" +
                "</CustomDataNode>");

            Assert.Equal("CustomContentSection", section.Name.LocalName);
            var text = section.Elements("Text").Single();
            Assert.Equal("CustomElements.Greeting", (string)text.Attribute("id"));
            Assert.Equal("true", (string)text.Attribute("tracked"));
            Assert.Equal("Dear Hans MUSTER\nPrivate\nKind regards", text.Value);
        }

        [Theory]
        [InlineData("Contact.Recipient.Selected.Company.Name = ''", "", "Private")]
        [InlineData("Contact.Recipient.Selected.Person.LastName != 'Muster'", "", "")]
        [InlineData("", "Contact.Recipient.Selected.Person.FirstName", "")]
        [InlineData("Contact.Recipient.Selected.Company.Name and Contact.Recipient.Selected.Person.LastName", "", "")]
        [InlineData("Contact.Recipient.Selected.Company.Name or Contact.Recipient.Selected.Person.LastName", "", "Private")]
        public void ScriptConditionsDecideWhatIsWritten(string when, string whenNot, string expected)
        {
            var section = ConvertScript(
                "<CustomDataNode id='Kind'><Condition when=\"" + when + "\" whenNot=\"" + whenNot + "\"><Line><Text>Private</Text></Line></Condition></CustomDataNode>");

            Assert.Equal(expected, section.Element("Text").Value.Trim('\u00A0'));
        }

        [Fact]
        public void TextAfterASnippetAddsNoSnippet()
        {
            var section = ConvertScript(
                "<CustomDataNode id='Block'><Snippet id='S1' type='t'>Hello</Snippet><Line><Text>after</Text></Line></CustomDataNode>");

            Assert.Equal("S1", (string)section.Descendants("Snippet").Single().Attribute("id"));
        }
    }
}
