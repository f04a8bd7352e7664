using NetOffice.OfficeApi;

namespace JalneTro.AddIn.Shared.Binding
{
    /// <summary>
    /// A node of a <see cref="CustomXmlPart"/>, wrapping the Office node.
    /// </summary>
    public class CustomXmlNode
    {
        public CustomXmlNode(CustomXmlPart part, CustomXMLNode officeCustomXmlNode)
        {
            Part = part;
            OfficeCustomXmlNode = officeCustomXmlNode;
        }

        public CustomXmlPart Part { get; }

        public CustomXMLNode OfficeCustomXmlNode { get; }
    }
}
