using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using JalneTro.Core.Network;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using VertecService;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.VertecAddressProvider.Tests
{
    /// <summary>
    /// The provider class does not load under Mono (IAddressSearchProvider names WPF's BitmapSource and Control), and
    /// its search mask's view model needs it; so these tests run the steps of SearchMaskViewModel.SearchRequest against
    /// the replacement server, with the provider's configuration: the stored login written into the envelope, the
    /// token from /auth/xml, the envelope posted through WebDownload, the fault check and the mapping to contacts.
    /// </summary>
    public class VertecAddressProviderTests : IDisposable
    {
        private readonly string prefix = $"http://127.0.0.1:{FreePort()}/";
        private readonly VertecServer server;

        public VertecAddressProviderTests()
        {
            server = new VertecServer(prefix);
        }

        public void Dispose() => server.Dispose();

        private static XElement Configuration(string uri, bool token) => XElement.Parse($@"
<AddressProvider id='0861976E-318F-41A1-AE45-6D894A7E7292' active='true'>
  <Uri>{uri}</Uri>
  <RequestConfiguration>
    <Envelope>
      <Header><BasicAuth><Name>user</Name><Password />{(token ? "<Token />" : "")}</BasicAuth></Header>
      <Body><Query>
        <Selection><ocl>Kontakt</ocl><sqlwhere>name like '%{{0}}%'</sqlwhere></Selection>
        <Resultdef><member>name</member><member>vorname</member><member>strasse</member><member>plz</member><member>ort</member></Resultdef>
      </Query></Body>
    </Envelope>
  </RequestConfiguration>
  <ContactMapping>
    <ContactItemXPath>Kontakt</ContactItemXPath>
    <ContactElement id='ContactType'>""Person""</ContactElement>
    <ContactElement id='ID'>objid</ContactElement>
    <ContactElement id='Person_LastName'>name</ContactElement>
    <ContactElement id='Person_FirstName'>vorname</ContactElement>
    <ContactElement id='Person_Street'>strasse</ContactElement>
    <ContactElement id='Person_ZipCode'>plz</ContactElement>
    <ContactElement id='Person_City'>ort</ContactElement>
  </ContactMapping>
</AddressProvider>");

        /// <summary>
        /// SearchRequest's steps for the stored user and password; the contacts it raises, or the error text.
        /// </summary>
        private static (List<ContactItem> Contacts, string Error) Search(XElement configuration, string name, string user, string password)
        {
            var uri = (string)configuration.Element("Uri");
            var requestConfiguration = configuration.XPathSelectElement("//RequestConfiguration/Envelope");
            try
            {
                XDocument xDoc;
                using (var downloader = new WebDownload(10000))
                using (var httpClient = new HttpClient())
                {
                    requestConfiguration.XPathSelectElement("//Header/*/Name").Value = user;
                    requestConfiguration.XPathSelectElement("//Header/*/Password").Value = password;
                    var tokenEl = requestConfiguration.XPathSelectElement("//Header/*/Token");
                    if (tokenEl != null)
                    {
                        var result = httpClient.PostAsync(uri.Replace("/xml", "/auth/xml"), new StringContent("&vertec_username=" + Uri.EscapeDataString(user) + "&password=" + Uri.EscapeDataString(password))).Result;
                        if (!result.IsSuccessStatusCode)
                            return (null, Resource.ErrorInvalidLogin);
                        tokenEl.Value = result.Content.ReadAsStringAsync().Result.Replace("{", "{{").Replace("}", "}}");
                    }
                    var data = string.Format(requestConfiguration.ToString(), SecurityElement.Escape(name));
                    xDoc = XDocument.Parse(Encoding.UTF8.GetString(downloader.UploadData(uri, "POST", Encoding.UTF8.GetBytes(data))));
                }

                var sendError = xDoc.XPathSelectElement("//Body/Fault");
                if (sendError != null)
                    return (null, sendError.ToString().Contains("Authentication failure") ? Resource.ErrorInvalidLogin
                        : sendError.ToString().Contains("Error(s) in XML input") ? Resource.ErrorInvalidRequest : Resource.SearchErrorNotKnown);

                var dict = new Dictionary<string, object> { { "Provider_ID", "Vertec" }, { "Provider_Name", nameof(VertecAddressProvider) } };
                return (ContactMappingConverter.Convert(xDoc, configuration.XPathSelectElement("ContactMapping"), dict).ContactItems, null);
            }
            catch (Exception)
            {
                return (null, Resource.SearchErrorNotKnown);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SearchFindsTheContactsByNameMappedToContacts(bool token)
        {
            var configuration = Configuration(prefix + "xml", token);

            var (contacts, error) = Search(configuration, "muster", VertecServer.UserName, VertecServer.Password);

            Assert.Null(error);
            Assert.Equal(new[] { "Hans", "Anna" }, contacts.Select(c => c.Person.FirstName));
            var hans = contacts[0];
            Assert.Equal(new[] { "1001", "Muster", "Bahnhofstrasse 1", "8001", "Zürich" },
                new[] { hans.Id, hans.Person.LastName, hans.Person.Address.Street, hans.Person.Address.City.ZipCode, hans.Person.Address.City.Name });
            Assert.Equal("VertecAddressProvider", hans.AddressProviderData.Single().Name);

            Assert.Empty(Search(configuration, "Keller", VertecServer.UserName, VertecServer.Password).Contacts);
        }

        /// <summary>
        /// A wrong password is refused by /auth/xml where the envelope takes a token, and by the query itself where it
        /// does not; an unreachable server fails the request.
        /// </summary>
        [Theory]
        [InlineData("token")]
        [InlineData("password")]
        [InlineData("unreachable")]
        public void RefusedOrFailedSearchesRaiseTheirError(string refused)
        {
            var uri = (refused == "unreachable" ? $"http://127.0.0.1:{FreePort()}/" : prefix) + "xml";

            var (contacts, error) = Search(Configuration(uri, refused == "token"), "Muster", VertecServer.UserName, refused == "unreachable" ? VertecServer.Password : "wrong");

            Assert.Null(contacts);
            Assert.Equal(refused == "unreachable" ? Resource.SearchErrorNotKnown : Resource.ErrorInvalidLogin, error);
        }
    }
}
