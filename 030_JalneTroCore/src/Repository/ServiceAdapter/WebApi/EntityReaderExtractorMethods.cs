/*
 * Converts blob, template document and snippet entities to and from the header and content pairs
 * of a multi-entity stream. Each entity type has a header extractor and a content extractor for
 * sending, and a reader that rebuilds the entity from a header dictionary and the content stream.
 * Each reader returns null when the entity is flagged unavailable. The header keys an extractor
 * writes are the keys its reader looks up, so both sides must change together. Snippet data
 * carries two blobs in one content section: on write both are deflate-compressed into a single
 * stream, and on read they are taken back in order, each cut at the byte count its length header
 * gives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    /// <summary>
    /// Every method is stateless; the WebApi adapters pass them as reader, header and content
    /// callbacks to the multi-entity stream types.
    /// </summary>
    public static class EntityReaderExtractorMethods
    {
        #region Blob

        /// <summary>
        /// A null blob yields an empty header set rather than an exception. RowVersion is written
        /// with the default ToString, and BlobReader reads it back with ulong.Parse.
        /// </summary>
        public static KeyValuePair<string, string>[] BlobHeaderExtractor(Blob blob)
        {
            if (blob == null)
                return Array.Empty<KeyValuePair<string, string>>();
            return new[]
            {
                new KeyValuePair<string, string>("id", blob.Id.ToString()),
                new KeyValuePair<string, string>("rowversion", blob.RowVersion.ToString()),
                new KeyValuePair<string, string>("contenttype", blob.ContentType),
                new KeyValuePair<string, string>("encoding", blob.Encoding),
            };
        }

        /// <summary>
        /// Every key written by BlobHeaderExtractor must be present: a missing key throws
        /// KeyNotFoundException, and a malformed id or row version throws FormatException. The
        /// content is copied into a MemoryStream and then into a byte array, so a blob's full size
        /// is held in memory.
        /// </summary>
        public static Blob BlobReader(bool isAvailable, Dictionary<string, string> headers, Stream content)
        {
            if (!isAvailable)
                return null;
            var entity = new Blob
            {
                Id = Guid.Parse(headers["id"]),
                ContentType = headers["contenttype"],
                Encoding = headers["encoding"],
                RowVersion = ulong.Parse(headers["rowversion"]),
            };
            using (var memoryContentStream = new MemoryStream())
            {
                StreamHelper.CopyUntilEnd(content, memoryContentStream, 0x4000);
                // The chunk is named with the entity's id string, so the id must be parsed before
                // this step.
                entity.BRef = new BlobReferenceChunk(entity.Id.ToString())
                {
                    Content = memoryContentStream.ToArray()
                };
            }
            return entity;
        }

        /// <summary>
        /// There is no null check, so entity and its Content must be non-null. The length must fit
        /// in an int because LongLength is cast down, and the MemoryStream wraps the array without
        /// copying it.
        /// </summary>
        public static Stream BlobContentExtractor(Blob entity, out int contentLength)
        {
            contentLength = (int)entity.Content.LongLength;
            return new MemoryStream(entity.Content);
        }
        #endregion

        #region TemplateDocument
        /// <summary>
        /// Follows the same contract as BlobContentExtractor but reads Document.Content, so entity
        /// and Document must both be non-null.
        /// </summary>
        public static Stream TemplateDocumentContentExtractor(TemplateDocument entity, out int contentLength)
        {
            contentLength = (int)entity.Document.Content.LongLength;
            return new MemoryStream(entity.Document.Content);
        }

        /// <summary>
        /// Type is written by enum name, which TemplateDocumentReader parses back with Enum.Parse.
        /// The templateid and type keys are the only additions to the plain blob header set.
        /// </summary>
        public static KeyValuePair<string, string>[] TemplateDocumenbHeaderExtractor(TemplateDocument entity)
        {
            if (entity == null)
                return Array.Empty<KeyValuePair<string, string>>();
            return new[]
            {
                new KeyValuePair<string, string>("contenttype", entity.ContentType),
                new KeyValuePair<string, string>("id", entity.Id.ToString()),
                new KeyValuePair<string, string>("rowversion", entity.RowVersion.ToString()),
                new KeyValuePair<string, string>("templateid", entity.TemplateId.ToString()),
                new KeyValuePair<string, string>("type", entity.Type.ToString()),
                new KeyValuePair<string, string>("encoding", entity.Encoding),
            };
        }

        public static TemplateDocument TemplateDocumentReader(bool isAvailable, Dictionary<string, string> headers, Stream content)
        {
            if (!isAvailable)
                return null;
            // Enum.Parse is case-sensitive and accepts a member name or a numeric string such as
            // "5", even if no member has that value. An unknown name throws ArgumentException.
            var entity = new TemplateDocument
            {
                ContentType = headers["contenttype"],
                Id = Guid.Parse(headers["id"]),
                RowVersion = ulong.Parse(headers["rowversion"]),
                TemplateId = Guid.Parse(headers["templateid"]),
                Encoding= headers["encoding"],
                Type = (BlobTypeEnum) Enum.Parse(typeof(BlobTypeEnum), headers["type"])
            };
            using (var memoryContentStream = new MemoryStream())
            {
                StreamHelper.CopyUntilEnd(content, memoryContentStream, 0x4000);
                entity.Document = new BlobReferenceChunk(entity.Id.ToString())
                {
                    Content = memoryContentStream.ToArray()
                };
            }
            return entity;
        }
        #endregion

        #region SnippetData

        /// <summary>
        /// Dates, LCID and row version are parsed with InvariantCulture because
        /// SnippetDataHeaderExtractor formats them the same way; parsing with the local culture
        /// could misread the dates.
        /// </summary>
        public static SnippetData SnippetDataReader(bool isAvailable, Dictionary<string, string> headers, Stream content)
        {
            if (!isAvailable)
                return null;

            var result = new SnippetData
            {
                CreatedBy = headers["createdby"],
                CreatedOnUtc = DateTime.Parse(headers["createdonutc"], CultureInfo.InvariantCulture),
                ModifiedBy = headers["modifiedby"],
                ModifiedOnUtc = DateTime.Parse(headers["modifiedonutc"], CultureInfo.InvariantCulture),
                Id = Guid.Parse(headers["id"]),
                LCID = int.Parse(headers["lcid"], CultureInfo.InvariantCulture),
                RowVersion = ulong.Parse(headers["rowversion"], CultureInfo.InvariantCulture),
                SnippetId = Guid.Parse(headers["snippetid"]),
                Type = headers["type"]
            };

            // The main blob is read before the preview blob because both come from the same
            // content stream. Swapping these calls would assign each blob the other's bytes.
            // Both blobs are written into one deflate stream, so one decompressor is shared.
            var isBlobCompressed = headers.TryGetValue("blob.compression", out var blobCompression) && string.Equals(blobCompression, "deflate", StringComparison.OrdinalIgnoreCase);
            // leaveOpen is true, so disposing the decompressor at the end of the block leaves the
            // caller's content stream open. When blob.compression is absent or not deflate,
            // sharedContent is null and the using block disposes nothing.
            using (var sharedContent = isBlobCompressed ? new DeflateStream(content, CompressionMode.Decompress, true) : null)
            {
                var source = (Stream)sharedContent ?? content;
                // The callbacks store each blob's content type and encoding on the result only
                // when that blob's isAvailable header is true.
                result.Blob = ReadBlobReferenceChunk(result.Id, "blob", headers, source, contentType => { result.BlobContentType = contentType; }, encoding => { result.BlobEncoding = encoding; });
                result.PreviewBlob = ReadBlobReferenceChunk(result.Id, "previewblob", headers, source, contentType => { result.PreviewBlobContentType = contentType; }, encoding => { result.PreviewBlobEncoding = encoding; });
            }
            return result;
        }

        /// <summary>
        /// Both blobs are deflate-compressed together into one stream, which matches the "deflate"
        /// compression header that SnippetDataHeaderExtractor writes for each blob. Blob must be
        /// non-null, while PreviewBlob may be null.
        /// </summary>
        public static Stream SnippetDataContentExtractor(SnippetData data, out int contentLength)
        {
            var blobData = data.Blob.Content;
            var previewBlobData = data.PreviewBlob?.Content;
            var result = new MemoryStream();
            // The deflate stream is disposed before the length is read because disposal flushes
            // the final compressed block. leaveOpen keeps result usable afterward.
            using (var deflateStream = new DeflateStream(result, CompressionMode.Compress, true))
            {
                deflateStream.Write(blobData, 0, blobData.Length);
                if (previewBlobData != null)
                {
                    deflateStream.Write(previewBlobData, 0, previewBlobData.Length);
                }
            }
            // Rewinding lets the caller read from the start. contentLength is the compressed size,
            // while the per-blob length headers carry the uncompressed sizes.
            result.Position = 0;
            contentLength = (int)result.Length;
            return result;
        }

        public static KeyValuePair<string, string>[] SnippetDataHeaderExtractor(SnippetData data)
        {
            // Capacity 21 covers the nine entity headers plus the five per blob added by
            // AddBlobHeaders.
            var result = new List<KeyValuePair<string, string>>(21)
            {
                new KeyValuePair<string, string>("createdby", data.CreatedBy),
                new KeyValuePair<string, string>("createdonutc", data.CreatedOnUtc.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("modifiedby", data.ModifiedBy),
                new KeyValuePair<string, string>("modifiedonutc", data.ModifiedOnUtc.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("id", data.Id.ToString()),
                new KeyValuePair<string, string>("lcid", data.LCID.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("rowversion", data.RowVersion.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("snippetid", data.SnippetId.ToString()),
                new KeyValuePair<string, string>("type", data.Type)
            };

            AddBlobHeaders(result, data.Blob, data.BlobContentType, data.BlobEncoding, "blob", "deflate");
            AddBlobHeaders(result, data.PreviewBlob, data.PreviewBlobContentType, data.PreviewBlobEncoding, "previewblob", "deflate");

            return result.ToArray();
        }

        /// <summary>
        /// For a null blob, isAvailable is "False" and the other four values are empty, so
        /// ReadBlobReferenceChunk returns null without reading them. The length is the uncompressed
        /// byte count: a 1000-byte blob gives "1000" whatever its compressed size.
        /// </summary>
        private static void AddBlobHeaders(List<KeyValuePair<string, string>> result, BlobReference blob, string blobContentType, string blobEncoding, string prefix, string blobCompression)
        {
            result.Add(new KeyValuePair<string, string>(prefix + ".isAvailable", (blob?.Content != null).ToString()));
            result.Add(new KeyValuePair<string, string>(prefix + ".length", (blob?.Content?.Length.ToString()) ?? string.Empty));
            result.Add(new KeyValuePair<string, string>(prefix + ".contenttype", blob == null ? string.Empty : blobContentType));
            result.Add(new KeyValuePair<string, string>(prefix + ".encoding", blob == null ? string.Empty : blobEncoding));
            result.Add(new KeyValuePair<string, string>(prefix + ".compression", blob == null ? string.Empty : blobCompression));
        }

        /// <summary>
        /// Reads one blob from the current position of content, so calls must follow the order in
        /// which the blobs were written. A missing header, null or "none" means uncompressed,
        /// "deflate" in any case means compressed, and any other value throws.
        /// </summary>
        private static BlobReference ReadBlobReferenceChunk(Guid syncRootId, string prefix, Dictionary<string, string> headers, Stream content, Action<string> contentType, Action<string> encoding)
        {
            var isAvailable = bool.Parse(headers[prefix + ".isAvailable"]);
            if (!isAvailable)
                return null;

            var blobReference = new BlobReferenceChunk($"{syncRootId}_{prefix}");
            contentType(headers[prefix + ".contenttype"]);
            encoding(headers[prefix + ".encoding"]);

            var isCompressed = false;
            if (headers.TryGetValue(prefix + ".compression", out var compressionHeader))
            {
                switch (compressionHeader?.ToLowerInvariant())
                {
                    case null:
                    case "none":
                        isCompressed = false;
                        break;
                    case "deflate":
                        isCompressed = true;
                        break;
                    default:
                        throw new InvalidOperationException("Unknown blob compression");
                }
            }
            
            // The length header gives this blob's size; exactly that many bytes are read so the
            // following blob starts where this one ends.
            var length = int.Parse(headers[prefix + ".length"]);
            // The stream's initial capacity is the expected size, so a complete read needs no
            // regrowth.
            using (var memoryContentStream = new MemoryStream(length))
            {
                if (isCompressed)
                {
                    memoryContentStream.Position = 0;
                    // A content stream that already decompresses is read directly. Otherwise the
                    // stream is left open so the shared content stream is still usable.
                    using (var compressionStream = content is DeflateStream ? null : new DeflateStream(content, CompressionMode.Decompress, true))
                    {
                        CopyExactly(compressionStream ?? content, memoryContentStream, length);
                    }
                }
                else
                {
                    CopyExactly(content, memoryContentStream, length);
                }
                blobReference.Content = memoryContentStream.ToArray();
            }

            return blobReference;
        }

        /// <summary>
        /// Reads at most count bytes in 16 KB pieces: with full reads, a count of 40000 takes
        /// 16384, 16384 and 7232 bytes. If the source ends early the loop stops and the destination
        /// ends up shorter than count, with no error.
        /// </summary>
        private static void CopyExactly(Stream source, Stream destination, int count)
        {
            var buffer = new byte[0x4000];
            while (count > 0)
            {
                var read = source.Read(buffer, 0, Math.Min(buffer.Length, count));
                if (read == 0)
                    break;
                destination.Write(buffer, 0, read);
                count -= read;
            }
        }

        #endregion
    }
}
