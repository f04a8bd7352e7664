using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using AddressProvider.ExchangeAddressProvider.EWS;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

namespace AddressProvider.ExchangeAddressProvider.Tests
{
    /// <summary>
    /// The provider and its view model hold WPF types, which Mono cannot load: the search runs here as the view model's
    /// Search does it, against the contacts saved into the (in-memory) Exchange service the provider connects to.
    /// </summary>
    public class ExchangeAddressProviderTests
    {
        private const string Uri = "https://localhost/EWS/Exchange.asmx";
        private static readonly FindContacts FindContacts = new FindContacts(false);
        private static readonly ExchangeService Service = FindContacts.GetService(Uri);

        static ExchangeAddressProviderTests()
        {
            var folder = new ContactsFolder(Service) { DisplayName = "Kontakte" };
            folder.Save(WellKnownFolderName.Root);
            Save(folder, "Muster", "Hans", null, PhysicalAddressKey.Home, "Musterweg 1", "3000", "Bern", "hans.muster@example.ch");
            Save(folder, "Meier", "Anna", "Meier Treuhand AG", PhysicalAddressKey.Business, "Marktgasse 5", "3011", "Bern", "anna.meier@example.ch");
            Save(folder, "Keller", "Peter", null, PhysicalAddressKey.Home, "Seeweg 2", "8000", "Zürich", "peter.keller@example.ch");
        }

        private static void Save(Folder folder, string surname, string givenName, string company, PhysicalAddressKey key, string street, string zip, string city, string email)
        {
            var contact = new Contact(Service) { Surname = surname, GivenName = givenName, CompanyName = company };
            contact.PhysicalAddresses[key] = new PhysicalAddressEntry { Street = street, PostalCode = zip, City = city, CountryOrRegion = "Schweiz" };
            contact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress { Address = email };
            contact.Save(folder.Id);
        }

        /// <summary>The view model's search by city (home or business address) in the selected address book, converted into contacts.</summary>
        private static ContactList SearchByCity(string selectedAddressbook, string city)
        {
            var filter = new SearchFilter.SearchFilterCollection(LogicalOperator.And, new SearchFilter.SearchFilterCollection(LogicalOperator.Or,
                new SearchFilter.ContainsSubstring(ContactSchema.HomeAddressCity, city),
                new SearchFilter.ContainsSubstring(ContactSchema.BusinessAddressCity, city)));
            var folder = FindContacts.GetContactFolders(Service).LastOrDefault(f => f.DisplayName.Equals(selectedAddressbook)) ?? new ContactsFolder(Service);
            var doc = FindContacts.SerializeContactsToXML(FindContacts.FindContactsInSpecificFolder(Service, filter, folder), Service);

            var xslt = XDocument.Load(typeof(FindContacts).Assembly.GetManifestResourceStream("AddressProvider.ExchangeAddressProvider.ViewModels.ExchangeProviderToContactList.xsl"));
            var transformer = new XslCompiledTransform();
            transformer.SafeLoadWithEmbeddedImportFiles(xslt.CreateReader());
            using (var stream = new MemoryStream())
            {
                transformer.Transform(doc.CreateReader(), new XmlTextWriter(stream, new UTF8Encoding()));
                stream.Position = 0;
                return XmlHelper.DeserializeNotStrict<ContactList>(stream);
            }
        }

        [Fact]
        public void SearchFindsTheContactsOfTheCityInTheSelectedAddressbook()
        {
            // The view model preselects the first address book found.
            Assert.Equal(new[] { "Kontakte" }, FindContacts.GetContactFolders(Service).Select(f => f.DisplayName));

            var contacts = SearchByCity("Kontakte", "bern").ContactItems;

            Assert.Equal(2, contacts.Count);
            var person = contacts[0];
            Assert.Equal(AddressTypEnum.PersonData, person.AddressType);
            Assert.Equal(new[] { "Muster", "Hans", "Musterweg 1", "3000", "Bern", "Schweiz" },
                new[] { person.Person.LastName, person.Person.FirstName, person.Person.Address.Street, person.Person.Address.City.ZipCode, person.Person.Address.City.Name, person.Person.Address.Country.Name });
            Assert.Contains(person.Person.Communication, c => c.Type == PersonCommunicationTypeEnum.Email_direct && c.Value == "hans.muster@example.ch");
            var employee = contacts[1];
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, employee.AddressType);
            Assert.Equal(new[] { "Meier Treuhand AG" }, employee.Company.CompanyName.Lines);
            Assert.Equal(new[] { "Meier", "Marktgasse 5", "3011", "Bern" },
                new[] { employee.Person.LastName, employee.Company.Address.Street, employee.Company.Address.City.ZipCode, employee.Company.Address.City.Name });
            Assert.False(string.IsNullOrEmpty(employee.Id));

            Assert.Empty(SearchByCity("Kontakte", "Basel").ContactItems);

            // An address book without contacts gives no contacts.
            var service = new ExchangeService(ExchangeVersion.Exchange2007_SP1);
            var empty = new ContactsFolder(service) { DisplayName = "Leer" };
            empty.Save(WellKnownFolderName.Root);
            Assert.Empty(FindContacts.FindContactsInSpecificFolder(service, new SearchFilter.SearchFilterCollection(LogicalOperator.And), empty));
        }

        [Fact]
        public void AnAddressbookNotFoundFails()
        {
            // No folder of the selected name: the view model searches a folder without id, which the service refuses
            // (the view model raises its search error).
            Assert.Throws<ArgumentNullException>(() => SearchByCity("Gelöscht", "Bern"));
        }
    }
}
