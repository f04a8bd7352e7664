// Stand-in replacement for the Abacus AbaConnect address web service (AddressPort, ADRE 2014), the back end of
// AddressProvider.AbacusAddressProvider: the ping, login, logout and find operations over SOAP 1.1 in MTOM (as the
// client's BasicHttpBinding sends them) with the client contract's actions and namespaces, checking logins against its own
// account and answering finds from its own small address data along the requested index.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Stubs;

namespace AbacusService
{
    /// <summary>
    /// The AddressPort endpoint on an <see cref="HttpListener"/>: SOAP 1.1 in MTOM, as the client's binding sends it.
    /// </summary>
    public class AddressService : IDisposable
    {
        public const string UserName = "abacus";
        public const string Password = "Aba-2014";
        public const int Mandant = 7777;

        private const string Boundary = "uuid:abacus-address";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace C = "http://www.abacus.ch/abaconnect/2007.10/core/AbaConnectTypes";
        private static readonly XNamespace A = "http://www.abacus.ch/abaconnect/2014.00/adre/AddressTypes";

        /// <summary>The key fields of each index, in their order.</summary>
        private static readonly Dictionary<int, string[]> Indexes = new Dictionary<int, string[]>
        {
            { 1, new[] { "AddressNumber" } },
            { 2, new[] { "Name", "FirstName" } },
            { 3, new[] { "CodeName" } },
            { 4, new[] { "ZIP", "City" } },
            { 5, new[] { "ModificationDate" } }
        };

        private static readonly Address[] Addresses =
        {
            new Address(1001, 1, "Bernasconi", "Lara", "BERNASCONI", "8001", "Zürich", "Bahnhofstrasse 12", "Dr.", "lara.bernasconi@example.ch", "044 211 11 11", null, "079 111 11 11", "2014-03-02"),
            new Address(1002, 2, "Huber Treuhand AG", null, "HUBER", "6300", "Zug", "Seestrasse 4", null, "info@huber-treuhand.example", "041 722 22 22", "041 722 22 23", null, "2015-06-11"),
            new Address(1003, 1, "Keller", "Thomas", "KELLER", "4500", "Solothurn", "Hauptgasse 7", null, null, "032 633 33 33", null, null, "2013-11-20"),
            new Address(1004, 1, "Muster", "Hans", "MUSTER", "3000", "Bern", "Musterweg 1", null, "hans.muster@example.ch", "031 344 44 44", null, "078 444 44 44", "2016-01-15"),
            new Address(1005, 2, "Weber Bau AG", null, "WEBERBAU", "9000", "St. Gallen", "Industriestrasse 20", null, "info@weber-bau.example", "071 255 55 55", "071 255 55 56", "079 555 55 55", "2014-09-30")
        };

        private readonly ConcurrentDictionary<string, bool> sessions = new ConcurrentDictionary<string, bool>();
        private readonly HttpServer server;

        /// <summary>Starts answering at the given http prefix, e.g. http://127.0.0.1:8080/abacus/.</summary>
        public AddressService(string prefix)
        {
            server = new HttpServer(prefix, OnRequest);
        }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            // A content type without boundary (as Mono's WCF client sends it) leaves the MIME headers in the body.
            var contentType = context.Request.ContentType;
            XElement body;
            using (var reader = XmlDictionaryReader.CreateMtomReader(context.Request.InputStream, new[] { Encoding.UTF8 },
                       contentType.Contains("boundary") ? contentType : null, XmlDictionaryReaderQuotas.Max))
            {
                body = XElement.Load(reader).Element(Soap + "Body").Elements().First();
            }

            var action = context.Request.Headers["SOAPAction"]?.Trim('"');
            XElement reply;
            try
            {
                switch (action)
                {
                    case "ping":
                        reply = new XElement(C + "PingResponse", new XElement(C + "Echo", (string)body.Element(C + "Echo")));
                        break;
                    case "login":
                        reply = Login(body.Element(C + "UserLogin"));
                        break;
                    case "logout":
                        CheckSession(body);
                        sessions.TryRemove((string)body.Element(C + "LoginToken"), out _);
                        reply = new XElement(C + "LogoutResponse");
                        break;
                    case "find":
                        reply = Find(body);
                        break;
                    default:
                        throw new InvalidOperationException("Operation not supported: " + action);
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                reply = new XElement(Soap + "Fault",
                    new XElement("faultcode", "s:Server"),
                    new XElement("faultstring", e.Message),
                    new XElement("detail", new XElement(C + "AbaConnectFault", new XElement(C + "Message", e.Message))));
            }

            context.Response.ContentType =
                $"multipart/related; type=\"application/xop+xml\"; boundary=\"{Boundary}\"; start=\"<root>\"; start-info=\"text/xml\"";
            var stream = new MemoryStream();
            using (var writer = XmlDictionaryWriter.CreateMtomWriter(stream, Encoding.UTF8, int.MaxValue, "text/xml", Boundary, "root", false, false))
            {
                new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", reply)).WriteTo(writer);
            }
            context.Response.Close(stream.ToArray(), false);
        }

        private XElement Login(XElement userLogin)
        {
            if ((string)userLogin?.Element(C + "UserName") != UserName || (string)userLogin.Element(C + "Password") != Password
                || (int?)userLogin.Element(C + "Mandant") != Mandant)
            {
                throw new InvalidOperationException("Login refused: unknown user, wrong password or mandant.");
            }
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = true;
            return new XElement(C + "LoginResponse", new XElement(C + "LoginToken", token));
        }

        private void CheckSession(XElement login)
        {
            var token = (string)login?.Element(C + "LoginToken");
            if (token == null || !sessions.ContainsKey(token))
                throw new InvalidOperationException("No valid session: log in first.");
        }

        /// <summary>
        /// GREATER_EQUAL gives the first address of the index whose key is at or after the key fields (fields not given
        /// match any value); NEXT gives the address after the bookmarked one. One address per answer, bookmarked.
        /// </summary>
        private XElement Find(XElement request)
        {
            CheckSession(request.Element(A + "AbaConnectParam")?.Element(C + "Login"));
            var find = request.Element(A + "FindParam");
            var index = (int)find.Element(A + "Index");
            if (!Indexes.TryGetValue(index, out var fields))
                throw new InvalidOperationException($"Index {index} does not exist.");

            var ordered = Addresses.OrderBy(a => a, Comparer<Address>.Create((x, y) => Compare(fields.Append("AddressNumber"), x.Key, y.Key))).ToList();
            Address found;
            switch ((string)find.Element(A + "Operation"))
            {
                case "GREATER_EQUAL":
                    var keys = find.Element(A + "KeyFields")?.Elements() ?? Enumerable.Empty<XElement>();
                    var key = keys.ToDictionary(k => (string)k.Attribute("Name"), k => k.Value);
                    found = ordered.FirstOrDefault(a => Compare(fields.TakeWhile(key.ContainsKey), a.Key, f => a.Convert(f, key[f])) >= 0);
                    break;
                case "NEXT":
                    var position = ordered.FindIndex(a => a.AddressNumber.ToString() == (string)find.Element(A + "Bookmark"));
                    if (position < 0)
                        throw new InvalidOperationException("Unknown bookmark.");
                    found = ordered.ElementAtOrDefault(position + 1);
                    break;
                default:
                    throw new InvalidOperationException("Operation not supported: " + (string)find.Element(A + "Operation"));
            }

            return new XElement(A + "FindResponse",
                new XElement(A + "ResponseMessage",
                    new XElement(C + "RequestID", Guid.NewGuid().ToString("N")),
                    new XElement(C + "IsFinished", true),
                    new XElement(C + "Bookmark", found?.AddressNumber.ToString())),
                found == null ? null : new XElement(A + "DataContainer", found.ToXml()));
        }

        private static int Compare(IEnumerable<string> fields, Func<string, object> x, Func<string, object> y) =>
            fields.Select(f => StringComparer.OrdinalIgnoreCase.Compare(x(f), y(f))).FirstOrDefault(c => c != 0);

        private class Address
        {
            // In the order of the service's address schema.
            public long AddressNumber;
            public string LastName, FirstName, CodeName, Country = "CH", ZIP, City, Line1, Title, Email, Phone1, Phone2, Mobile;
            public DateTime ModificationDate;
            public int SubjectType;

            public Address(long number, int subjectType, string lastName, string firstName, string codeName, string zip, string city,
                string line1, string title, string email, string phone1, string phone2, string mobile, string modified)
            {
                AddressNumber = number; SubjectType = subjectType; LastName = lastName; FirstName = firstName; CodeName = codeName;
                ZIP = zip; City = city; Line1 = line1; Title = title; Email = email; Phone1 = phone1; Phone2 = phone2; Mobile = mobile;
                ModificationDate = DateTime.Parse(modified, CultureInfo.InvariantCulture);
            }

            public object Key(string field) => Field(field).GetValue(this);

            public object Convert(string field, string value) =>
                System.Convert.ChangeType(value, Field(field).FieldType, CultureInfo.InvariantCulture);

            /// <summary>The key field Name is the schema's LastName.</summary>
            private FieldInfo Field(string name) => GetType().GetField(name == "Name" ? nameof(LastName) : name);

            public XElement ToXml() => new XElement(A + "Address",
                GetType().GetFields().Where(f => f.GetValue(this) != null).Select(f => new XElement(A + f.Name, f.GetValue(this))));
        }
    }
}
