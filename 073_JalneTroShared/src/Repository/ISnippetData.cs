/*
 * One localized payload of a snippet, whose bytes are read asynchronously.
 */
namespace JalneTro.Shared.Repository
{
    using JalneTro.Shared.Enum;
    using System;
    using System.Threading.Tasks;

    public interface ISnippetData
    {
        int LCID { get; }

        SnippetType Type { get; }

        /// <summary>
        /// Names the encoding of the blob returned by GetBlobBinaryDataAsync.
        /// </summary>
        string BlobEncoding { get; }

        Guid SnippetId { get; }

        Task<byte[]> GetBlobBinaryDataAsync();
    }
}
