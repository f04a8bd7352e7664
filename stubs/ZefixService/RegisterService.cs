// Stand-in replacement for the Zefix web service (ZefixService 2014-12-19) of the Swiss commercial register, the back end
// of AddressProvider.ZefixAddressProvider: SearchByName and GetByCHidFull over SOAP 1.1 with the client contract's actions
// and namespaces, behind HTTP Basic authentication against its own account, answering from its own small company data.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Stubs;

namespace ZefixService
{
    /// <summary>
    /// The ZefixService endpoint on an <see cref="HttpListener"/>. A GET (the provider's availability check) answers a
    /// short page; every request needs the service account.
    /// </summary>
    public class RegisterService : IDisposable
    {
        public const string UserName = "zefix";
        public const string Password = "Zefix-2014";

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Z = "http://www.e-service.admin.ch/zefix/2014-12-19";
        private static readonly XNamespace E = "http://www.ech.ch/xmlns/eCH-0010/4";

        private static readonly Company[] Companies =
        {
            new Company("CH-020.3.912.345-6", "Muster Bau AG", "Muster Construction SA", "Bahnhofstrasse", "12", 8001, "Zürich", true, "2009-04-20", "2016-03-01"),
            new Company("CH-035.4.123.456-7", "Muster Treuhand GmbH", null, "Marktgasse", "5", 3011, "Bern", true, "2012-09-03", "2015-11-17"),
            new Company("CH-170.3.000.111-2", "Muster Handel AG", null, "Baarerstrasse", "40", 6300, "Zug", false, "2001-02-14", "2014-06-30"),
            new Company("CH-100.3.765.432-1", "Keller Informatik AG", null, "Seestrasse", "20", 6300, "Zug", true, "2005-07-01", "2016-01-12"),
            new Company("CH-626.3.234.567-8", "Alpenblick Hotel AG", "Hôtel Alpenblick SA", "Dorfstrasse", "1", 3920, "Zermatt", true, "1998-05-05", "2013-08-22")
        };

        private readonly HttpServer server;

        /// <summary>Starts answering at the given http prefix, e.g. http://127.0.0.1:8080/zefix/.</summary>
        public RegisterService(string prefix)
        {
            server = new HttpServer(prefix, OnRequest);
        }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            var response = context.Response;
            var credentials = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password));
            if (context.Request.Headers["Authorization"] != credentials)
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"Zefix\"");
                response.Close();
                return;
            }

            if (context.Request.HttpMethod == "GET")
            {
                response.ContentType = "text/plain";
                response.Close(Encoding.UTF8.GetBytes("ZefixService"), false);
                return;
            }

            var body = XElement.Load(context.Request.InputStream).Element(Soap + "Body").Elements().First();
            XElement reply;
            switch (context.Request.Headers["SOAPAction"]?.Trim('"'))
            {
                case "http://soap.zefix.admin.ch/SearchByName":
                    reply = SearchByName((string)body.Element(Z + "name") ?? "", (bool?)body.Element(Z + "active") ?? false);
                    break;
                case "http://soap.zefix.admin.ch/GetByCHidFull":
                    reply = GetByCHidFull((string)body.Element(Z + "chid"));
                    break;
                default:
                    response.StatusCode = 500;
                    reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Operation not supported."));
                    break;
            }

            // The answer's root in the request root's namespace: Mono's WCF client leaves the message parts' namespace out.
            if (reply.Name.Namespace == Z)
                reply.Name = body.Name.Namespace + reply.Name.LocalName;
            response.ContentType = "text/xml; charset=utf-8";
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply));
            response.Close(Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting)), false);
        }

        /// <summary>
        /// The companies whose name contains the term, only those still registered when active is asked for. A term
        /// under three characters is refused with error 106.
        /// </summary>
        private static XElement SearchByName(string name, bool active)
        {
            if (name.Trim().Length < 3)
                return new XElement(Z + "shortResponse", Errors("106"));
            var hits = Companies.Where(c => c.Name.IndexOf(name.Trim(), StringComparison.OrdinalIgnoreCase) >= 0 && (c.Active || !active));
            return new XElement(Z + "shortResponse", new XElement(Z + "result",
                hits.Select(c => new XElement(Z + "companyInfo", new XElement(Z + "name", c.Name), new XElement(Z + "chid", c.Chid)))));
        }

        /// <summary>The full entry of the company with the CH-ID; error 104 for an unknown one.</summary>
        private static XElement GetByCHidFull(string chid)
        {
            var c = Companies.FirstOrDefault(x => x.Chid == chid);
            if (c == null)
                return new XElement(Z + "GetByCHidFullResponse", Errors("104"));
            return new XElement(Z + "GetByCHidFullResponse", new XElement(Z + "result", new XElement(Z + "companyInfo",
                new XElement(Z + "name", c.Name),
                c.Translation == null ? null : new XElement(Z + "translation", c.Translation),
                new XElement(Z + "chid", c.Chid),
                new XElement(Z + "legalSeat", c.Town),
                new XElement(Z + "address", new XElement(Z + "addressInformation",
                    new XElement(E + "street", c.Street),
                    new XElement(E + "houseNumber", c.HouseNumber),
                    new XElement(E + "town", c.Town),
                    new XElement(E + "swissZipCode", c.ZipCode),
                    new XElement(E + "country", "CH"))),
                new XElement(Z + "radDate", c.RegisteredOn),
                new XElement(Z + "shabPub", new XElement(Z + "shabDate", c.LastPublishedOn)),
                new XElement(Z + "webLink", "https://zefix.example.ch/firm/" + c.Chid))));
        }

        private static XElement Errors(string code) => new XElement(Z + "errors", new XElement(Z + "error", new XElement(Z + "code", code)));

        private class Company
        {
            public Company(string chid, string name, string translation, string street, string houseNumber, int zipCode, string town, bool active,
                string registeredOn, string lastPublishedOn)
            {
                Chid = chid; Name = name; Translation = translation; Street = street; HouseNumber = houseNumber; ZipCode = zipCode;
                Town = town; Active = active; RegisteredOn = registeredOn; LastPublishedOn = lastPublishedOn;
            }

            public string Chid, Name, Translation, Street, HouseNumber, Town, RegisteredOn, LastPublishedOn;
            public int ZipCode;
            public bool Active;
        }
    }
}
