/*
 * Reads a named property from an XML element, either as an attribute or as a child element named
 * element-name dot property in the element's own namespace.
 */
using System.Xml.Linq;

namespace JalneTro.Scripting.Infrastructure
{
    public static class XElementExtensions
    {
        public static string ReadProperty(this XElement element, string property, out XObject xObject)
        {
            XName att = XName.Get(element.Name.LocalName + "."+property, element.Name.NamespaceName);
            var xAtt = element.Attribute(property);
            var xEle = element.Element(att);
            // The attribute wins when both forms exist; when neither does, the return value and
            // xObject are both null.
            if (xAtt != null)
            {
                xObject = xAtt;
                return xAtt.Value;
            }
            if (xEle != null)
            {
                xObject = xEle;
                return xEle.Value;
            }
            xObject = null;
            return null;
        }
    }
}
