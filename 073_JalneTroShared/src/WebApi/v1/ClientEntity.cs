using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace JalneTro.Shared.WebApi.v1
{
    using System.IO;

    /// <summary>
    /// Delegates that build a typed entity from headers and a stream, or extract an entity's
    /// content and headers again.
    /// </summary>
    public delegate T
        EntityReaderMethod<T>(
            bool isAvailable,
            Dictionary<string, string> headers,
            Stream content);

    /// <summary>
    /// The content length is returned through an out parameter alongside the stream.
    /// </summary>
    public delegate Stream
        EntityExtractContentMethod<T>(T entity, out int contentLength);

    public delegate ICollection<KeyValuePair<string, string>>
        EntityExtractHeaderMethod<T>(T entity);
}
