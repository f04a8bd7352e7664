// Stand-in replacement for the OData (v3) web service of Microsoft Dynamics NAV, the back end of
// AddressProvider.DynamicsNavisionAddressProvider: the page ContactsJalneTro as an Atom feed on an HttpListener,
// behind Basic authentication checked against its own account, answering from its own small list of contacts
// with those of the company the `company` query option names.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Stubs;

namespace NavisionService
{
    public sealed class NavisionService : IDisposable
    {
        public const string UserName = "nav";
        public const string Password = "Navision-2016";

        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        private static readonly string[] Fields = { "No", "Type", "Name", "Name_2", "Search_Name", "First_Name", "Middle_Name", "Surname", "Address", "Address_2", "Post_Code", "City", "Country_Region_Code", "Phone_No", "Mobile_Phone_No", "Fax_No", "E_Mail", "Home_Page" };

        /// <summary>The company each contact belongs to, then the values of <see cref="Fields"/>.</summary>
        private static readonly string[][] Contacts =
        {
            new[] { "CRONUS AG", "KT000010", "Company", "Muster Treuhand AG", "Abteilung Recht", "MUSTER TREUHAND AG", "", "", "", "Bahnhofstrasse 5", "Postfach", "8001", "Zürich", "CH", "044 111 11 11", "", "044 111 11 12", "info@muster-treuhand.ch", "www.muster-treuhand.ch" },
            new[] { "CRONUS AG", "KT000020", "Person", "Meier", "", "ANNA MEIER", "Anna", "Maria", "Meier", "Marktgasse 10", "", "3011", "Bern", "CH", "", "079 222 22 22", "", "anna.meier@example.ch", "" },
            new[] { "CRONUS GmbH", "KT000030", "Person", "Keller", "", "SABINE KELLER", "Sabine", "", "Keller", "Seeweg 3", "", "6003", "Luzern", "CH", "041 333 33 33", "", "", "", "" }
        };

        private readonly HttpServer server;

        /// <summary>Starts answering under the given prefix, e.g. http://127.0.0.1:7048/DynamicsNAV/OData/.</summary>
        public NavisionService(string prefix)
        {
            server = new HttpServer(prefix, Answer, AuthenticationSchemes.Basic);
        }

        public void Dispose() => server.Dispose();

        private static void Answer(HttpListenerContext context)
        {
            using (var response = context.Response)
            {
                var identity = (HttpListenerBasicIdentity)context.User.Identity;
                if (identity.Name != UserName || identity.Password != Password)
                {
                    response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    return;
                }

                var url = context.Request.Url;
                if (!url.AbsolutePath.EndsWith("/ContactsJalneTro", StringComparison.Ordinal))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                var set = url.GetLeftPart(UriPartial.Path);
                var company = context.Request.QueryString["company"];
                var feed = new XElement(Atom + "feed", new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M),
                    new XElement(Atom + "id", set),
                    new XElement(Atom + "title", "ContactsJalneTro"),
                    new XElement(Atom + "updated", DateTime.UtcNow.ToString("o")),
                    Contacts.Where(c => c[0] == company).Select(c => new XElement(Atom + "entry",
                        new XElement(Atom + "id", $"{set}('{c[1]}')"),
                        new XElement(Atom + "category", new XAttribute("term", "NAV.ContactsJalneTro"), new XAttribute("scheme", "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme")),
                        new XElement(Atom + "content", new XAttribute("type", "application/xml"),
                            new XElement(M + "properties", Fields.Select((f, i) => new XElement(D + f, c[i + 1])))))));

                response.ContentType = "application/atom+xml;type=feed;charset=utf-8";
                response.Headers["DataServiceVersion"] = "1.0;";
                var body = Encoding.UTF8.GetBytes(feed.ToString(SaveOptions.DisableFormatting));
                response.OutputStream.Write(body, 0, body.Length);
            }
        }
    }
}
