// Stand-in replacement for the JalneTro web service, which can't be had here: its Web API beside the WCF services (…/api/…
// where the client's ServiceUrl has …/JalneTroService.svc) on an HttpListener, answering from and saving into the
// ServiceStore: the status, snippet groups, snippets and snippet data, global configuration and translations, the security
// account check, and large blobs and template documents as entity streams. With a sign-in authority every route but the
// status needs a bearer token of that authority. The SignalR hub (…/signalr) is not served: the client then reports its
// message channel as NoServer and works on.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTro.Shared.WebApi.v1;
using Newtonsoft.Json;
using Stubs;

namespace JalneTroService
{
    public class WebApiHost : IDisposable
    {
        private readonly HttpServer server;
        private readonly ServiceStore store;
        private readonly BearerTokenValidator tokenValidator;
        private readonly string basePath;

        /// <summary>
        /// Serves the store under serviceUrl's …/api/; authority null serves without sign-in.
        /// </summary>
        public WebApiHost(string serviceUrl, ServiceStore store, string authority)
        {
            this.store = store;
            tokenValidator = string.IsNullOrEmpty(authority) ? null : new BearerTokenValidator(authority);
            // The client lowercases its ServiceUrl before it puts api/ in place of jalnetroservice.svc.
            var prefix = serviceUrl.ToLowerInvariant().Replace("jalnetroservice.svc", "api/");
            basePath = new Uri(prefix).AbsolutePath;
            server = new HttpServer(prefix, OnRequest);
        }

        public void Dispose() => server.Dispose();

        private void OnRequest(HttpListenerContext context)
        {
            try
            {
                Handle(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, "text/plain", e.Message);
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var route = request.Url.AbsolutePath.Substring(basePath.Length).Trim('/').ToLowerInvariant();
            if (route == "status")
            {
                Reply(response, 200, "application/json", JsonConvert.SerializeObject(new[] { "v1", "v2" }));
                return;
            }

            if (tokenValidator != null && !tokenValidator.IsValid(request.Headers["Authorization"]))
            {
                Reply(response, 401, "text/plain", "A valid bearer token is needed.");
                return;
            }

            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            body.Position = 0;
            var query = request.QueryString;
            var method = request.HttpMethod;
            object reply;
            switch (route)
            {
                case "v1/user/securityaccountexists":
                    var userId = Guid.Parse(query["id"]);
                    reply = store.Users.Rows.Any(u => u.Id != userId && string.Equals(u.SID, query["sid"], StringComparison.OrdinalIgnoreCase));
                    break;
                case "v1/snippetgroup/get": case "v1/snippetgroup/getchanges": case "v1/snippetgroup/save": case "v1/snippetgroup/delete":
                    reply = Json(store.SnippetGroups, method, route, body, query);
                    break;
                case "v1/snippet/get": case "v1/snippet/getchanges": case "v1/snippet/save": case "v1/snippet/delete":
                    reply = Json(store.Snippets, method, route, body, query);
                    break;
                case "v1/globalconfiguration/get": case "v1/globalconfiguration/getchanges": case "v1/globalconfiguration/save": case "v1/globalconfiguration/delete":
                    reply = Json(store.GlobalConfigurations, method, route, body, query);
                    break;
                case "v1/globaltranslation/get": case "v1/globaltranslation/getchanges": case "v1/globaltranslation/save": case "v1/globaltranslation/delete":
                    reply = Json(store.GlobalTranslations, method, route, body, query);
                    break;
                case "v2/snippetdata/getchanges": case "v2/snippetdata/delete":
                    reply = Json(store.SnippetDatas, method, route, body, query);
                    break;
                case "v2/snippetdata/get":
                    WriteEntities(response, "JalneTro-Entity-Count", store.SnippetDatas.GetAll(Ids(body)), EntityReaderExtractorMethods.SnippetDataContentExtractor, EntityReaderExtractorMethods.SnippetDataHeaderExtractor);
                    return;
                case "v2/snippetdata/save":
                    reply = ReadEntities<SnippetData>(body, EntityReaderExtractorMethods.SnippetDataReader).ToDictionary(d => d.Id, d => (ulong?)store.SnippetDatas.Save(d));
                    break;
                case "v1/lblobdownload/get":
                    WriteEntities(response, null, new[] { store.Blobs.Get(Guid.Parse(query["id"])) }, EntityReaderExtractorMethods.BlobContentExtractor, EntityReaderExtractorMethods.BlobHeaderExtractor);
                    return;
                case "v1/lblobdownload/post":
                    WriteEntities(response, "Jalnetro-LBLOB-count", store.Blobs.GetAll(Ids(body)), EntityReaderExtractorMethods.BlobContentExtractor, EntityReaderExtractorMethods.BlobHeaderExtractor);
                    return;
                case "v1/lblobupload/put":
                    Reply(response, 200, "text/plain", store.Blobs.Save(ReadEntities<Blob>(body, EntityReaderExtractorMethods.BlobReader).Single()).ToString(CultureInfo.InvariantCulture));
                    return;
                case "v1/lblobupload/post":
                    WriteEntities(response, "Jalnetro-LBLOB-count", store.Blobs.ResolveConflict(ReadEntities<Blob>(body, EntityReaderExtractorMethods.BlobReader)), EntityReaderExtractorMethods.BlobContentExtractor, EntityReaderExtractorMethods.BlobHeaderExtractor);
                    return;
                case "v1/templatedocumentdownload/get":
                    WriteEntities(response, null, new[] { store.TemplateDocuments.Get(Guid.Parse(query["id"])) }, EntityReaderExtractorMethods.TemplateDocumentContentExtractor, EntityReaderExtractorMethods.TemplateDocumenbHeaderExtractor);
                    return;
                case "v1/templatedocumentdownload/post":
                    WriteEntities(response, "Jalnetro-Template-count", store.TemplateDocuments.GetAll(Ids(body)), EntityReaderExtractorMethods.TemplateDocumentContentExtractor, EntityReaderExtractorMethods.TemplateDocumenbHeaderExtractor);
                    return;
                case "v1/templatedocumentupload/put":
                    Reply(response, 200, "text/plain", store.TemplateDocuments.Save(ReadEntities<TemplateDocument>(body, EntityReaderExtractorMethods.TemplateDocumentReader).Single()).ToString(CultureInfo.InvariantCulture));
                    return;
                case "v1/templatedocumentupload/post":
                    WriteEntities(response, "Jalnetro-Template-count", store.TemplateDocuments.ResolveConflict(ReadEntities<TemplateDocument>(body, EntityReaderExtractorMethods.TemplateDocumentReader)), EntityReaderExtractorMethods.TemplateDocumentContentExtractor, EntityReaderExtractorMethods.TemplateDocumenbHeaderExtractor);
                    return;
                default:
                    Reply(response, 404, "text/plain", "No route " + route);
                    return;
            }

            Reply(response, 200, "application/json", JsonConvert.SerializeObject(reply));
        }

        /// <summary>
        /// The JSON routes of a table: Get and Save take a list of ids or rows, Delete a list of ids; GetChanges lists
        /// the changes since latestRowVersion, as DatabaseChanges for a GET and by change state for a POST of the
        /// client's ids.
        /// </summary>
        private static object Json<T>(ServiceTable<T> table, string method, string route, Stream body, NameValueCollection query) where T : class, IProxyDataObject<Guid>
        {
            switch (route.Substring(route.LastIndexOf('/') + 1))
            {
                case "get":
                    return table.GetAll(Ids(body));
                case "getchanges":
                    var latestRowVersion = ulong.Parse(query["latestRowVersion"], CultureInfo.InvariantCulture);
                    return method == "GET"
                        ? new DatabaseChanges<Guid> { Changes = table.ChangesSince(latestRowVersion), IsDelta = true }
                        : (object)table.GetChanges(latestRowVersion, Ids(body));
                case "save":
                    return Read<List<T>>(body).ToDictionary(r => r.Id, r => (ulong?)table.Save(r));
                default:
                    return Ids(body).Distinct().ToDictionary(id => id, table.Delete);
            }
        }

        /// <summary>
        /// JSON, also the quoted id lists ['…','…'] the blob and template document downloads send.
        /// </summary>
        private static T Read<T>(Stream body)
        {
            using (var reader = new StreamReader(body, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        private static List<Guid> Ids(Stream body) => Read<List<Guid>>(body);

        /// <summary>
        /// The entities of an entity stream; the uploads send no count the server needs, so up to the end of the body.
        /// </summary>
        private static List<T> ReadEntities<T>(MemoryStream body, EntityReaderMethod<T> entityReader)
        {
            var entities = new List<T>();
            using (var reader = new MultipleEntityStreamReader<T>(body, entityReader))
            {
                while (body.Position < body.Length)
                {
                    entities.Add(reader.ReadNextEntity());
                }
            }

            return entities;
        }

        /// <summary>
        /// The entities as an entity stream (a missing one as a null entity), with their count in countHeader.
        /// </summary>
        private static void WriteEntities<T>(HttpListenerResponse response, string countHeader, IList<T> entities, EntityExtractContentMethod<T> content, EntityExtractHeaderMethod<T> header)
        {
            if (countHeader != null)
            {
                response.AddHeader(countHeader, entities.Count.ToString(CultureInfo.InvariantCulture));
            }

            using (var stream = new MultipleEntityStream<T>(entities, content, header))
            {
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = stream.CalculateTotalLength();
                stream.CopyTo(response.OutputStream);
            }

            response.Close();
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.Close(Encoding.UTF8.GetBytes(text), false);
        }
    }
}
