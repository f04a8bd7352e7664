using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// The document part for textrules
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "JalneTroFormattingPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroFormattingPart : ICxmlPart
    {
        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroFormattingPart/1";

        /// <summary>
        /// Gets or sets the config.
        /// </summary>
        /// <value>
        /// The config.
        /// </value>
        [DataMember]
        public XElement? Configuration { get; set; }

        /// <inheritdoc />
        public string GetNamespace()
        {
            // Returns the same constant as the XmlRoot and CustomXmlPartNamespace attributes, so
            // lookup and serialization agree.
            return Namespace;
        }
    }
}
