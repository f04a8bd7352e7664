using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// Part containing data structure of 2.4 extended bindings
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "JalneTroExtendedBindingPart", Namespace = Namespace)]
    [CustomXmlPartNamespace(Namespace)]
    public class JalneTroExtendedBindingPart : ICxmlPart
    {
        /// <summary>
        /// The namespace used in the xml document
        /// </summary>
        [DataMember]
        public new const string Namespace = "http://schema.jalnetro.com/JalneTroExtendedBindingPart/1";

        /// <summary>
        /// Initializes a new instance of the <see cref="JalneTroExtendedBindingPart"/> class.
        /// </summary>
        public JalneTroExtendedBindingPart()
        {
            // Starts with an empty list so bindings can be added without a null check.
            this.ExtendedBindings = new List<ExtendedBindingNode>();
        }

        /// <summary>
        /// The XmlElement holding the stylesheet
        /// </summary>
        [DataMember]
        public XElement? StyleSheet { get; set; }

        /// <summary>
        /// The extended binding nodes
        /// </summary>
        [DataMember]
        public List<ExtendedBindingNode> ExtendedBindings { get; set; }

        /// <inheritdoc />
        public string GetNamespace()
        {
            // Returns the namespace constant that the part attributes also use.
            return Namespace;
        }
    }
}
