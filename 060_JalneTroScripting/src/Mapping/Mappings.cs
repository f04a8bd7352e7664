/*
 * Reads a mapping definition from XML into a tree of MappingElement objects. The root element's
 * Type attribute is kept, and its child elements become Map entries (SingleMapping) or If entries
 * (IfCondition, whose own children are parsed recursively). The string and XmlElement overloads
 * both convert to XElement first.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Scripting.Infrastructure;

namespace JalneTro.Scripting.Mapping
{
    public class Mappings
    {
        [XmlAttribute("Type")]
        public string Type { get; set; }

        [XmlElement("Map")]
        public List<MappingElement> Maps { get; set; } = new List<MappingElement>();

        public static Mappings ParseMapping(XElement element)
        {
            // A missing element yields null rather than an empty mapping, which is what GetMapping
            // returns when no Mapping child exists.
            if (element == null)
            {
                return null;
            }
            var mapping = new Mappings {Type = element.Attribute("Type")?.Value};
            ParseChildren(element, mapping.Maps);
            return mapping;
        }

        private static void ParseChildren(XElement element, List<MappingElement> target)
        {
            
            foreach (var child in element.Elements())
            {
                // Children named after the parent plus a dot, such as If.Condition under If, are
                // property elements rather than mappings and are skipped.
                if (!child.Name.LocalName.StartsWith(element.Name.LocalName + "."))
                {
                    var parsedElement = ParseElement(child);
                    target.Add(parsedElement);
                }
            }
        }

        private static MappingElement ParseElement(XElement mappingElement)
        {
            switch (mappingElement.Name.LocalName)
            {
                case "Map":
                    // All five properties are read as raw text; When and SourceExpression are
                    // parsed as JavaScript later, in ParsedMapping.
                    return new SingleMapping()
                    {
                        Source = mappingElement.ReadProperty("Source", out _),
                        SourceExpression = mappingElement.ReadProperty("SourceExpression", out _),
                        SourceValue = mappingElement.ReadProperty("SourceValue", out _),
                        Target = mappingElement.ReadProperty("Target", out _),
                        When =  mappingElement.ReadProperty("When", out _)
                    };
                case "If":
                    var ifcond = new IfCondition();
                    ifcond.Condition = mappingElement.ReadProperty("Condition", out _);
                    ParseChildren(mappingElement, ifcond.Maps);
                    return ifcond;
                // Any other element name stops parsing with an exception.
                default:
                    throw new System.NotSupportedException();
            }
        }

        public static Mappings ParseMapping(string xml)
        {
            return ParseMapping(XElement.Parse(xml));
        }

        public static Mappings ParseMapping(XmlElement element)
        {
            return ParseMapping(XElement.Parse(element.OuterXml));
        }
    }
}
