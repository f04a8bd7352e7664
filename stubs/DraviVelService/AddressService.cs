// Stand-in replacement for the JalneTro address service (addressservice/api/v1/Address), the back end of DraviVel: the
// ping that lists the installed address providers, the discovery of a provider's search configuration and the search,
// as JSON over HTTP. It decrypts the configurations with the installation's key and answers searches from its own small
// address data by the query's values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using Newtonsoft.Json;
using Stubs;

namespace DraviVelService
{
    /// <summary>
    /// The service at a base URL such as http://127.0.0.1:8080/app/addressservice/api/v1/Address: GET {base} lists the
    /// providers, POST {base}/Configuration/{dataSourceId} discovers a configuration, POST {base}/{dataSourceId} searches.
    /// </summary>
    public class AddressService : IDisposable
    {
        public static readonly AddressProviderInfo Provider = new AddressProviderInfo(new Guid("5B0C6C64-2A57-4E0B-9F3B-3D1C2E7A9A10"), "Address directory");

        /// <summary>The address data: a company has no first name.</summary>
        private static readonly Dictionary<string, string>[] Addresses =
        {
            Entry("Muster", "Hans", "Musterweg 1", "3000", "Bern", "hans.muster@example.ch"),
            Entry("Mumenthaler AG", null, "Bahnhofstrasse 12", "8001", "Zürich", "info@mumenthaler.example"),
            Entry("Keller", "Thomas", "Hauptgasse 7", "4500", "Solothurn", null),
            Entry("Weber Bau AG", null, "Industriestrasse 20", "9000", "St. Gallen", "info@weber-bau.example")
        };

        private readonly HttpServer server;
        private readonly PinnedArray key;
        private readonly string basePath;

        public AddressService(string baseUrl, PinnedArray key)
        {
            this.key = key;
            basePath = new Uri(baseUrl).AbsolutePath.TrimEnd('/');
            server = new HttpServer(baseUrl.TrimEnd('/') + "/", OnRequest);
        }

        public void Dispose() => server.Dispose();

        private static Dictionary<string, string> Entry(string name, string firstName, string street, string zipCode, string city, string email) =>
            new Dictionary<string, string> { { "Name", name }, { "FirstName", firstName }, { "Street", street }, { "ZipCode", zipCode }, { "City", city }, { "Email", email } };

        private void OnRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var route = request.Url.AbsolutePath.TrimEnd('/').Substring(basePath.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            object reply = null;
            if (request.HttpMethod == "GET" && route.Length == 0)
            {
                reply = new[] { Provider };
            }
            else if (request.HttpMethod == "POST" && route.Length == 2 && route[0] == "Configuration" && Guid.TryParse(route[1], out _))
            {
                reply = Discover(JsonConvert.DeserializeObject<AddressSearchConfigurationQuery>(body));
            }
            else if (request.HttpMethod == "POST" && route.Length == 1 && Guid.TryParse(route[0], out _))
            {
                reply = Search(JsonConvert.DeserializeObject<AddressSearchQuery>(body));
            }

            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            context.Response.Close(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)), false);
        }

        /// <summary>The provider's title and the search parameters of its configuration; null for another provider.</summary>
        private AddressSearchConfiguration Discover(AddressSearchConfigurationQuery query)
        {
            var configuration = XElement.Parse(Secure.DecryptSecretString(key, query.Config));
            if (!Provider.Id.ToString().Equals((string)configuration.Attribute("id"), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return new AddressSearchConfiguration
            {
                Id = Provider.Id.ToString(),
                Config = query.Config,
                Title = Provider.Name,
                SearchParameters = configuration.GetSearchParameter()
            };
        }

        /// <summary>The addresses whose fields start with every value given, as contacts.</summary>
        private AddressSearchResult Search(AddressSearchQuery query)
        {
            if (!Provider.Id.ToString().Equals(query.Id, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            query.ConfigAsXml(key);
            var terms = query.QueryValues.Where(v => !string.IsNullOrEmpty(v.Value)).ToList();
            return AddressSearchResult.OnSuccess(Addresses
                .Where(a => terms.All(t => a.TryGetValue(t.Key, out var value) && value != null && value.StartsWith(t.Value, StringComparison.OrdinalIgnoreCase)))
                .Select(ToContact)
                .ToList());
        }

        private static ContactItem ToContact(Dictionary<string, string> entry)
        {
            var contact = new ContactItem();
            Address address;
            if (entry["FirstName"] == null)
            {
                contact.AddressType = AddressTypEnum.CompanyData;
                contact.Company.CompanyName.Lines.Add(entry["Name"]);
                address = contact.Company.Address;
                if (entry["Email"] != null)
                {
                    contact.Company.Communication.Add(new CompanyCommunication { Type = CompanyCommunicationTypeEnum.Email_central, Value = entry["Email"] });
                }
            }
            else
            {
                contact.AddressType = AddressTypEnum.PersonData;
                contact.Person.LastName = entry["Name"];
                contact.Person.FirstName = entry["FirstName"];
                address = contact.Person.Address;
                if (entry["Email"] != null)
                {
                    contact.Person.Communication.Add(new PersonCommunication { Type = PersonCommunicationTypeEnum.Email_direct, Value = entry["Email"] });
                }
            }

            address.Street = entry["Street"];
            address.City.ZipCode = entry["ZipCode"];
            address.City.Name = entry["City"];
            return contact;
        }
    }
}
