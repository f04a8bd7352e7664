using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using DynamicsCrmService;
using JalneTro.Security.Cryptography;
using JalneTro.Shared;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using Newtonsoft.Json.Linq;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.DynamicsCRMAddressProvider.Tests
{
    /// <summary>
    /// The provider class does not load under Mono (its explicit IAddressSearchProvider.Icon names WPF's BitmapSource),
    /// so these tests drive the steps beneath its search: the WebApiClient made from the on-premises configuration
    /// with its (encrypted) network credentials, queried with the URIs GenerateSimpleFilter and GenerateFetchXmlQuery
    /// build, run as DoSearch runs it, and the result converted as ConvertToContactList does it.
    /// </summary>
    public class DynamicsCRMAddressProviderTests : IDisposable
    {
        private static readonly PinnedArray Key = new PinnedArray(Secure.GetStrongRandom(32));
        private readonly string prefix = $"http://127.0.0.1:{FreePort()}/Contoso/";
        private readonly CrmService service;

        static DynamicsCRMAddressProviderTests()
        {
            // The client's symmetric key, which decrypts the credentials of the configuration.
            KeyContainer.FromUnprotected("SymmetricEncryptionKey", (byte[])Key.Array.Clone());
        }

        public DynamicsCRMAddressProviderTests()
        {
            service = new CrmService(prefix);
        }

        public void Dispose() => service.Dispose();

        private static WebApiClient Client(string password) => new WebApiClient(XElement.Parse($@"
            <AddressProvider id=""121CE113-143E-4125-980A-20B6341F9FC9"">
              <OnPremisesConnectionSettings active=""true"">
                <UseDefaultCredentials>false</UseDefaultCredentials>
                <NetworkCredential>
                  <UserName>{Secure.EncryptSecretString(Key, CrmService.UserName).Value}</UserName>
                  <Password>{Secure.EncryptSecretString(Key, password).Value}</Password>
                  <Domain>{Secure.EncryptSecretString(Key, CrmService.Domain).Value}</Domain>
                </NetworkCredential>
              </OnPremisesConnectionSettings>
            </AddressProvider>"), 10000, (format, args) => { });

        private static readonly XElement Mapping = XElement.Parse(@"
            <ContactMapping>
              <ContactElement id=""ContactType"">""Person""</ContactElement>
              <ContactElement id=""ID"">contactid</ContactElement>
              <ContactElement id=""Person_FirstName"">firstname</ContactElement>
              <ContactElement id=""Person_LastName"">lastname</ContactElement>
              <ContactElement id=""Person_Position"">jobtitle</ContactElement>
              <ContactElement id=""Person_Street"">address1_line1</ContactElement>
              <ContactElement id=""Person_ZipCode"">address1_postalcode</ContactElement>
              <ContactElement id=""Person_City"">address1_city</ContactElement>
            </ContactMapping>");

        private static List<ContactItem> Search(WebApiClient client, string uri)
        {
            var result = AsyncHelpers.RunSyncWithMessageLoop(() => client.GetContactsAsync(uri));
            var doc = new XDocument(new XElement("Contacts", result.Children<JObject>().Select(c =>
                new XElement("Contact", c.Properties().Select(p => new XElement(XmlConvert.EncodeName(p.Name), new XCData(p.Value.ToString())))))));
            return ContactMappingConverter.Convert(doc, new XElement(Mapping),
                new Dictionary<string, object> { { "Provider_ID", "DYNAMICS_CRM" }, { "Provider_Name", "Dynamics CRM" } }).ContactItems;
        }

        private string SimpleFilterUri(string lastName, string city) =>
            $"{prefix}api/data/v8.2/contacts?$top=100&$filter=contains(lastname,'{HttpUtility.UrlEncode(lastName)}') and contains(address1_city,'{HttpUtility.UrlEncode(city)}')";

        private string FetchXmlUri(string lastName, string city) =>
            $"{prefix}api/data/v8.2/contacts?fetchXml=" + HttpUtility.UrlEncode(
                $@"<fetch mapping=""logical""><entity name=""contact""><attribute name=""firstname""/><attribute name=""lastname""/><attribute name=""jobtitle""/><attribute name=""address1_line1""/><attribute name=""address1_postalcode""/><attribute name=""address1_city""/><filter type=""and""><condition attribute=""lastname"" operator=""like"" value=""%{lastName}%""/><condition attribute=""address1_city"" operator=""like"" value=""%{city}%""/></filter></entity></fetch>");

        /// <summary>Both query forms of DoSearch: the $filter of the search parameters and a configured fetchXml.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SearchFindsTheMatchingContactsMappedToContactItems(bool fetchXml)
        {
            Func<string, string, string> uri = fetchXml ? (Func<string, string, string>)FetchXmlUri : SimpleFilterUri;
            var client = Client(CrmService.Password);

            Assert.True(AsyncHelpers.RunSync(() => client.IsConnectionPossibleAsync($"{prefix}api/data/v8.2/contacts")));
            var contacts = Search(client, uri("meier", "r"));

            Assert.Equal(new[] { "Anna", "Peter" }, contacts.Select(c => c.Person.FirstName));
            var anna = contacts[0];
            Assert.Equal(AddressTypEnum.PersonData, anna.AddressType);
            Assert.Equal(new[] { "Meier", "Leiterin Finanzen", "Bahnhofstrasse 5", "8001", "Zürich" },
                new[] { anna.Person.LastName, anna.Person.Position, anna.Person.Address.Street, anna.Person.Address.City.ZipCode, anna.Person.Address.City.Name });
            Assert.Equal(new[] { "8f3c1a52-6b1e-4c7a-9d21-0a1b2c3d4e01", "Dynamics CRM" }, new[] { anna.AddressProviderData.Single().Id, anna.AddressProviderData.Single().Name });

            Assert.Empty(Search(client, uri("Meier", "Luzern")));
        }

        /// <summary>
        /// The service refuses a wrong password (401, no JSON) and an unreachable service gives no response: DoSearch
        /// raises its error for any exception, and IsAvailable (?$top=1) reports false for a refusal or an exception.
        /// </summary>
        [Theory]
        [InlineData(false, "wrong password")]
        [InlineData(true, CrmService.Password)]
        public void ARefusedLoginOrAnUnreachableServiceFailsTheSearch(bool unreachable, string password)
        {
            var target = unreachable ? $"http://127.0.0.1:{FreePort()}/Contoso/" : prefix;
            var client = Client(password);

            Assert.ThrowsAny<Exception>(() => Search(client, $"{target}api/data/v8.2/contacts?$top=100&$filter=contains(lastname,'Meier')"));
            bool available;
            try { available = AsyncHelpers.RunSync(() => client.IsConnectionPossibleAsync($"{target}api/data/v8.2/contacts")); }
            catch (Exception) { available = false; }
            Assert.False(available);
        }
    }
}
