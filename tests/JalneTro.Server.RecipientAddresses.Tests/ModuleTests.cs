using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Server.RecipientAddresses.ResourceProviders;
using JalneTro.Shared.Contact;
using JalneTro.Shared.DocumentFunction;
using Xunit;

namespace JalneTro.Server.RecipientAddresses.Tests
{
    public class ModuleTests
    {
        /// <summary>Reaches the module's protected steps, on its embedded default configuration.</summary>
        private class Module : RecipientAddressesModule
        {
            public List<ContactItem> ContactsFrom(XElement arguments)
            {
                var configuration = new Configuration { Xml = XDocument.Parse(DefaultConfiguration) };
                return GetContactListFromArguments(
                    arguments, new SalutationsProvider(GetSalutationsConfiguration(configuration)),
                    new LetterSalutationsProvider(GetLetterSalutationsConfiguration(configuration)),
                    new GreetingFormulaProvider(GetGreetingFormulasConfiguration(configuration)),
                    new List<CountryField>(), false, 2055, "CH").Value.ContactItems;
            }
        }

        [Fact]
        public void TheModuleIsExportedThroughMef()
        {
            var modules = new CompositionContainer(new AssemblyCatalog(typeof(RecipientAddressesModule).Assembly)).GetExportedValues<IServerFunctionModule>();

            Assert.IsType<RecipientAddressesModule>(modules.Single());
        }

        [Fact]
        public void AConnectContactToParseGetsSalutationsAndGreetingByItsFirstName()
        {
            var item = new ContactItem();
            item.AddressProviderData.Add(new AddressProviderData
            {
                Label = new AddressLabel { ParseAddressData = true, FormattedString = "Nordwind Logistik AG¦Herr Daniel Vogel¦Gartenstrasse 17¦8002 Zürich" }
            });
            var list = new ContactList();
            list.ContactItems.Add(item);
            var xml = new StringWriter();
            new XmlSerializer(typeof(ContactList)).Serialize(xml, list);

            var contact = new Module().ContactsFrom(new XElement("Arguments", XElement.Parse(xml.ToString()))).Single();

            Assert.Equal(AddressTypEnum.CompanyAndPersonData, contact.AddressType);
            Assert.Equal("Nordwind Logistik AG", contact.Company.CompanyName.Lines.Single());
            Assert.Equal("Herr", contact.Person.SalutationShort);
            Assert.Equal("Sehr geehrter Herr Vogel", contact.Person.Salutation);
            Assert.Equal("Freundliche Grüsse", contact.Person.Greeting);
            Assert.Equal("CH", contact.Person.Address.Country.ShortCode);
        }
    }
}
