using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// One extended binding: the content controls tagged with <see cref="Tag"/> are replaced by
    /// the transformation of <see cref="Body"/>.
    /// </summary>
    [DataContract]
    public class ExtendedBindingNode
    {
        /// <summary>
        /// The tag of the content controls this binding fills.
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "tag")]
        public string Tag { get; set; }

        /// <summary>
        /// True for bindings defined by the template itself; false for bindings taken over from
        /// merged templates.
        /// </summary>
        [DataMember]
        [XmlAttribute(AttributeName = "builtIn")]
        public bool BuiltIn { get; set; }

        /// <summary>
        /// The stylesheet body producing the content.
        /// </summary>
        [DataMember]
        public XElement Body { get; set; }
    }
}
