using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Document;

namespace JalneTro.Nestise
{
    /// <summary>
    /// Configuration class for nest/is-e
    /// </summary>
    [DataContract]
    [JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml.CustomXmlPartNamespace(Namespace)]
    [XmlRoot(Namespace = JalneTroNestisePart.Namespace, ElementName = "JalneTroNestisePart")]
    public class JalneTroNestisePart : ICxmlPart
    {
        /// <summary>
        /// Get the path where the nestise file should be saved.
        /// </summary>
        [DataMember]
        public XElement Configuration { get; set; }

        /// <summary>
        /// The name space associated to this custom xml part.
        /// </summary>
        [DataMember]
        public const string Namespace = "http://schema.jalnetro.com/extensions/nestise/1";

        /// <summary>
        /// The name space of custom xml part
        /// </summary>
        /// <returns></returns>
        public string GetNamespace()
        { return Namespace; }
    }
}
