using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using JalneTro.Core.Network;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using SharePointService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.SharepointAddressProvider.Tests
{
    /// <summary>
    /// SharepointAddressProvider implements IAddressSearchProvider with WPF types (Icon, SearchMask), which Mono cannot
    /// load, so its DoSearch runs here step by step as it takes them: the configuration's Uri, ListTitle and
    /// ContactMapping, the $filter from the search parameters, the download with WebDownload from the replacement, and
    /// the Atom result converted by ContactMappingConverter with that mapping.
    /// </summary>
    public class SharepointAddressProviderTests : IDisposable
    {
        private readonly string site = $"http://127.0.0.1:{FreePort()}/";
        private readonly ListService service;

        public SharepointAddressProviderTests()
        {
            service = new ListService(site);
        }

        public void Dispose() => service.Dispose();

        private static XElement Configuration(string uri, string listTitle) => XElement.Parse($@"
            <AddressProvider id=""96078EBE-4A8F-4D53-883E-9E9D0F07BC2A"" active=""true"">
              <Uri>{uri}_api/web/lists</Uri>
              <ListTitle>{listTitle}</ListTitle>
              <ContactMapping>
                <ContactItemXPath>entry</ContactItemXPath>
                <ContactElement id=""ContactType"">""Person""</ContactElement>
                <ContactElement id=""ID"">content/m:properties/d:Id</ContactElement>
                <ContactElement id=""Person_LastName"">content/m:properties/d:Title</ContactElement>
                <ContactElement id=""Person_FirstName"">content/m:properties/d:FirstName</ContactElement>
                <ContactElement id=""Person_Street"">content/m:properties/d:WorkAddress</ContactElement>
                <ContactElement id=""Person_ZipCode"">content/m:properties/d:WorkZip</ContactElement>
                <ContactElement id=""Person_City"">content/m:properties/d:WorkCity</ContactElement>
                <ContactElement id=""Person_Email"">content/m:properties/d:Email</ContactElement>
              </ContactMapping>
            </AddressProvider>");

        /// <summary>DoSearch: every parameter's startswith on its field, joined by and.</summary>
        private static List<ContactItem> Search(XElement configuration, params (string Field, string Value)[] parameters)
        {
            var odataQuery = string.Join("%20and%20", parameters.Select(p => $"((startswith({p.Field},'{p.Value.Replace("'", "''")}')))"));
            var listSearchUri = (string)configuration.Element("Uri") + "/getbytitle('" + (string)configuration.Element("ListTitle") + "')/items";
            using (var client = new WebDownload(10000))
            {
                client.UseDefaultCredentials = true;
                client.Encoding = Encoding.UTF8;
                return ContactMappingConverter.Convert(XDocument.Parse(client.DownloadString(new Uri(listSearchUri + $"?$filter=({odataQuery}) "))),
                    configuration.XPathSelectElement("ContactMapping")).ContactItems;
            }
        }

        [Fact]
        public void SearchFindsTheListItemsStartingWithAllValuesMappedToContacts()
        {
            var contacts = Search(Configuration(site, ListService.ListTitle), ("Title", "muster"), ("WorkCity", "Zürich"));

            Assert.Equal(new[] { "Muster", "Mustermann" }, contacts.Select(c => c.Person.LastName));
            var hans = contacts[0];
            Assert.Equal(AddressTypEnum.PersonData, hans.AddressType);
            Assert.Equal(new[] { "1", "Hans", "Bahnhofstrasse 1", "8001", "Zürich", "hans.muster@example.ch" },
                new[] { hans.Id, hans.Person.FirstName, hans.Person.Address.Street, hans.Person.Address.City.ZipCode, hans.Person.Address.City.Name,
                    hans.Person.Communication.Single(c => c.Type == PersonCommunicationTypeEnum.Email_direct).Value });
            Assert.Equal("Zürich-Winterthur", contacts[1].Person.Address.City.Name);

            Assert.Empty(Search(Configuration(site, ListService.ListTitle), ("Title", "Muster"), ("WorkCity", "Lugano")));
        }

        /// <summary>DoSearch turns any exception into the provider's error event.</summary>
        [Theory]
        [InlineData(false, "Adressen")]
        [InlineData(true, ListService.ListTitle)]
        public void AnUnknownListOrAnUnreachableSiteFailsTheSearch(bool unreachable, string listTitle)
        {
            var configuration = Configuration(unreachable ? $"http://127.0.0.1:{FreePort()}/" : site, listTitle);

            Assert.ThrowsAny<Exception>(() => Search(configuration, ("Title", "Muster")));
        }
    }
}
