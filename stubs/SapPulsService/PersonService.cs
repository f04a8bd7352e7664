// Stand-in replacement for the SAP Puls HR service SI_JALNETRO_Request_OUT (reached through SAP PI), the back end of
// AddressProvider.SAPPulsAddressProvider: getToken and searchPerson over SOAP 1.1 with the client contract's action and
// RFC namespace, behind HTTP Basic authentication against its own account, answering searches from its own small
// personnel data and only for a token it issued.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Stubs;

namespace SapPulsService
{
    /// <summary>
    /// The SI_JALNETRO_Request_OUT endpoint on an <see cref="HttpListener"/>. SAP PI gives every operation the same
    /// SOAP action, so the body element picks the function module.
    /// </summary>
    public class PersonService : IDisposable
    {
        public const string UserName = "pi_jalnetro";
        public const string Password = "Puls-2019";

        private const string SoapAction = "http://sap.com/xi/WebService/soap1.1";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Rfc = "urn:sap-com:document:sap:rfc:functions";

        // PERNR, ANRED, ATEXT, TITEL, NACHN, VORNA, NAME2, STRAS, PSTLZ, ORT01, LAND1, LANDX, SPRSL, NAHVN
        private static readonly string[][] Persons =
        {
            new[] { "00010001", "1", "Herr", "Dr.", "Muster", "Hans", "", "Bahnhofstrasse 12", "8001", "Zürich", "CH", "Schweiz", "D", "756.1234.5678.97" },
            new[] { "00010002", "2", "Frau", "", "Muster", "Anna", "c/o Keller", "Marktgasse 5", "3011", "Bern", "CH", "Schweiz", "D", "756.2345.6789.01" },
            new[] { "00010003", "2", "Frau", "", "Bernasconi", "Lara", "", "Via Nassa 3", "6900", "Lugano", "CH", "Schweiz", "I", "756.3456.7890.12" },
            new[] { "00010004", "1", "Herr", "", "Keller", "Thomas", "", "Hauptgasse 7", "4500", "Solothurn", "CH", "Schweiz", "D", "756.4567.8901.23" },
            new[] { "00010005", "1", "Herr", "Prof.", "Müller", "Peter", "", "Kaiserstrasse 1", "79098", "Freiburg", "DE", "Deutschland", "D", "" }
        };

        private static readonly string[] Fields = { "PERNR", "ANRED", "ATEXT", "TITEL", "NACHN", "VORNA", "NAME2", "STRAS", "PSTLZ", "ORT01", "LAND1", "LANDX", "SPRSL" };

        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        private readonly HttpServer server;

        /// <summary>Starts answering at the given http prefix, e.g. http://127.0.0.1:8080/sappuls/.</summary>
        public PersonService(string prefix)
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
                response.AddHeader("WWW-Authenticate", "Basic realm=\"SAP PI\"");
                response.Close();
                return;
            }

            var body = XElement.Load(context.Request.InputStream).Element(Soap + "Body").Elements().First();
            XElement reply;
            if (context.Request.Headers["SOAPAction"]?.Trim('"') != SoapAction)
                reply = Fault("soap:Client", "Unknown SOAP action.", null);
            else if (body.Name == Rfc + "_-WELVANEX_-HEHR_IF_ONEOFFIX_GETTOKE")
                reply = GetToken((string)body.Element("IV_USERNAME"));
            else if (body.Name == Rfc + "_-WELVANEX_-HEHR_IF_ONEOFFIX_SEARCH")
                reply = Search(body);
            else
                reply = Fault("soap:Client", "Unknown function module " + body.Name.LocalName + ".", null);

            if (reply.Name == Soap + "Fault")
                response.StatusCode = 500;
            response.ContentType = "text/xml; charset=utf-8";
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply));
            response.Close(Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting)), false);
        }

        /// <summary>A new token for the named Windows user; an empty name is refused with NO_USER.</summary>
        private XElement GetToken(string user)
        {
            if (string.IsNullOrWhiteSpace(user))
                return Fault("soap:Server", "NO_USER", new XElement(Rfc + "_-WELVANEX_-HEHR_IF_ONEOFFIX_GETTOKE.Exception", new XElement("Name", "NO_USER")));
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return new XElement(Rfc + "_-WELVANEX_-HEHR_IF_ONEOFFIX_GETTOKEResponse", new XElement("EV_TOKEN", token));
        }

        /// <summary>
        /// The persons matching every criterion given: personnel number, country and AHV number exactly, the other fields
        /// from their start, ignoring case; a closing '*' is dropped. A token the service did not issue is refused
        /// with INVALID_TOKEN.
        /// </summary>
        private XElement Search(XElement request)
        {
            var token = (string)request.Element("IV_TOKEN");
            if (token == null || !tokens.ContainsKey(token))
                return Fault("soap:Server", "INVALID_TOKEN", new XElement(Rfc + "_-WELVANEX_-HEHR_IF_ONEOFFIX_SEARCH.Exception", new XElement("Name", "INVALID_TOKEN")));

            var hits = Persons.Where(p =>
                Matches(request, "IV_PERNR", p[0], true) && Matches(request, "IV_NACHN", p[4], false) && Matches(request, "IV_VORNA", p[5], false)
                && Matches(request, "IV_STRAS", p[7], false) && Matches(request, "IV_PSTLZ", p[8], false) && Matches(request, "IV_ORT01", p[9], false)
                && Matches(request, "IV_LAND1", p[10], true) && Matches(request, "IV_NAHVN", p[13], true));
            return new XElement(Rfc + "_-WELVANEX_-HEHR_IF_ONEOFFIX_SEARCHResponse",
                new XElement("ET_ADR", hits.Select(p => new XElement("item", Fields.Select((f, i) => new XElement(f, p[i]))))));
        }

        private static bool Matches(XElement request, string name, string value, bool exact)
        {
            var criterion = ((string)request.Element(name))?.Trim().TrimEnd('*');
            if (string.IsNullOrEmpty(criterion))
                return true;
            return exact
                ? string.Equals(value, criterion, StringComparison.OrdinalIgnoreCase)
                : value.StartsWith(criterion, StringComparison.OrdinalIgnoreCase);
        }

        private static XElement Fault(string code, string text, XElement detail) =>
            new XElement(Soap + "Fault", new XElement("faultcode", code), new XElement("faultstring", text),
                detail == null ? null : new XElement("detail", detail));
    }
}
