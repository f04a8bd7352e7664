using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using AddressProvider.EGDVAddressProvider.Client;
using AddressProvider.EGDVAddressProvider.ViewModels;
using ElvoVo;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using IfaceService = EgdvService.IfaceService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.EGDVAddressProvider.Tests
{
    /// <summary>
    /// The provider class and its search mask view model name WPF types, which Mono cannot load; these tests run the
    /// steps beneath them as the view model does: the fields from the service's interface definition
    /// (Initialize), their values into the shared query, the client's search and the result turned into contacts by
    /// the embedded stylesheet (ConvertToContactList).
    /// </summary>
    public class EGDVAddressProviderTests : IDisposable
    {
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/GeverService";
        private readonly IfaceService service;

        public EGDVAddressProviderTests()
        {
            service = new IfaceService(uri);
        }

        public void Dispose() => service.Dispose();

        private static EgdvSearchResult Search(string tenant, string uri, Dictionary<string, string> input, out List<PropertyViewModel> fields)
        {
            var query = new EgdvQuery();
            using (var client = new EgdvClient(tenant, uri))
            {
                fields = client.GetInterfaceDefinition().Definitions.OrderBy(x => x.Position)
                    .Where(x => x.AccessType == AccessType.ReadWrite)
                    .Select(x => new PropertyViewModel(x, query, key => { })).ToList();
                foreach (var entry in input)
                    fields.Single(f => f.Key == entry.Key).Value = entry.Value;
                return client.Search(query);
            }
        }

        private static List<ContactItem> ConvertToContactList(EgdvSearchResult searchResult)
        {
            var xsl = XDocument.Load(typeof(EgdvClient).Assembly.GetManifestResourceStream("AddressProvider.EGDVAddressProvider.ViewModels.OBRITRAProviderToContactList.xsl"));
            var transformer = new XslCompiledTransform();
            transformer.SafeLoadWithEmbeddedImportFiles(xsl.CreateReader());
            var memory = new MemoryStream();
            transformer.Transform(XDocument.Parse(XmlHelper.Serialize(searchResult)).CreateReader(), new XmlTextWriter(memory, new UTF8Encoding()));
            memory.Position = 0;
            return XmlHelper.DeserializeNotStrict<ContactList>(memory).ContactItems;
        }

        [Fact]
        public void SearchFindsThePersonsMatchingAllFieldsAsContacts()
        {
            var result = Search(IfaceService.Tenant, uri,
                new Dictionary<string, string> { { "AmtlicherName", "Meier" }, { "Geburtsdatum", ">01.01.1970" } }, out var fields);

            Assert.Equal(new[] { "Personennummer =", "Und Versichertennummer =", "Und Amtlicher Name =", "Und Rufname =", "Und Geburtsdatum =" },
                fields.Select(f => f.Label));
            Assert.Equal(StateType.Success, result.ResultState.State);
            var contacts = ConvertToContactList(result);
            Assert.Equal(new[] { "Anna", "Peter" }, contacts.Select(c => c.Person.FirstName));
            var anna = contacts[0];
            Assert.Equal(AddressTypEnum.PersonData, anna.AddressType);
            Assert.Equal(new[] { "1001", "Meier", "Dorfstrasse 5", "5430", "Wettingen", "1001" },
                new[] { anna.Id, anna.Person.LastName, anna.Person.Address.Street, anna.Person.Address.City.ZipCode, anna.Person.Address.City.Name, anna.AddressProviderData.Single().Id });
            Assert.Equal(new DateTime(1980, 4, 12), anna.Person.Birthday);
        }

        /// <summary>A field's markers choose the operator: none or * begins with, ? contains, &lt; and &gt; compare.</summary>
        [Theory]
        [InlineData("AmtlicherName", "Mei*", "Anna Peter Rolf Urs")]
        [InlineData("Rufname", "?et", "Peter")]
        [InlineData("Geburtsdatum", "<01.01.1950", "Rolf")]
        [InlineData("Personennummer", ">1004", "Heidi")]
        [InlineData("AmtlicherName", "Zora", "")]
        public void TheFieldsMarkersChooseHowTheServiceCompares(string key, string value, string firstNames)
        {
            var result = Search(IfaceService.Tenant, uri, new Dictionary<string, string> { { key, value } }, out _);

            Assert.Equal(StateType.Success, result.ResultState.State);
            Assert.Equal(firstNames, string.Join(" ", ConvertToContactList(result).Select(c => c.Person.FirstName)));
        }

        /// <summary>
        /// An unknown municipality gets no fields and the service's error state, which the view model raises as error; an
        /// unreachable service is not available and its calls throw a CommunicationException, which the view model aborts.
        /// </summary>
        [Fact]
        public void AnUnknownTenantIsRefusedAndAnUnreachableServiceFails()
        {
            var refused = Search("GEM00000", uri, new Dictionary<string, string>(), out var fields);
            Assert.Empty(fields);
            Assert.Equal(StateType.ConnectionFailed, refused.ResultState.State);
            Assert.Equal("Unbekannte Gemeinde 'GEM00000'.", refused.ResultState.ErrorDescription);
            Assert.Empty(refused);

            var unreachable = $"http://127.0.0.1:{FreePort()}/GeverService";
            using (var client = new EgdvClient(IfaceService.Tenant, unreachable))
                Assert.False(client.IsAlive());
            Assert.ThrowsAny<CommunicationException>(() => Search(IfaceService.Tenant, unreachable, new Dictionary<string, string>(), out _));
            using (var client = new EgdvClient(IfaceService.Tenant, uri))
                Assert.True(client.IsAlive());
        }
    }
}
