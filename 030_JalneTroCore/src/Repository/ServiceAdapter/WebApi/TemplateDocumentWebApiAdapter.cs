/*
 * Moves TemplateDocument entities to and from the web API with raw HttpWebRequest calls rather
 * than the shared HTTP helper. Each method first checks availability through WebApiAdapter, then
 * builds a URL from its endpoint with the data source and a fixed client version, and adds the
 * auth and client headers before sending. Downloads and conflict uploads use the multi-entity
 * stream format. The two IEnumerable methods are iterators, so no request goes out until the
 * caller starts enumerating them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Repository;
using JalneTro.Shared.WebApi.v1;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public static class TemplateDocumentWebApiAdapter
    {
        /// <summary>
        /// Sent as clientVersion in the query string of every request this class makes.
        /// </summary>
        private static string clientVersion = "3";

        internal static TemplateDocument Get(Guid dataSource, Guid id)
        {
            WebApiAdapter.ThrowIfUnavailable();

            var request = (HttpWebRequest) HttpWebRequest.Create(
                $"{WebApiAdapter.GetWebApiEndPoint()}/TemplateDocumentDownload/Get?dataSource={dataSource}&id={id}&clientVersion={clientVersion}");

            WebApiAdapter.EnhanceWithHeadersAndAuth(request);

            request.Method = "GET";

            // Only the first entity in the response stream is read and returned.
            using (var response = (HttpWebResponse) request.GetResponse())
            using (var responseContent = response.GetResponseStream())
            using (var reader = new MultipleEntityStreamReader<TemplateDocument>(responseContent,
                EntityReaderExtractorMethods.TemplateDocumentReader))
                return reader.ReadNextEntity();
        }

        internal static IEnumerable<TemplateDocument> GetAll(Guid dataSource, List<Guid> ids)
        {
            // This runs only on the first MoveNext, so an unavailable server shows up during
            // enumeration, not at the call.
            WebApiAdapter.ThrowIfUnavailable();

            var request = (HttpWebRequest) HttpWebRequest.Create(
                $"{WebApiAdapter.GetWebApiEndPoint()}/TemplateDocumentDownload/Post?dataSource={dataSource}&clientVersion={clientVersion}");

            WebApiAdapter.EnhanceWithHeadersAndAuth(request);

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            // List in Json formatieren
            var listBuilder = new StringBuilder();
            // Builds a bracketed list of single-quoted ids: two ids give ['<id1>','<id2>'], and an
            // empty list gives [].
            listBuilder.Append("[");
            var first = true;
            foreach (var s in ids.Select(g => g.ToString()))
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    listBuilder.Append(",");
                }

                listBuilder.Append("\'");
                listBuilder.Append(s);
                listBuilder.Append("\'");
            }

            listBuilder.Append("]");

            var encodeBytes = Encoding.UTF8.GetBytes(listBuilder.ToString());
            // ContentLength is the UTF-8 byte count and must be set before GetRequestStream is
            // called.
            request.ContentLength = encodeBytes.Length;
            // This later value replaces the form content type set above and is the one that is
            // sent.
            request.ContentType = "text/json";

            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(encodeBytes, 0, encodeBytes.Length);
            }

            var response = (HttpWebResponse) request.GetResponse();
            // The entity count comes from a response header, and long.Parse throws if that header
            // is absent or not a number.
            var blobcount = long.Parse(response.GetResponseHeader("Jalnetro-Template-count"));

            using (var responseContent = response.GetResponseStream())
            using (var reader =
                new MultipleEntityStreamReader<TemplateDocument>(responseContent, EntityReaderExtractorMethods.TemplateDocumentReader))
                for (long i = 0; i < blobcount; i++)
                {
                    // Exactly blobcount entities are read, but null results are dropped, so fewer
                    // documents than the header count may be yielded.
                    var document = reader.ReadNextEntity();
                    if (document != null)
                    {
                        yield return document;
                    }
                }

            // This is reached only after the last entity has been yielded and the caller asks for
            // more.
            response.Close();
        }

        /// <summary>
        /// Uploads one document by PUT and returns the unsigned number the server writes as the
        /// whole response body.
        /// </summary>
        public static ulong UploadTemplateDocument(Guid dataSource, TemplateDocument templateDocument)
        {
            WebApiAdapter.ThrowIfUnavailable();
            var request = (HttpWebRequest) HttpWebRequest.Create(
                $"{WebApiAdapter.GetWebApiEndPoint()}/TemplateDocumentUpload/Put?dataSource={dataSource}&clientVersion={clientVersion}");

            WebApiAdapter.EnhanceWithHeadersAndAuth(request);

            request.Method = "PUT";

            // The single document is wrapped in the multi-entity stream with the header and
            // content extractors, the same format that ResolveConflics sends.
            var stream = new MultipleEntityStream<TemplateDocument>(
                new[] {templateDocument}, EntityReaderExtractorMethods.TemplateDocumentContentExtractor, EntityReaderExtractorMethods.TemplateDocumenbHeaderExtractor);

            // CalculateTotalLength gives the full byte size up front, so ContentLength is set
            // before the request stream opens.
            request.ContentLength = stream.CalculateTotalLength();
            using (var requestStream = request.GetRequestStream())
            {
                stream.CopyTo(requestStream);
            }

            using (var responseContent = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            using (var reader = new StreamReader(responseContent))
            {
                // ulong.Parse throws if the body is not a plain unsigned number.
                return ulong.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Sends all documents in one POST and yields the documents the server returns; count is
        /// passed on as a header and is not checked against the sequence.
        /// </summary>
        public static IEnumerable<TemplateDocument> ResolveConflics(Guid dataSource, IEnumerable<TemplateDocument> templateDocuments, int count)
        {
            WebApiAdapter.ThrowIfUnavailable();

            var stream = new MultipleEntityStream<TemplateDocument>(templateDocuments,
                EntityReaderExtractorMethods.TemplateDocumentContentExtractor,
                EntityReaderExtractorMethods.TemplateDocumenbHeaderExtractor);

            var request = (HttpWebRequest) HttpWebRequest.Create(
                $"{WebApiAdapter.GetWebApiEndPoint()}/TemplateDocumentUpload/Post?dataSource={dataSource}&clientVersion={clientVersion}");
            WebApiAdapter.EnhanceWithHeadersAndAuth(request);

            request.Method = "POST";
            request.ContentLength = stream.CalculateTotalLength();
            request.ContentType = "application/jalnetro-lblobstream";
            // The same header name carries the entity count in both directions.
            request.Headers.Add("Jalnetro-Template-count", count.ToString());

            HttpWebResponse response;
            string blobCountString;

            using (var requestStream = request.GetRequestStream())
            {
                stream.CopyTo(requestStream);
            }

            response = (HttpWebResponse) request.GetResponse();
            // The count is read before the response body, so it decides whether the body is parsed
            // at all.
            blobCountString = response.GetResponseHeader("Jalnetro-Template-count");

            // Without a count header the response is not read and nothing is yielded, although the
            // upload has already happened. The response is disposed either way.
            using (response)
            if (!string.IsNullOrWhiteSpace(blobCountString))
            {
                var blobcount = long.Parse(blobCountString);

                using (var responseContent = response.GetResponseStream())
                using (var reader =
                    new MultipleEntityStreamReader<TemplateDocument>(responseContent, EntityReaderExtractorMethods.TemplateDocumentReader))
                    for (long i = 0; i < blobcount; i++)
                    {
                        // As in GetAll, null entities are skipped.
                        var document = reader.ReadNextEntity();
                        if (document != null)
                        {
                            yield return document;
                        }
                    }
            }
            else
            {
                Trace.TraceWarning("Jalnetro-Template-count on ResolveConflicts is null or empty - do nothing.");
            }
        }
    }
}
