// Stand-in replacement for the tel.search.ch search API, the back end of AddressProvider.TelSearchCHAddressProvider:
// GET with was (name, firm or occupation), wo (place or postcode), privat, firma, maxnum and key, answered as the
// Atom feed with openSearch totals and tel: fields that the provider's stylesheet reads, from its own small directory.
// A key it did not issue gets 403.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Stubs;

namespace TelSearchService
{
    /// <summary>The search API on an <see cref="HttpListener"/>.</summary>
    public class SearchService : IDisposable
    {
        public const string ApiKey = "d41d8cd98f00b204e9800998ecf8427e";

        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace OpenSearch = "http://a9.com/-/spec/opensearchrss/1.0/";
        private static readonly XNamespace Tel = "http://tel.search.ch/api/spec/result/1.0/";

        private static readonly Listing[] Listings =
        {
            new Listing("a1f0c3", "Person", "Muster", "Hans", "Informatiker", "Bahnhofstrasse", "1", "8001", "Zürich", "ZH", "+41441111111", "hans.muster@example.ch", null, null),
            new Listing("b2e1d4", "Person", "Muster", "Anna", null, "Seeweg", "3", "3000", "Bern", "BE", "+41311111111", null, null, null),
            new Listing("c3d2e5", "Organisation", "Muster AG", null, "Treuhand", "Industriestrasse", "20", "8005", "Zürich", "ZH", "+41442222222", "info@muster-ag.example", "+41442222223", "https://muster-ag.example"),
            new Listing("d4c3f6", "Person", "Meier", "Peter", null, "Hauptgasse", "7", "8002", "Zürich", "ZH", "+41443333333", null, null, null),
            new Listing("e5b4a7", "Organisation", "Bäckerei Keller", null, "Bäckerei", "Marktgasse", "2", "3011", "Bern", "BE", "+41314444444", null, null, null)
        };

        private readonly HttpServer server;

        /// <summary>Starts answering at the given http prefix, e.g. http://127.0.0.1:8080/api/.</summary>
        public SearchService(string prefix)
        {
            server = new HttpServer(prefix, OnRequest);
        }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var response = context.Response;
            string body;
            if (query["key"] != ApiKey)
            {
                response.StatusCode = 403;
                response.ContentType = "text/plain;charset=utf-8";
                body = "Invalid API key";
            }
            else
            {
                var what = Words(query["was"]);
                var where = Words(query["wo"]);
                var found = Listings.Where(l => (l.Type == "Person" ? query["privat"] != "0" : query["firma"] != "0")
                                                && what.All(w => l.Matches(w, l.Name, l.FirstName, l.Occupation))
                                                && where.All(w => l.Matches(w, l.Zip, l.City))).ToList();
                var maxNum = int.TryParse(query["maxnum"], out var n) && n > 0 ? n : 10;
                response.ContentType = "application/atom+xml;charset=utf-8";
                body = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(Atom + "feed",
                    new XAttribute(XNamespace.Xmlns + "openSearch", OpenSearch), new XAttribute(XNamespace.Xmlns + "tel", Tel),
                    new XElement(Atom + "title", "tel.search.ch API Search Results"),
                    new XElement(OpenSearch + "totalResults", found.Count),
                    new XElement(OpenSearch + "startIndex", 1),
                    new XElement(OpenSearch + "itemsPerPage", maxNum),
                    found.Take(maxNum).Select(l => l.ToEntry()))).ToString();
            }
            response.Close(new UTF8Encoding(false).GetBytes(body), false);
        }

        private static string[] Words(string value) => (value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        private class Listing
        {
            public readonly string Id, Type, Name, FirstName, Occupation, Street, StreetNo, Zip, City, Canton, Phone, Email, Fax, Website;

            public Listing(string id, string type, string name, string firstName, string occupation, string street, string streetNo,
                string zip, string city, string canton, string phone, string email, string fax, string website)
            {
                Id = id; Type = type; Name = name; FirstName = firstName; Occupation = occupation; Street = street; StreetNo = streetNo;
                Zip = zip; City = city; Canton = canton; Phone = phone; Email = email; Fax = fax; Website = website;
            }

            /// <summary>A search word matches the start of a word of one of the fields, ignoring case.</summary>
            public bool Matches(string word, params string[] fields) =>
                fields.Where(f => f != null).SelectMany(Words).Any(f => f.StartsWith(word, StringComparison.CurrentCultureIgnoreCase));

            public XElement ToEntry() => new XElement(Atom + "entry",
                new XElement(Atom + "id", "urn:uuid:" + Id),
                new XElement(Atom + "title", FirstName == null ? Name : Name + ", " + FirstName),
                new XElement(Tel + "id", Id), new XElement(Tel + "type", Type), new XElement(Tel + "name", Name),
                FirstName == null ? null : new XElement(Tel + "firstname", FirstName),
                Occupation == null ? null : new XElement(Tel + "occupation", Occupation),
                new XElement(Tel + "street", Street), new XElement(Tel + "streetno", StreetNo), new XElement(Tel + "zip", Zip),
                new XElement(Tel + "city", City), new XElement(Tel + "canton", Canton), new XElement(Tel + "country", "ch"),
                new XElement(Tel + "phone", Phone),
                new[] { ("email", Email), ("fax", Fax), ("website", Website) }.Where(e => e.Item2 != null)
                    .Select(e => new XElement(Tel + "extra", new XAttribute("type", e.Item1), e.Item2)));
        }
    }
}
