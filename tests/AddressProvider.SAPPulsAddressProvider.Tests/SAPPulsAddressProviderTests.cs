using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AddressProvider.SAPPulsAddressProvider.SAPPulsService;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;
using SapPulsService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.SAPPulsAddressProvider.Tests
{
    /// <summary>
    /// The provider class itself does not load under Mono (its explicit IAddressSearchProvider.Icon names WPF's
    /// BitmapSource), so these tests drive the steps beneath its search: the service client as GetClient makes it, the
    /// token and search calls of CheckServiceAvailability and DoSearch, and the result mapped as ConvertToContactList
    /// does it, with the default mapping embedded in the provider's assembly.
    /// </summary>
    public class SAPPulsAddressProviderTests : IDisposable
    {
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/sappuls/";
        private readonly PersonService service;

        public SAPPulsAddressProviderTests()
        {
            service = new PersonService(uri);
        }

        public void Dispose() => service.Dispose();

        private static _WELVANEX_HEHR_IF_ONEOFFIX_S[] SearchPerson(SAPPulsClient client, string token, string lastName, string city = null) =>
            client.searchPerson(null, null, lastName, null, city, null, null, null, token, null);

        private static List<ContactItem> ConvertToContactList(_WELVANEX_HEHR_IF_ONEOFFIX_S[] result)
        {
            XElement mapping;
            using (var stream = typeof(SAPPulsClient).Assembly.GetManifestResourceStream(
                       "AddressProvider.SAPPulsAddressProvider.Configuration.default_contact_mapping.xml"))
            {
                mapping = XElement.Load(stream);
            }
            return ContactMappingConverter.Convert(XDocument.Parse(XmlHelper.Serialize(result)), mapping,
                new Dictionary<string, object> { { "Provider_ID", "SAP_PULS" }, { "Provider_Name", "SAP Puls" } }).ContactItems;
        }

        [Fact]
        public void SearchWithTheTokenFindsThePersonsMatchingAllCriteriaMappedToContacts()
        {
            using (var client = new SAPPulsClient(uri, PersonService.UserName, PersonService.Password))
            {
                var token = client.getToken("hmuster");

                var contacts = ConvertToContactList(SearchPerson(client, token, "muster"));

                Assert.Equal(new[] { "Hans", "Anna" }, contacts.Select(c => c.Person.FirstName));
                var hans = contacts[0];
                Assert.Equal(AddressTypEnum.PersonData, hans.AddressType);
                Assert.Equal(new[] { "Muster", "Dr.", "Herr", "Bahnhofstrasse 12", "8001", "Zürich", "Schweiz", "CH" },
                    new[] { hans.Person.LastName, hans.Person.Title, hans.Person.SalutationShort, hans.Person.Address.Street,
                        hans.Person.Address.City.ZipCode, hans.Person.Address.City.Name, hans.Person.Address.Country.Name, hans.Person.Address.Country.ShortCode });
                Assert.Equal(new[] { "00010001", "SAP Puls" }, new[] { hans.AddressProviderData.Single().Id, hans.AddressProviderData.Single().Name });
                Assert.Equal("c/o Keller", contacts[1].Person.Address.CareOf);

                Assert.Empty(ConvertToContactList(SearchPerson(client, token, "Muster", "Lugano")));
            }
        }

        /// <summary>
        /// A wrong password or no service leaves the provider without token (not available), and the service refuses a
        /// search with a token it did not issue; the provider raises its search error for each. Mono's WCF reads no
        /// XmlSerializer fault detail, so the exception type is not .NET's; the provider catches any.
        /// </summary>
        [Theory]
        [InlineData("password")]
        [InlineData("unreachable")]
        [InlineData("token")]
        public void RefusedCallsFail(string refused)
        {
            var url = refused == "unreachable" ? $"http://127.0.0.1:{FreePort()}/sappuls/" : uri;
            using (var client = new SAPPulsClient(url, PersonService.UserName, refused == "password" ? "wrong password" : PersonService.Password))
            {
                Assert.ThrowsAny<Exception>(() => refused == "token" ? SearchPerson(client, "not issued", "Muster") : (object)client.getToken("hmuster"));
            }
        }
    }
}
