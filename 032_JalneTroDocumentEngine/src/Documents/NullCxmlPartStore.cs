using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Document;
using System.Collections.Generic;
using System.IO;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>Diverts the store messages to /dev/null</summary>
    public class NullCxmlPartStore : ICxmlPartStorage
    {
        /// <summary>Gets or sets the document data.</summary>
        public byte[] DocumentData { get; set; }

        /// <summary>Gets the cxml from /dev/null</summary>
        /// <typeparam name="T"></typeparam>
        public T GetCxml<T>()
            where T : class, ICxmlPart, new()
        {
            // Always a fresh default part, so callers see an empty part instead of null.
            return new T();
        }

        /// <summary>Updates the cxml to /dev/null</summary>
        /// <param name="customXmlPart">The custom XML part.</param>
        /// <typeparam name="T"></typeparam>
        public void UpdateCxml<T>(T customXmlPart)
            where T : ICxmlPart
        {
        }

        /// <summary> Updates the cxml</summary>
        /// <param name="ns">Namespace.</param>
        /// <param name="stream">The stream.</param>
        public void UpdateCxml(string ns, MemoryStream stream)
        {
        }

        /// <summary>Gets all namespaces which could be found in the custom document parts</summary>
        public List<string> GetCxmlNamespaces()
        {
            // A new empty list on every call, so callers may modify it without affecting later
            // calls.
            return new List<string>();
        }
    }
}
