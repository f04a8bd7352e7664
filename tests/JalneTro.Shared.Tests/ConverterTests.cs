using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Stylesheet;
using Xunit;

namespace JalneTro.Shared.Tests
{
    public class ConverterTests
    {
        private static ContactItem Contact(string country = "CH")
        {
            var contact = new ContactItem(country);
            contact.ContactViewOptions.AddressType = AddressTypeEnum.Private;
            contact.Person.Salutation = "Herr";
            contact.Person.FirstName = "Hans";
            contact.Person.LastName = "Muster";
            contact.Person.Address.Street = "Bahnhofstrasse 1";
            contact.Person.Address.City = new City { ZipCode = "8000", Name = "Zürich" };
            contact.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Email_direct, Value = "hans@muster.example" });
            return contact;
        }

        [Fact]
        public void AddressBlockFollowsTheViewOptions()
        {
            var generator = new AddressBlockGenerator();
            var contact = Contact();

            Assert.Equal("Herr\nHans Muster\nBahnhofstrasse 1\n8000 Zürich", generator.GenerateAddressBlock(contact, null));

            contact.ContactViewOptions.SalutationSeparatetLine = false;
            contact.ContactViewOptions.CapitalizedCity = true;
            contact.ContactViewOptions.CountryCodeView = true;
            Assert.Equal("Herr Hans Muster\nBahnhofstrasse 1\nCH-8000 ZÜRICH", generator.GenerateAddressBlock(contact, null, 2055));
        }

        [Fact]
        public void AddressBlockUsesCompanyLocalityAndFixedAddress()
        {
            var generator = new AddressBlockGenerator();
            var contact = Contact("US");
            contact.ContactViewOptions.AddressType = AddressTypeEnum.Business;
            contact.ContactViewOptions.SalutationView = false;
            contact.Company.CompanyName.Lines.Add("Muster Inc.");
            contact.Company.Address.Street = "1 Main St";
            contact.Company.Address.City = new City { ZipCode = "10001", Name = "New York" };

            Assert.Equal("Muster Inc.\nHans Muster\n1 Main St\nNew York 10001", generator.GenerateAddressBlock(contact, null));

            contact.SetFixedFullAddress("Line 1\r\nLine 2");
            Assert.Equal("Line 1\nLine 2", generator.GenerateAddressBlock(contact, null));
            Assert.Equal("", generator.GenerateAddressBlock(null, null));
        }

        [Fact]
        public void SafeLoadResolvesImportsFromTheEmbeddedStylesheets()
        {
            var transform = new XslCompiledTransform();
            transform.SafeLoadWithEmbeddedImportFiles(XDocument.Parse(
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:import href=\"contact.xsl\" /></xsl:stylesheet>").CreateReader());
            var input = new ConvertParameterContacts { GlobalViewOptions = new GlobalViewOptions() };
            input.ContactItems.Add(Contact());
            var output = new StringWriter();

            transform.Transform(XmlReader.Create(new StringReader(XmlHelper.Serialize(input))), null, output);

            Assert.Equal("Herr\nHans Muster\nBahnhofstrasse 1\n8000 Zürich", output.ToString());
            Assert.ThrowsAny<System.Exception>(() => new XslCompiledTransform().SafeLoadWithEmbeddedImportFiles(XDocument.Parse(
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:import href=\"missing.xsl\" /></xsl:stylesheet>").CreateReader()));
        }

        [Fact]
        public void ContactListBecomesACustomContentSection()
        {
            // ContactListToCustomXmlPartConverter is a WPF value converter (no WPF under Mono):
            // its stylesheet runs here on the input the converter builds.
            var transform = new XslCompiledTransform();
            transform.Load(XmlReader.Create(ContentInStylesheetLoader.GetStreamFor("JalneTroContactListToCustomXmlPart.xsl")));
            var options = new GlobalViewOptions { ValueList = new ValueList() };
            options.ValueList.Salutation.AddRange(CreateResources.Get<Salutation>(CreateResources.FileName.LetterSalutation, "de").Select(x => new Value { Content = x.DisplayName }));
            var input = new ConvertParameterContacts { GlobalViewOptions = options };
            input.ContactItems.Add(Contact());
            var arguments = new XsltArgumentList();
            arguments.AddParam("Prefix", "", "Contact.");
            var output = new StringWriter();

            transform.Transform(XmlReader.Create(new StringReader(XmlHelper.Serialize(input))), arguments, output);

            var nodes = output.ToString().DeserializeNotStrict<CustomContentSection>().DataNodes.ToDictionary(n => n.Id);
            Assert.Equal("Hans", nodes["Contact.Person.FirstName"].GetValue());
            Assert.Equal("8000", nodes["Contact.Person.Address.City.ZipCode"].GetValue());
            Assert.Equal("hans@muster.example", nodes["Contact.Person.Communication.Email_direct"].GetValue());
            var salutation = (ComboBoxNode)nodes["Contact.Person.Salutation"];
            Assert.Equal("Herr", salutation.SelectedValue);
            Assert.Equal(new[] { "Sehr geehrter Herr", "Sehr geehrte Frau", "Sehr geehrte Damen und Herren" }, salutation.ListItems.Keys);
        }

        [Fact]
        public void UserFieldsAreMappedByName()
        {
            var source = UserFieldMappingConverter.BuildMappingSource(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("givenName", "Anna"),
            });
            var mapping = XElement.Parse("<FieldMapping><ContactElement id=\"FirstName\">GIVENNAME</ContactElement>" +
                                         "<ContactElement id=\"Country\" isText=\"true\">CH</ContactElement></FieldMapping>");

            var fields = UserFieldMappingConverter.Convert(source, mapping);

            Assert.Equal("Anna", fields["firstname"]);
            Assert.Equal("CH", fields["country"]);
            Assert.Empty(UserFieldMappingConverter.Convert(null, mapping));
        }

        [Fact]
        public void ProfileSectionsReplaceTheOldOnes()
        {
            var part = new JalneTroDocumentPart { LCID = 1031, Content = XElement.Parse("<DataModel><Profile><Text id=\"Profile.Old\">x</Text></Profile></DataModel>") };
            var input = XDocument.Parse(
                "<Transform><Section Name=\"Profile\"><ArrayOfFieldContainer>" +
                "<FieldContainer><Field><FieldId>Name</FieldId><FieldType>Text</FieldType><Text>Anna</Text></Field></FieldContainer>" +
                "<FieldContainer><Field><FieldId>Logo</FieldId><FieldType>Image</FieldType></Field><Blob><Content>AAEC</Content></Blob></FieldContainer>" +
                "<FieldContainer><Field><FieldId>Sign</FieldId><FieldType>Image</FieldType></Field><Blob><Content>AwQF</Content></Blob></FieldContainer>" +
                "</ArrayOfFieldContainer><Profile><Id>42</Id></Profile></Section></Transform>");

            ProfileToCustomXmlConverter.TransformProfile(part, input, "GetInitialData", "<C><IncludeImages><Image id=\"Logo\" /></IncludeImages></C>", false);

            var profile = part.Sections.Single(s => s.Name == "Profile").DataNodes.ToDictionary(n => n.Id, n => n.GetValue());
            Assert.Equal(new[] { "Profile.Name", "Profile.Logo", "Profile.Id" }, profile.Keys);
            Assert.Equal("Anna", profile["Profile.Name"]);
            Assert.Equal("AAEC", profile["Profile.Logo"]);
        }
    }
}
