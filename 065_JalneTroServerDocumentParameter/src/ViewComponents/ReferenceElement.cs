using System.Xml.Serialization;

namespace JalneTro.Server.DocumentParameter.ViewComponents
{
    /// <summary>
    /// Base for configuration elements that may come from a global configuration value. The designer
    /// tags each element of such a value with its key and a group, and collapses the group back into
    /// the placeholder when it saves, so both attributes must survive a serialization round trip.
    /// </summary>
    public abstract class ReferenceElement
    {
        /// <summary>
        /// Key of the global configuration value this element was expanded from.
        /// </summary>
        [XmlAttribute("ReferenceKey")]
        public string ReferenceKey { get; set; }

        /// <summary>
        /// Elements expanded from the same placeholder share this value.
        /// </summary>
        [XmlAttribute("ReferenceGroup")]
        public string ReferenceGroup { get; set; }
    }
}
