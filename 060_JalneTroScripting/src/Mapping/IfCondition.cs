/*
 * An If element as read from XML: its raw condition text plus the mapping elements nested inside
 * it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Scripting.Mapping
{
    public class IfCondition : MappingElement
    {
        public string Condition { get; set; }

        [XmlElement("Map")]
        public List<MappingElement> Maps { get; set; } = new List<MappingElement>();
    }
}
