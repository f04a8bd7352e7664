using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    /// <summary>
    /// A custom XML store kept in memory and keyed only by the namespace that is supplied, not read
    /// from the XML.
    /// </summary>
    public class InMemoryOpenXmlStore : ICustomXmlStore
    {
        private Dictionary<string, string> _xmlParts = new Dictionary<string, string>();

        public XDocument GetCustomXmlPart(string ns)
        {
            if (!_xmlParts.ContainsKey(ns))
                return null;

            return XDocument.Parse(_xmlParts[ns]);
        }

        /// <summary>
        /// Updates a custom XML part or creates it if it did not exist.
        /// As this Store does not support namespace detection within parts,
        /// the part must be tagged with the namespace by providing the target namespace.
        /// </summary>
        /// <returns>This method returns true if the part already existed and false if a new part was created</returns>
        public bool UpdateOrCreateCustomXmlPart(string ns, Stream content)
        {
            if (string.IsNullOrEmpty(ns))
            {
                throw new ArgumentException("The InMemoryOpenXmlStore does not support reading namespaces from content.", nameof(ns));
            }

            bool alreadyExisted = _xmlParts.ContainsKey(ns);

            StreamReader reader = new StreamReader(content);
            // The reader is not disposed, so the caller's stream stays open. Reading starts from
            // the stream's current position.
            _xmlParts[ns] = reader.ReadToEnd();

            return alreadyExisted;
        }

        public bool HasCustomXmlPart(string ns)
        {
            return _xmlParts.ContainsKey(ns);
        }
    }
}
