/*
 * Calls the JalneTro web API over HTTP in two styles. LargeBlobWebApiAdapter uses HttpWebRequest
 * against the LBlobDownload and LBlobUpload endpoints and moves blobs as multi-entity streams
 * built from the EntityReaderExtractorMethods callbacks. HttpClientWebApiAdapter builds a
 * versioned api URL from the configured service URL and the current data source. It creates a
 * fresh HttpClient per call over one of two shared handlers and sends either JSON or streamed
 * entities. Responses are checked for 401 and other failures before JSON is deserialized, and the
 * body is skipped when the caller asks for Nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.WebApi.v1;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    /// <summary>
    /// Thrown instead of the base exception for 401 responses, so callers can catch authentication
    /// failures separately.
    /// </summary>
    public class JalneTroUnauthorizedWebApiHttpException : JalneTroWebApiHttpException
    {
    }

    public static class LargeBlobWebApiAdapter
    {
        /// <summary>
        /// Decodes a single entity with BlobReader, which yields null when the entity is flagged
        /// unavailable.
        /// </summary>
        public static Blob Get(Guid dataSource, Guid id)
        {
            WebApiAdapter.ThrowIfUnavailable();
            var request = (HttpWebRequest)WebRequest.Create($"{WebApiAdapter.GetWebApiEndPoint()}/LBlobDownload/Get?dataSource={dataSource}&id={id}");
            WebApiAdapter.EnhanceWithHeadersAndAuth(request);
            request.Method = "GET";
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                using (var responseStream = response.GetResponseStream())
                {
                    using (var reader = new MultipleEntityStreamReader<Blob>(responseStream, EntityReaderExtractorMethods.BlobReader))
                    {
                        return reader.ReadNextEntity();
                    }
                }
            }
        }

        /// <summary>
        /// This is an iterator, so no request is sent until enumeration starts. The body is a
        /// bracketed list of quoted ids: two ids give ['id1','id2'] and an empty list gives []. The
        /// Jalnetro-LBLOB-count response header sets how many entities are read, and entities read
        /// as null are skipped, so fewer blobs than the count may be yielded.
        /// </summary>
        public static IEnumerable<Blob>GetAll(Guid dataSource, List<Guid> ids)
        {
            WebApiAdapter.ThrowIfUnavailable();
            var request = (HttpWebRequest)WebRequest.Create($"{WebApiAdapter.GetWebApiEndPoint()}/LBlobDownload/Post?dataSource={dataSource}");
            WebApiAdapter.EnhanceWithHeadersAndAuth(request);

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";


            StringBuilder params1 = new StringBuilder();
            params1.Append("[");
            bool first= true;
            foreach(var ps in ids.Select(g => g.ToString())){
                if (first)
                {
                    first = false;
                }
                else
                {
                    params1.Append(",");
                }
                params1.Append("'");
                params1.Append(ps);
                params1.Append("'");

            }
            params1.Append("]");
            var postBytes = Encoding.UTF8.GetBytes(params1.ToString());
            // ContentLength is taken from the UTF-8 byte count and must equal the number of bytes
            // written below.
            request.ContentLength = postBytes.Length;
            request.ContentType = "text/json";

            using (var stream = request.GetRequestStream())
            {
                stream.Write(postBytes, 0, postBytes.Length);
            }
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // Int64.Parse throws when the header is missing or is not a number.
            var blobcount= Int64.Parse(response.GetResponseHeader("Jalnetro-LBLOB-count"));
            using (var responseContent = response.GetResponseStream())
            {
                using (var reader = new MultipleEntityStreamReader<Blob>(responseContent, EntityReaderExtractorMethods.BlobReader))
                {
                    for (long i = 0; i < blobcount; i++)
                    {
                        var ent = reader.ReadNextEntity();
                        if (ent != null)
                        {
                            yield return ent;
                        }
                    }
                }
            }

            // This line is reached only when enumeration runs to the end.
            response.Close();

        }


        /// <summary>
        /// Sends one blob as a multi-entity stream with an exact Content-Length computed up front.
        /// It returns the response body parsed as a ulong, and a non-numeric body throws
        /// FormatException.
        /// </summary>
        public static ulong UploadBlob(Guid dataSource, Blob blob)
        {
            WebApiAdapter.ThrowIfUnavailable();
            var request = (HttpWebRequest)WebRequest.Create($"{WebApiAdapter.GetWebApiEndPoint()}/LBlobUpload/Put?dataSource={dataSource}");
            WebApiAdapter.EnhanceWithHeadersAndAuth(request);

            request.Method = "PUT";
            var requestContent = new MultipleEntityStream<Blob>(
                new[] {blob},
                EntityReaderExtractorMethods.BlobContentExtractor,
                EntityReaderExtractorMethods.BlobHeaderExtractor);
            request.ContentLength = requestContent.CalculateTotalLength();

            using (var requestStream = request.GetRequestStream())
            {
                requestContent.CopyTo(requestStream);
            }

            using (var responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            {
                using (var reader = new StreamReader(responseStream))
                {
                    return ulong.Parse(reader.ReadToEnd());
                }
            }
        }

    /// <summary>
    /// Posts all the blobs in one multi-entity stream and yields the blobs the server sends back,
    /// reading as many as the Jalnetro-LBLOB-count header gives. Nothing is sent until enumeration
    /// begins, and null entities are skipped.
    /// </summary>
    public static IEnumerable<Blob> ResolveConflics(Guid dataSource, IEnumerable<Blob> blobs)
    {
        WebApiAdapter.ThrowIfUnavailable();
        var requestContent = new MultipleEntityStream<Blob>(
            blobs,
            EntityReaderExtractorMethods.BlobContentExtractor,
            EntityReaderExtractorMethods.BlobHeaderExtractor);
        var request = (HttpWebRequest)WebRequest.Create($"{WebApiAdapter.GetWebApiEndPoint()}/LBlobUpload/Post?dataSource={dataSource}");
        WebApiAdapter.EnhanceWithHeadersAndAuth(request);

        request.ContentLength = requestContent.CalculateTotalLength();

        request.Method = "POST";

        using (var requestStream = request.GetRequestStream())
        {
            requestContent.CopyTo(requestStream);
        }


        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
        var blobcount = Int64.Parse(response.GetResponseHeader("Jalnetro-LBLOB-count"));
        using (var responseContent = response.GetResponseStream())
        {
            using (var reader = new MultipleEntityStreamReader<Blob>(responseContent, EntityReaderExtractorMethods.BlobReader))
            {
                for (long i = 0; i < blobcount; i++)
                {
                    var ent = reader.ReadNextEntity();
                    if (ent != null)
                    {
                        yield return ent;
                    }
                }
            }
        }
    }
    }

    public static class HttpClientWebApiAdapter
    {
        /// <summary>
        /// Every HttpClient this class creates uses one of these two handlers. Clients are built
        /// with disposeHandler false, so disposing a client after each call leaves the handler and
        /// its connection pool alive. The second handler sends the current user's default
        /// credentials.
        /// </summary>
        private static readonly HttpClientHandler s_httpClientHandler = new HttpClientHandler();
        private static readonly HttpClientHandler s_windowsHttpClientHandler = new HttpClientHandler {UseDefaultCredentials = true};

        /// <summary>
        /// The service URL is lowercased because GetApiUrl finds "jalnetroservice.svc" with a
        /// case-sensitive Replace. PublicationOnly lets concurrent first calls each compute the
        /// value, and only one result is kept.
        /// </summary>
        private static readonly Lazy<string> s_wcfUri =
            new Lazy<string>(() => new Uri(JalneTroEnvironment.ConfigValueForServiceUrl).ToString().ToLowerInvariant(),
                System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public const string ApiVersion1 = "v1";
        public const string ApiVersion2 = "v2";

        /// <summary>
        /// Sends a GET to the versioned api URL. Query parts are added unescaped, so callers must
        /// pass "name=value" strings that are already encoded.
        /// </summary>
        public static T Get<T>(string apiVersion, string apiPath, params string[] queryParts)
        {
            VerifyApiVersion(apiVersion);

            var requestUrl = GetApiUrl(apiVersion, apiPath, queryParts);
            using (var httpClient = CreateHttpClient())
            {
                using (var result = AsyncHelpers.RunSync(() => httpClient.GetAsync(requestUrl)))
                {
                    return ReadJsonOrNothing<T>(result);
                }
            }
        }

        /// <summary>
        /// A 401 maps to the unauthorized exception and any other non-success status to the base
        /// exception, and both carry the response. When T is Nothing the body is never read and
        /// Nothing.Instance is returned; otherwise the body is read as a string and deserialized
        /// with Json.NET.
        /// </summary>
        private static T ReadJsonOrNothing<T>(HttpResponseMessage result)
        {
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new JalneTroUnauthorizedWebApiHttpException {Response =  result};
            }
            if (result.IsSuccessStatusCode == false)
            {
                throw new JalneTroWebApiHttpException { Response = result };
            }
            result.EnsureSuccessStatusCode();
            if (typeof(T) == typeof(Nothing))
            {
                return (T) (object) Nothing.Instance;
            }
            var resultString = AsyncHelpers.RunSync(() => result.Content.ReadAsStringAsync());
            return JsonConvert.DeserializeObject<T>(resultString);
        }

        /// <summary>
        /// As an iterator it sends nothing until enumerated, and the HttpClient, response and
        /// stream stay open until enumeration finishes or the enumerator is disposed.
        /// ResponseHeadersRead lets entities be decoded while the body is still arriving. It yields
        /// exactly JalneTro-Entity-Count entities, nulls from the reader included, and a missing or
        /// repeated count header makes GetValues or Single throw.
        /// </summary>
        internal static IEnumerable<T> StreamPost<T>(object content, string apiVersion, string apiPath, string[] queryParts,
            EntityReaderMethod<T> entityReader)
        {
            VerifyApiVersion(apiVersion);

            var requestUrl = GetApiUrl(apiVersion, apiPath, queryParts);
            using (var httpClient = CreateHttpClient())
            {
                var jsonContent = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(HttpMethod.Post, requestUrl) { Content = jsonContent };

                    using (var result = AsyncHelpers.RunSync(() => httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead)))
                    {
                        if (result.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new JalneTroUnauthorizedWebApiHttpException { Response =  result};
                        }
                        if (result.IsSuccessStatusCode == false)
                        {
                            throw new JalneTroWebApiHttpException { Response = result };
                        }
                        result.EnsureSuccessStatusCode();
                        int count = int.Parse(result.Headers.GetValues("JalneTro-Entity-Count").Single(),
                            CultureInfo.InvariantCulture);
                       
                        using (var stream = AsyncHelpers.RunSync(() => result.Content.ReadAsStreamAsync()))
                        {
                            using (var reader = new MultipleEntityStreamReader<T>(stream, entityReader))
                            {
                                for (int i = 0; i < count; i++)
                                {
                                    yield return reader.ReadNextEntity();
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Adding the entity count to the client's default headers affects only this call, because
        /// the client is created here. elementCount is sent as given and is never compared with the
        /// number of elements streamed.
        /// </summary>
        public static TResult UploadStreamPost<TResult,TElement>(string apiVersion, string apiPath, string[] queryParts,
            int elementCount,
            IEnumerable<TElement> elementsToStream,
            EntityExtractHeaderMethod<TElement> header,  
            EntityExtractContentMethod<TElement> content)
        {
            VerifyApiVersion(apiVersion);

            var requestUrl = GetApiUrl(apiVersion, apiPath,queryParts);
            using (var httpClient = CreateHttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("JalneTro-Entity-Count", elementCount.ToString(CultureInfo.InvariantCulture));
                using (var requestContent = new MultipleEntityStream<TElement>(elementsToStream, content, header))
                {
                    var streamContent = new StreamContent(requestContent);
                    using (var result = AsyncHelpers.RunSync(() => httpClient.PostAsync(requestUrl, streamContent)))
                    {
                        return ReadJsonOrNothing<TResult>(result);
                    }
                }
            }
        }

        /// <summary>
        /// Only the exact strings "v1" and "v2" pass. The comparison is ordinal and case-sensitive,
        /// so "V1" throws.
        /// </summary>
        private static void VerifyApiVersion(string apiVersion, bool allowV1 = true)
        {
            if (apiVersion != ApiVersion1 && apiVersion != ApiVersion2)
            {
                throw new InvalidOperationException("Unknown api version for this operation.");
            }
        }

        /// <summary>
        /// Serializes content to a UTF-8 JSON body and posts it; a null content object is sent as
        /// the JSON literal null.
        /// </summary>
        public static TResult Post<TResult>(object content, string apiVersion, string apiPath, params string[] queryParts)
        {
            VerifyApiVersion(apiVersion);

            var requestUrl = GetApiUrl(apiVersion, apiPath,queryParts);
            using (var httpClient = CreateHttpClient())
            {
                var jsonContent = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                using (var result = AsyncHelpers.RunSync(() => httpClient.PostAsync(requestUrl, jsonContent)))
                {
                    return ReadJsonOrNothing<TResult>(result);
                }
            }
        }

        /// <summary>
        /// For example, ".../jalnetroservice.svc" with v1, path "x" and query parts ["a=1","b=2"]
        /// becomes ".../api/v1/x?dataSource={id}&amp;a=1&amp;b=2". Query parts are appended
        /// unescaped.
        /// </summary>
        private static string GetApiUrl(string apiVersion, string apiPath, params string[] queryParts)
        {
            var wcfUri = s_wcfUri.Value;
            var url = $"api/{apiVersion}/{apiPath}?dataSource={GetDatasourceId()}";
            if (queryParts != null && queryParts.Any())
            {
                url += "&" + string.Join("&", queryParts);
            }
            return wcfUri.Replace("jalnetroservice.svc", url);
        }

        /// <summary>
        /// This is read on every call, so request URLs and the X-OO-CustomDatasource header follow
        /// the current data source.
        /// </summary>
        private static Guid GetDatasourceId()
        {
            return ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource();
        }

        /// <summary>
        /// Any authenticator other than None gets the plain handler plus a bearer token, while None
        /// relies on Windows default credentials. The bearer step must run first because it clears
        /// all default headers, which would otherwise remove the custom headers.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            if (ConnectivityManager.UsedAuthenticator != Authenticator.None)
            {
                var client = new HttpClient(s_httpClientHandler, false);
                EnhanceWithBearerToken(client);
                EnhanceWithCustomerHeaders(client);
                return client;
            }
            else
            {
                var client = new HttpClient(s_windowsHttpClientHandler, false);
                EnhanceWithCustomerHeaders(client);
                return client;
            }
        }

        /// <summary>
        /// The version and host come from JalneTroEnvironment and go on every client built by
        /// CreateHttpClient.
        /// </summary>
        private static void EnhanceWithCustomerHeaders(HttpClient client)
        {
            client.DefaultRequestHeaders.Add("X-OO-CustomDatasource", GetDatasourceId().ToString());
            client.DefaultRequestHeaders.Add("X-OO-ClientVersion", JalneTroEnvironment.GetVersion().ToString());
            client.DefaultRequestHeaders.Add("X-OO-ClientHost", JalneTroEnvironment.GetHost());
        }

        /// <summary>
        /// A token due for renewal is refreshed through the client-credentials flow or the OIDC
        /// silent-refresh flow, depending on the authenticator; any other authenticator throws.
        /// Otherwise the stored access token is used as is.
        /// </summary>
        private static void EnhanceWithBearerToken(HttpClient client)
        {
            var loginInfo = ConnectivityManager.IdentityServerLoginInfo;
            var accessToken = string.Empty;
            if (loginInfo.ShouldRenewAccessToken())
            {
                if (ConnectivityManager.UsedAuthenticator == Authenticator.ClientCredentials)
                {
                    accessToken = ConnectivityManager.OidcTokenRefreshWithClientCredentialFlow(true).AccessToken;
                }
                else if (ConnectivityManager.UsedAuthenticator == Authenticator.Oidc)
                {
                    accessToken = ConnectivityManager.OidcTokenSilentRefresh(loginInfo.RefreshToken, loginInfo.Claims, true).AccessToken;
                }
                else
                {
                    throw new ArgumentException($"Unkown Authenticator '{ConnectivityManager.UsedAuthenticator}' used for Oidc/AccessToken handling.");
                }
            }
            else
            {
                accessToken = loginInfo.AccessToken;
            }

            // Clearing first means this method leaves only Accept and Authorization set, so
            // EnhanceWithCustomerHeaders must add its headers afterward.
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Accept.ParseAdd("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
    }
}
