using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using AddressProvider.CreativAddressProvider.Client;
using AddressProvider.CreativAddressProvider.ViewModels;
using CreativDataService = CreativService.CreativDataService;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.CreativAddressProvider.Tests
{
    /// <summary>
    /// The provider and its view model hold WPF controls, which Mono cannot load: the search runs here as the view model's
    /// Search does it, through the client, the result table and the conversion to contacts.
    /// </summary>
    public class CreativAddressProviderTests : IDisposable
    {
        private static readonly PinnedArray Key = new PinnedArray(Secure.GetStrongRandom(32));
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/creativ";
        private readonly CreativDataService service;

        static CreativAddressProviderTests()
        {
            // The client's symmetric key, which decrypts the credentials of the configuration.
            KeyContainer.FromUnprotected("SymmetricEncryptionKey", (byte[])Key.Array.Clone());
        }

        public CreativAddressProviderTests()
        {
            service = new CreativDataService(uri);
        }

        public void Dispose() => service.Dispose();

        /// <summary>The search of the default view by firm or family name, with the configured (encrypted) account.</summary>
        private static CreativTable Search(string uri, string password, string firmFamilie)
        {
            var query = new CreativQuery();
            query.Filter.Add(new CreativFilterItem { Type = FilterType.FirmFamilie, Value = firmFamilie });
            using (var client = new CreativClient("sevAddresses*", Secure.EncryptSecretString(Key, CreativDataService.UserName).Value,
                       Secure.EncryptSecretString(Key, password).Value, uri))
            {
                return client.Search(query);
            }
        }

        [Fact]
        public void SearchFindsTheFirmsAndFamiliesOfTheNameAndStoresTheChosenOne()
        {
            var table = Search(uri, CreativDataService.Password, "muster");

            Assert.Equal(CreativState.Ok, table.State.Code);
            var contacts = SearchMaskViewModel.ConvertToContactList(table, false);
            Assert.Equal(2, contacts.Count);
            var person = contacts[0];
            Assert.Equal(AddressTypEnum.PersonData, person.AddressType);
            Assert.Equal(new[] { "10001", "Muster", "Hans", "Musterweg 1", "3000", "Bern", "CH" },
                new[] { person.Id, person.Person.LastName, person.Person.FirstName, person.Person.Address.Street, person.Person.Address.City.ZipCode, person.Person.Address.City.Name, person.Person.Address.Country.ShortCode });
            Assert.Contains(person.Person.Communication, c => c.Type == PersonCommunicationTypeEnum.Email_direct && c.Value == "hans.muster@example.ch");
            var company = contacts[1];
            Assert.Equal(AddressTypEnum.CompanyData, company.AddressType);
            Assert.Equal(new[] { "Muster Treuhand AG" }, company.Company.CompanyName.Lines);
            Assert.Equal(new[] { "Marktgasse 5", "3011", "Bern" },
                new[] { company.Company.Address.Street, company.Company.Address.City.ZipCode, company.Company.Address.City.Name });
            Assert.Contains(company.Company.Communication, c => c.Type == CompanyCommunicationTypeEnum.Phone_central && c.Value == "031 311 22 33");

            // The storage writes the chosen contact's own row of the response into the document's part.
            string part = null;
            XElement stored = null;
            new CreativeAddressProviderStorage().Store(company, contacts, (ns, stream) =>
            {
                part = ns;
                stored = XElement.Load(new MemoryStream(stream.ToArray()));
                return true;
            });
            Assert.Equal(CreativAddressPart.Namespace, part);
            var values = stored.Descendants().Where(e => e.Name.LocalName == "Value").Select(e => e.Value).ToList();
            Assert.Contains("Muster Treuhand AG", values);
            Assert.DoesNotContain("Hans", values);

            table = Search(uri, CreativDataService.Password, "Zz");
            Assert.Equal(CreativState.Ok, table.State.Code);
            Assert.Empty(SearchMaskViewModel.ConvertToContactList(table, false));
        }

        [Fact]
        public void ARefusedLoginOrAnUnreachableServiceFails()
        {
            // The view model raises the state's text as error when the code is not Ok, and the exception's message.
            var refused = Search(uri, "wrong password", "Muster");
            Assert.NotEqual(CreativState.Ok, refused.State.Code);
            Assert.Equal("Login failed: unknown user or wrong password.", refused.State.Text);
            Assert.Empty(refused.Rows);

            var unreachable = $"http://127.0.0.1:{FreePort()}/creativ";
            Assert.Throws<EndpointNotFoundException>(() => Search(unreachable, CreativDataService.Password, "Muster"));

            // The provider's availability check.
            using (var client = new CreativClient("sevAddresses*", null, null, uri))
                Assert.True(client.IsAlive());
            using (var client = new CreativClient("sevAddresses*", null, null, unreachable))
                Assert.False(client.IsAlive());
        }
    }
}
