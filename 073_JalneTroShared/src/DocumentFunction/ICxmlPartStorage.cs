using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using JalneTro.Shared.Document;

namespace JalneTro.Shared.DocumentFunction
{
    /// <summary>
    /// Typed or raw access to the custom XML parts held by the function arguments, addressed by
    /// namespace.
    /// </summary>
    public interface ICxmlPartStorage
    {
        /// <summary>
        /// Gets a c xml part.
        /// </summary>
        /// <typeparam name="T">Custom xml part class.</typeparam>
        /// <returns> The C xml part from <see cref="IDocumentFunctionArgs"/>.</returns>
        T GetCxml<T>() where T : class, ICxmlPart, new();

        /// <summary>
        /// Updates a c xml part to <see cref="IDocumentFunctionArgs"/>.
        /// </summary>
        /// <typeparam name="T">Custom xml part class.</typeparam>
        /// <param name="customXmlPart">The custom xml part.</param>
        void UpdateCxml<T>(T customXmlPart) where T : ICxmlPart;

        /// <summary>
        /// Updates a c xml part to <see cref="IDocumentFunctionArgs"/>.
        /// </summary>
        /// <param name="ns">The namespace.</param>
        /// <param name="stream">The data stream.</param>
        void UpdateCxml(string ns, MemoryStream stream);

        /// <summary>
        /// Gets the list of available c xml namespaces.
        /// </summary>
        /// <returns>The namespaces.</returns>
        List<string> GetCxmlNamespaces();
    }
}
