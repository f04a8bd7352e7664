// Stand-in replacement for the SharePoint REST service (_api/web/lists), the back end of
// AddressProvider.SharepointAddressProvider: the lists of the site and the items of a list by title
// (getbytitle('<ListTitle>')/items), filtered by the $filter the provider writes (startswith(Field,'value') joined by
// and / or, in parentheses), answered as Atom XML from its own small contacts list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Stubs;

namespace SharePointService
{
    /// <summary>The lists of one site on an <see cref="HttpListener"/>, anonymous access.</summary>
    public class ListService : IDisposable
    {
        public const string ListTitle = "Kontakte";

        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static readonly XNamespace M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private static readonly Regex Path = new Regex(@"/_api/web/lists(?:/getbytitle\('(?<title>[^']*)'\)/items)?/?$", RegexOptions.IgnoreCase);
        private static readonly Regex Token = new Regex(@"\G\s*(?:startswith\((?<field>\w+),'(?<value>(?:[^']|'')*)'\)|(?<op>and|or)\b|(?<p>[()]))", RegexOptions.IgnoreCase);

        /// <summary>The columns of the contacts list (internal names of SharePoint's contacts template).</summary>
        private static readonly string[] Columns = { "Title", "FirstName", "Company", "WorkAddress", "WorkZip", "WorkCity", "Email", "WorkPhone" };

        private static readonly string[][] Items =
        {
            new[] { "Muster", "Hans", "Muster AG", "Bahnhofstrasse 1", "8001", "Zürich", "hans.muster@example.ch", "044 111 11 11" },
            new[] { "Muster", "Anna", null, "Seeweg 3", "3000", "Bern", "anna.muster@example.ch", null },
            new[] { "Mustermann", "Erika", "Weber Bau AG", "Industriestrasse 20", "8400", "Zürich-Winterthur", null, "052 222 22 22" },
            new[] { "Meier", "Peter", null, "Hauptgasse 7", "8002", "Zürich", "peter.meier@example.ch", null }
        };

        private readonly HttpServer server;

        /// <summary>Starts answering at the given http prefix, e.g. http://127.0.0.1:8080/.</summary>
        public ListService(string prefix)
        {
            server = new HttpServer(prefix, OnRequest);
        }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            var response = context.Response;
            string body;
            var match = Path.Match(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
            if (!match.Success)
            {
                response.StatusCode = 404;
                body = "Not found";
            }
            else if (!match.Groups["title"].Success)
            {
                body = Feed(new XElement(Atom + "entry", Properties(new XElement(D + "Title", ListTitle)))).ToString();
            }
            else if (match.Groups["title"].Value != ListTitle)
            {
                response.StatusCode = 404;
                body = $"List '{match.Groups["title"].Value}' does not exist at site with URL '{context.Request.Url.GetLeftPart(UriPartial.Authority)}'.";
            }
            else
            {
                try
                {
                    var filter = Filter(context.Request.QueryString["$filter"] ?? "");
                    body = Feed(Items.Select((item, i) => new { Id = i + 1, Values = Columns.Zip(item, (c, v) => new { c, v }).ToDictionary(x => x.c, x => x.v) })
                        .Where(item => filter(item.Values))
                        .Select(item => new XElement(Atom + "entry", Properties(
                            new[] { new XElement(D + "Id", new XAttribute(M + "type", "Edm.Int32"), item.Id) }
                                .Concat(item.Values.Select(v => new XElement(D + v.Key, v.Value == null ? (object)new XAttribute(M + "null", true) : v.Value))))))).ToString();
                }
                catch (FormatException e)
                {
                    response.StatusCode = 400;
                    body = e.Message;
                }
            }

            response.ContentType = response.StatusCode == 200 ? "application/atom+xml;type=feed;charset=utf-8" : "text/plain;charset=utf-8";
            response.Close(new UTF8Encoding(false).GetBytes(body), false);
        }

        private static XElement Properties(params object[] values) =>
            new XElement(Atom + "content", new XAttribute("type", "application/xml"), new XElement(M + "properties", values));

        private static XDocument Feed(params object[] entries) => new XDocument(new XDeclaration("1.0", "utf-8", null),
            new XElement(Atom + "feed", new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M),
                new XElement(Atom + "title"), new XElement(Atom + "updated", DateTime.UtcNow.ToString("s") + "Z"), entries));

        /// <summary>The $filter as a test on an item's values; startswith ignores case, as SharePoint's does.</summary>
        private static Func<Dictionary<string, string>, bool> Filter(string filter)
        {
            var tokens = new List<Match>();
            for (var match = Token.Match(filter); match.Success; match = Token.Match(filter, match.Index + match.Length))
                tokens.Add(match);
            var end = tokens.Count == 0 ? 0 : tokens.Last().Index + tokens.Last().Length;
            if (filter.Substring(end).Trim().Length > 0)
                throw new FormatException($"The expression \"{filter}\" is not valid.");
            if (tokens.Count == 0)
                return item => true;

            var position = 0;
            var test = Or(tokens, ref position);
            if (position != tokens.Count)
                throw new FormatException($"The expression \"{filter}\" is not valid.");
            return test;
        }

        private static Func<Dictionary<string, string>, bool> Or(List<Match> tokens, ref int position)
        {
            var test = And(tokens, ref position);
            while (Is(tokens, position, "or"))
            {
                position++;
                Func<Dictionary<string, string>, bool> left = test, right = And(tokens, ref position);
                test = item => left(item) || right(item);
            }
            return test;
        }

        private static Func<Dictionary<string, string>, bool> And(List<Match> tokens, ref int position)
        {
            var test = Term(tokens, ref position);
            while (Is(tokens, position, "and"))
            {
                position++;
                Func<Dictionary<string, string>, bool> left = test, right = Term(tokens, ref position);
                test = item => left(item) && right(item);
            }
            return test;
        }

        private static Func<Dictionary<string, string>, bool> Term(List<Match> tokens, ref int position)
        {
            if (Is(tokens, position, "("))
            {
                position++;
                var test = Or(tokens, ref position);
                if (!Is(tokens, position++, ")"))
                    throw new FormatException("The expression is missing a closing parenthesis.");
                return test;
            }
            if (position >= tokens.Count || !tokens[position].Groups["field"].Success)
                throw new FormatException("The expression is not valid: a startswith call is expected.");

            var field = tokens[position].Groups["field"].Value;
            var value = tokens[position++].Groups["value"].Value.Replace("''", "'");
            if (!Columns.Contains(field))
                throw new FormatException($"Column '{field}' does not exist. It may have been deleted by another user.");
            return item => item[field]?.StartsWith(value, StringComparison.CurrentCultureIgnoreCase) == true;
        }

        private static bool Is(List<Match> tokens, int position, string token) =>
            position < tokens.Count && string.Equals(tokens[position].Value.Trim(), token, StringComparison.OrdinalIgnoreCase);
    }
}
