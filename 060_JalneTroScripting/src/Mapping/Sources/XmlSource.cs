/*
 * Mapping source that treats each key as an XPath expression, evaluated against an XML node or a
 * parsed document.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace JalneTro.Scripting.Mapping.Sources
{
    public class XmlSource : IMappingSource
    {
        private readonly XNode _node;

        public XmlSource(XNode node)
        {
            _node = node;
        }

        public XmlSource(string xmlcontent)
        {
            _node = XDocument.Parse(xmlcontent);
        }

        public bool TryGetValue(string sourceKey, out object value)
        {
            value = null;

            try
            {
                value = _node.XPathEvaluate(sourceKey);

                 // Node-set results are reduced to their first item, so "//item" over three items
                 // yields the first one's text. An empty set gives null and a false return.
                 if(!(value is string) && value is IEnumerable enumerable)
                 {
                     value = enumerable.OfType<object>().FirstOrDefault();
                 }
                switch (value) 
                { 
                    case XAttribute xAttribute:
                        value = xAttribute.Value;
                        break;
                    case XElement xElement:
                        value = xElement.Value;
                        break;
                    case XText xText:
                        value = xText.Value;
                        break;
                    default:
                        // Scalar XPath results (boolean, number as double, string) succeed
                        // unchanged; anything else, such as null, fails.
                        return value is bool || value is double || value is string;
                }

                return true;
            }
            catch (Exception)
            {
                // Invalid XPath and evaluation errors report not-found instead of throwing.
                return false;
            }
        }
    }
}
