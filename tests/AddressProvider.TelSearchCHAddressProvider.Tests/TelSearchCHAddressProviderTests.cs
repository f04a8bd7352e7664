using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using JalneTro.Core.Network;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using TelSearchService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.TelSearchCHAddressProvider.Tests
{
    /// <summary>
    /// TelSearchCHAddressProvider implements IAddressSearchProvider with WPF types (Icon, SearchMask), which Mono cannot
    /// load, and its search mask's view model runs the search through it, so SearchMaskViewModel.SearchRequest runs here
    /// step by step: the query with WebDownload against the configured Uri (the replacement instead of the default
    /// tel.search.ch URL), the answer as XML, and its conversion by the embedded TelSearchToJalneTro.xsl into contacts.
    /// </summary>
    public class TelSearchCHAddressProviderTests : IDisposable
    {
        private readonly string uri = $"http://127.0.0.1:{FreePort()}/api/";
        private readonly SearchService service;

        public TelSearchCHAddressProviderTests()
        {
            service = new SearchService(uri);
        }

        public void Dispose() => service.Dispose();

        private static List<ContactItem> Search(string uri, string key, string what, string where)
        {
            var result = new XmlDocument();
            using (var downloadHelper = new WebDownload(10000))
            {
                downloadHelper.QueryString.Add("was", What(what));
                downloadHelper.QueryString.Add("wo", What(where));
                downloadHelper.QueryString.Add("privat", "1");
                downloadHelper.QueryString.Add("firma", "1");
                downloadHelper.QueryString.Add("maxnum", "20");
                downloadHelper.QueryString.Set("key", key);
                result.LoadXml(Encoding.UTF8.GetString(downloadHelper.DownloadData(uri)));
            }

            var stylesheet = XDocument.Load(typeof(Resource).Assembly.GetManifestResourceStream("AddressProvider.TelSearchCHAddressProvider.ViewModels.TelSearchToJalneTro.xsl"));
            var xslt = new XslCompiledTransform();
            xslt.SafeLoadWithEmbeddedImportFiles(stylesheet.CreateReader());
            var stream = new MemoryStream();
            xslt.Transform(result, new XmlTextWriter(stream, new UTF8Encoding()));
            stream.Position = 0;
            return XmlHelper.DeserializeNotStrict<ContactList>(stream).ContactItems;
        }

        /// <summary>The words of an input joined by "+".</summary>
        private static string What(string input) => input.Split(' ').Where(x => x.Length > 0).Aggregate((current, next) => current + "+" + next);

        [Fact]
        public void SearchFindsThePersonsAndFirmsMatchingWhatAndWhereMappedToContacts()
        {
            var contacts = Search(uri, SearchService.ApiKey, "muster", "Zürich");

            Assert.Equal(new[] { "PersonData", "CompanyData" }, contacts.Select(c => c.AddressType.ToString()));
            var hans = contacts[0];
            Assert.Equal(new[] { "a1f0c3", "Muster", "Hans", "Informatiker", "Bahnhofstrasse 1", "8001", "Zürich", "CH" },
                new[] { hans.Id, hans.Person.LastName, hans.Person.FirstName, hans.Person.Profession, hans.Person.Address.Street,
                    hans.Person.Address.City.ZipCode, hans.Person.Address.City.Name, hans.Person.Address.Country.ShortCode });
            Assert.Equal(new[] { "Phone_direct:+41441111111", "Email_direct:hans.muster@example.ch" }, hans.Person.Communication.Select(c => c.Type + ":" + c.Value));
            var firm = contacts[1].Company;
            Assert.Equal("Muster AG", firm.CompanyName.Lines.Single());
            Assert.Equal(new[] { "+41442222222", "info@muster-ag.example", "+41442222223", "https://muster-ag.example" },
                new[] { CompanyCommunicationTypeEnum.Phone_central, CompanyCommunicationTypeEnum.Email_central, CompanyCommunicationTypeEnum.Fax_central, CompanyCommunicationTypeEnum.Homepage }
                    .Select(t => firm.Communication.Single(c => c.Type == t).Value));
            Assert.Equal("a1f0c3", hans.AddressProviderData.Single().Id);

            Assert.Empty(Search(uri, SearchService.ApiKey, "Hans Muster", "Lugano"));
        }

        /// <summary>
        /// A refused key answers 403, after which SearchRequest tries the next key and, without one, raises
        /// SearchErrorNoWorkingKey; any other failure raises SearchErrorNotKnown.
        /// </summary>
        [Theory]
        [InlineData(false, "wrong key")]
        [InlineData(true, SearchService.ApiKey)]
        public void AWrongKeyOrAnUnreachableServiceFailsTheSearch(bool unreachable, string key)
        {
            var target = unreachable ? $"http://127.0.0.1:{FreePort()}/api/" : uri;

            var error = Assert.Throws<WebException>(() => Search(target, key, "Muster", "Zürich"));

            Assert.Equal(!unreachable, (error.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Forbidden);
        }
    }
}
