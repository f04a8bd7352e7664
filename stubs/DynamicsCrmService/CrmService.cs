// Stand-in replacement for the Web API of an on-premises Microsoft Dynamics CRM server, the back end of
// AddressProvider.DynamicsCRMAddressProvider: the entity sets contacts and accounts under .../api/data/v<version>/ as
// OData JSON on an HttpListener, behind Basic authentication of its own domain account (the network credentials the
// client sends), answering from its own small data by the request's $top and $filter (contains(), joined by and/or)
// or by its fetchXml (attributes, top/count, nested and/or filters with like and eq conditions). Also the 2011 organization
// data service's AnnotationSet, to which JalneTro.DynamicsCRM posts a document as a note: the regarding record is looked up
// in its own contacts and accounts, and the annotation is stored (Annotations) and answered as created. That service takes
// the caller's Windows login, which the stand-in does not check.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs;

namespace DynamicsCrmService
{
    public sealed class CrmService : IDisposable
    {
        public const string Domain = "CONTOSO";
        public const string UserName = "crmservice";
        public const string Password = "Crm-2016!";

        private static readonly Regex Contains = new Regex(@"^contains\((\w+),\s*'((?:[^']|'')*)'\)\s*(?:(and|or)\s+)?", RegexOptions.IgnoreCase);

        /// <summary>Entity set, its primary key, then its records.</summary>
        private static readonly Dictionary<string, (string Key, JObject[] Records)> Sets = new Dictionary<string, (string, JObject[])>
        {
            ["contacts"] = ("contactid", new[]
            {
                Contact("8f3c1a52-6b1e-4c7a-9d21-0a1b2c3d4e01", "Anna", "Meier", "Leiterin Finanzen", "Bahnhofstrasse 5", "8001", "Zürich", "Schweiz", "anna.meier@example.ch", "044 111 11 11", "079 222 22 22"),
                Contact("8f3c1a52-6b1e-4c7a-9d21-0a1b2c3d4e02", "Peter", "Meier", "", "Marktgasse 10", "3011", "Bern", "Schweiz", "peter.meier@example.ch", "031 333 33 33", ""),
                Contact("8f3c1a52-6b1e-4c7a-9d21-0a1b2c3d4e03", "Sabine", "Keller", "Geschäftsführerin", "Seeweg 3", "6003", "Luzern", "Schweiz", "s.keller@example.ch", "041 444 44 44", "")
            }),
            ["accounts"] = ("accountid", new[]
            {
                Account("5d7e9f10-2a3b-4c5d-8e6f-1a2b3c4d5e01", "Muster Treuhand AG", "Bahnhofstrasse 5", "8001", "Zürich", "Schweiz", "044 111 11 10", "info@muster-treuhand.ch"),
                Account("5d7e9f10-2a3b-4c5d-8e6f-1a2b3c4d5e02", "Keller Immobilien GmbH", "Seeweg 3", "6003", "Luzern", "Schweiz", "041 444 44 40", "info@keller-immo.ch")
            })
        };

        private readonly HttpServer server;

        /// <summary>The annotations posted to the AnnotationSet, in their order.</summary>
        public ConcurrentQueue<JObject> Annotations { get; } = new ConcurrentQueue<JObject>();

        /// <summary>Starts answering under the given prefix, e.g. http://127.0.0.1:5555/Contoso/.</summary>
        public CrmService(string prefix)
        {
            server = new HttpServer(prefix, Answer);
        }

        public void Dispose() => server.Dispose();

        private static JObject Contact(string id, string firstName, string lastName, string jobTitle, string street, string zip, string city, string country, string email, string phone, string mobile) =>
            new JObject
            {
                ["@odata.etag"] = $"W/\"{1000 + id.Last()}\"", ["contactid"] = id, ["fullname"] = $"{firstName} {lastName}", ["firstname"] = firstName,
                ["lastname"] = lastName, ["jobtitle"] = jobTitle, ["address1_line1"] = street, ["address1_postalcode"] = zip, ["address1_city"] = city,
                ["address1_country"] = country, ["emailaddress1"] = email, ["telephone1"] = phone, ["mobilephone"] = mobile
            };

        private static JObject Account(string id, string name, string street, string zip, string city, string country, string phone, string email) =>
            new JObject
            {
                ["@odata.etag"] = $"W/\"{2000 + id.Last()}\"", ["accountid"] = id, ["name"] = name, ["address1_line1"] = street, ["address1_postalcode"] = zip,
                ["address1_city"] = city, ["address1_country"] = country, ["telephone1"] = phone, ["emailaddress1"] = email
            };

        private void Answer(HttpListenerContext context)
        {
            using (var response = context.Response)
            {
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/XRMServices/2011/OrganizationData.svc/AnnotationSet"))
                {
                    CreateAnnotation(context.Request, response);
                    return;
                }

                if (!IsAuthorized(context.Request.Headers["Authorization"]))
                {
                    response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    response.AddHeader("WWW-Authenticate", $"Basic realm=\"{Domain}\"");
                    return;
                }

                var url = context.Request.Url;
                var path = url.AbsolutePath.TrimEnd('/');
                var setName = path.Substring(path.LastIndexOf('/') + 1);
                if (!Regex.IsMatch(path, @"/api/data/v[\d.]+/\w+$") || !Sets.TryGetValue(setName, out var set))
                {
                    Write(response, HttpStatusCode.NotFound, Error($"Resource not found for the segment '{setName}'."));
                    return;
                }

                JToken result;
                try
                {
                    var query = context.Request.QueryString;
                    var records = query["fetchXml"] != null
                        ? Fetch(setName, set.Key, set.Records, XElement.Parse(query["fetchXml"]))
                        : Filter(set.Records, query["$filter"]).Take(int.TryParse(query["$top"], out var top) ? top : int.MaxValue);
                    result = new JObject { ["@odata.context"] = $"{url.GetLeftPart(UriPartial.Path).Replace(setName, "")}$metadata#{setName}", ["value"] = new JArray(records) };
                }
                catch (Exception exc) when (exc is FormatException || exc is System.Xml.XmlException)
                {
                    Write(response, HttpStatusCode.BadRequest, Error(exc.Message));
                    return;
                }

                Write(response, HttpStatusCode.OK, result);
            }
        }

        /// <summary>A note whose regarding record (ObjectId: LogicalName and Id) is one of the contacts or accounts.</summary>
        private void CreateAnnotation(HttpListenerRequest request, HttpListenerResponse response)
        {
            JObject annotation;
            string logicalName, id;
            try
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    annotation = JObject.Parse(reader.ReadToEnd());
                logicalName = (string)annotation["ObjectId"]?["LogicalName"];
                id = Guid.Parse((string)annotation["ObjectId"]?["Id"] ?? string.Empty).ToString();
            }
            catch (Exception exc) when (exc is JsonException || exc is FormatException)
            {
                Write(response, HttpStatusCode.BadRequest, Error(exc.Message));
                return;
            }

            if (!Sets.TryGetValue(logicalName + "s", out var set) || !set.Records.Any(r => (string)r[set.Key] == id))
            {
                Write(response, HttpStatusCode.NotFound, Error($"{logicalName} With Id = {id} Does Not Exist"));
                return;
            }

            annotation["AnnotationId"] = Guid.NewGuid().ToString();
            Annotations.Enqueue(annotation);
            Write(response, HttpStatusCode.Created, new JObject { ["d"] = annotation });
        }

        /// <summary>Basic credentials of the domain account, sent as DOMAIN\user:password.</summary>
        private static bool IsAuthorized(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            var colon = credentials.IndexOf(':');
            return colon > 0
                && string.Equals(credentials.Substring(0, colon), $"{Domain}\\{UserName}", StringComparison.OrdinalIgnoreCase)
                && credentials.Substring(colon + 1) == Password;
        }

        /// <summary>Conditions contains(property,'text') joined by and/or, and binding tighter than or.</summary>
        private static IEnumerable<JObject> Filter(JObject[] records, string filter)
        {
            var anyOf = new List<List<(string Property, string Text)>> { new List<(string, string)>() };
            var rest = filter?.Trim() ?? string.Empty;
            while (rest.Length > 0)
            {
                var match = Contains.Match(rest);
                if (!match.Success)
                    throw new FormatException($"Syntax error in $filter at '{rest}'.");
                anyOf.Last().Add((match.Groups[1].Value, match.Groups[2].Value.Replace("''", "'")));
                if (match.Groups[3].Value.Equals("or", StringComparison.OrdinalIgnoreCase))
                    anyOf.Add(new List<(string, string)>());
                rest = rest.Substring(match.Length);
            }

            foreach (var property in anyOf.SelectMany(all => all).Select(c => c.Property).Where(p => records[0][p] == null))
                throw new FormatException($"Could not find a property named '{property}'.");
            return records.Where(r => anyOf.Any(all => all.All(c => ((string)r[c.Property]).IndexOf(c.Text, StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        private static IEnumerable<JObject> Fetch(string setName, string key, JObject[] records, XElement fetch)
        {
            var entity = fetch.Element("entity");
            if (entity == null || (string)entity.Attribute("name") + "s" != setName)
                throw new FormatException("The entity name specified in FetchXml does not match the entity name in the URL.");

            var found = records.Where(r => entity.Elements("filter").All(f => Matches(r, f)));
            var top = (int?)fetch.Attribute("top") ?? (int?)fetch.Attribute("count");
            if (top != null)
                found = found.Take(top.Value);

            var attributes = entity.Elements("attribute").Select(a => (string)a.Attribute("name")).ToList();
            if (entity.Element("all-attributes") != null || attributes.Count == 0)
                return found;
            return found.Select(r => new JObject(r.Properties().Where(p => p.Name == "@odata.etag" || p.Name == key || attributes.Contains(p.Name))));
        }

        /// <summary>A filter of type and (the default) or or over its conditions (like with % and _, eq) and nested filters.</summary>
        private static bool Matches(JObject record, XElement filter)
        {
            var results = filter.Elements().Select(e =>
            {
                if (e.Name == "filter")
                    return Matches(record, e);
                var value = (string)record[(string)e.Attribute("attribute")] ?? throw new FormatException($"'{e.Attribute("attribute")?.Value}' is not a valid attribute.");
                var operand = (string)e.Attribute("value") ?? string.Empty;
                switch ((string)e.Attribute("operator"))
                {
                    case "eq":
                        return string.Equals(value, operand, StringComparison.OrdinalIgnoreCase);
                    case "like":
                        var pattern = "^" + string.Concat(operand.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()))) + "$";
                        return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    default:
                        throw new FormatException($"The condition operator '{e.Attribute("operator")?.Value}' is not supported.");
                }
            }).ToList();
            return (string)filter.Attribute("type") == "or" ? results.Any(r => r) : results.All(r => r);
        }

        private static JObject Error(string message) => new JObject { ["error"] = new JObject { ["code"] = "0x80040203", ["message"] = message } };

        private static void Write(HttpListenerResponse response, HttpStatusCode status, JToken body)
        {
            response.StatusCode = (int)status;
            response.ContentType = "application/json; odata.metadata=minimal";
            response.Headers["OData-Version"] = "4.0";
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
