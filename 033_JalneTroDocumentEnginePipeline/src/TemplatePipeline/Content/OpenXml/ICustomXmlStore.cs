using System.IO;
using System.Xml.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    /// <summary>
    /// Custom XML parts are addressed by namespace, so one part is assumed per namespace.
    /// </summary>
    public interface ICustomXmlStore
    {
        /// <summary>
        /// Retrieves the custom XML part.
        /// </summary>
        /// <param name="ns">The namespace.</param>
        XDocument GetCustomXmlPart(string ns);

        /// <summary>
        /// Updates the or create custom XML part.
        /// </summary>
        /// <param name="ns">The ns.</param>
        /// <param name="content">The content.</param>
        bool UpdateOrCreateCustomXmlPart(string ns, Stream content);

        /// <summary>
        /// Determines whether [has custom XML part] [the specified namespace].
        /// </summary>
        /// <param name="ns">The namespace.</param>
        /// <returns>
        ///   <c>true</c> if [has custom XML part] [the specified namespace]; otherwise, <c>false</c>.
        /// </returns>
        bool HasCustomXmlPart(string ns);
    }
}
