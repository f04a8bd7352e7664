// Stand-in replacement for the Vertec XML interface, the back end of AddressProvider.VertecAddressProvider: /auth/xml
// issues a token for its own account, /xml answers a Query envelope (Selection ocl and sqlwhere, Resultdef members)
// from its own small address data, for the account's name and password or a token it issued.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Stubs;

namespace VertecService
{
    /// <summary>
    /// The Vertec server on an <see cref="HttpListener"/>. Faults come back as Body/Fault with status 200, as Vertec
    /// sends them.
    /// </summary>
    public class VertecServer : IDisposable
    {
        public const string UserName = "hmuster";
        public const string Password = "Vertec-2020";

        // objid, name, vorname, firma, strasse, plz, ort
        private static readonly string[] Members = { "objid", "name", "vorname", "firma", "strasse", "plz", "ort" };
        private static readonly string[][] Contacts =
        {
            new[] { "1001", "Muster", "Hans", "Muster AG", "Bahnhofstrasse 1", "8001", "Zürich" },
            new[] { "1002", "Muster", "Anna", "", "Seeweg 5", "6003", "Luzern" },
            new[] { "1003", "Beispiel", "Peter", "Beispiel GmbH", "Hauptgasse 3", "3011", "Bern" }
        };

        private static readonly Regex Condition = new Regex(@"^\s*(\w+)\s+like\s+'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);

        private readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
        private readonly HttpServer server;

        /// <summary>Starts answering below the given http prefix, e.g. http://127.0.0.1:8090/.</summary>
        public VertecServer(string prefix)
        {
            server = new HttpServer(prefix, OnRequest);
        }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var response = context.Response;
            if (context.Request.Url.AbsolutePath.EndsWith("/auth/xml"))
            {
                // The form fields vertec_username and password.
                var fields = body.Split('&').Select(f => f.Split(new[] { '=' }, 2)).Where(f => f.Length == 2)
                    .ToDictionary(f => WebUtility.UrlDecode(f[0]), f => WebUtility.UrlDecode(f[1]));
                if (!IsAccount(fields.ContainsKey("vertec_username") ? fields["vertec_username"] : null, fields.ContainsKey("password") ? fields["password"] : null))
                {
                    response.StatusCode = 401;
                    response.Close();
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = true;
                response.ContentType = "text/plain; charset=utf-8";
                response.Close(Encoding.UTF8.GetBytes(token), false);
                return;
            }

            XElement reply;
            try
            {
                reply = Answer(XElement.Parse(body));
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is ArgumentException)
            {
                reply = Fault("Error(s) in XML input: " + ex.Message);
            }
            response.ContentType = "text/xml; charset=utf-8";
            response.Close(Encoding.UTF8.GetBytes(new XElement("Envelope", new XElement("Body", reply)).ToString(SaveOptions.DisableFormatting)), false);
        }

        private static bool IsAccount(string user, string password) => user == UserName && password == Password;

        /// <summary>
        /// The header's credentials (a token it issued, else name and password), then the query: the objects of the
        /// ocl class that meet every "member like 'pattern'" of the sqlwhere (joined by "and"; % and _ as in SQL, case
        /// ignored), with the Resultdef members.
        /// </summary>
        private XElement Answer(XElement envelope)
        {
            var auth = envelope.Element("Header")?.Elements().FirstOrDefault();
            var token = (string)auth?.Element("Token");
            if (!(string.IsNullOrEmpty(token) ? IsAccount((string)auth?.Element("Name"), (string)auth?.Element("Password")) : tokens.ContainsKey(token)))
                return Fault("Authentication failure");

            var query = envelope.Element("Body")?.Element("Query");
            var selection = query?.Element("Selection");
            if (selection == null || (string)selection.Element("ocl") != "Kontakt")
                return Fault("Error(s) in XML input: unknown selection");

            var hits = Contacts.AsEnumerable();
            var where = ((string)selection.Element("sqlwhere"))?.Trim();
            if (!string.IsNullOrEmpty(where))
            {
                foreach (var part in Regex.Split(where, @"\s+and\s+", RegexOptions.IgnoreCase))
                {
                    var condition = Condition.Match(part);
                    var index = Array.IndexOf(Members, condition.Groups[1].Value.ToLowerInvariant());
                    if (!condition.Success || index < 0)
                        return Fault("Error(s) in XML input: sqlwhere " + part);
                    var pattern = new Regex("^" + Regex.Escape(condition.Groups[2].Value.Replace("''", "'")).Replace("%", ".*").Replace("_", ".") + "$",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    hits = hits.Where(c => pattern.IsMatch(c[index])).ToList();
                }
            }

            var members = query.Element("Resultdef")?.Elements("member").Select(m => Array.IndexOf(Members, m.Value.Trim())).Where(i => i > 0).ToList();
            return new XElement("QueryResponse", hits.Select(c => new XElement("Kontakt",
                new XElement("objid", c[0]), members?.Select(i => new XElement(Members[i], c[i])))));
        }

        private static XElement Fault(string text) =>
            new XElement("Fault", new XElement("faultcode", "Client"), new XElement("faultstring", text));
    }
}
