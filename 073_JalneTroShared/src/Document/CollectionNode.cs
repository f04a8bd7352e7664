/*
 * Holds a repeating list of entries, each entry being a set of child data nodes, parsed from a
 * Collection element whose child elements each form one entry. The XElement constructor hands each
 * grandchild element to CustomDataNode.ConvertFrom, so any node type the factory knows can appear
 * inside an entry. ToString writes the same two-level structure back with one tag per line.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class CollectionNode : CustomDataNode
    {
        public const string ElementNodeName = "Element";
        public const string ElementName = "Collection";

        [DataMember]
        [XmlElement(CollectionNode.ElementNodeName)]
        public List<CollectionNodeElement> Elements = new List<CollectionNodeElement>();

        public CollectionNode()
        {
        }

        public CollectionNode(XElement xElement) : base(xElement)
        {
            // Only element children count; text and comments between entries are skipped, and each
            // child element becomes an entry whatever its name.
            foreach (XNode node in xElement.Nodes())
            {
                XElement elementNode = node as XElement;
                if (elementNode != null)
                {
                    CollectionNodeElement cne = new CollectionNodeElement();
                    foreach (XNode elementNodeNode in elementNode.Nodes())
                    {
                        var childNode = elementNodeNode as XElement;
                        if (childNode != null)
                        {
                            var customDataNode = CustomDataNode.ConvertFrom(childNode);
                            if (customDataNode != null)
                            {
                                cne.DataNodes.Add(customDataNode);
                            }
                        }
                    }

                    this.Elements.Add(cne);
                }
            }

            // The base constructor defaults a missing Label and Tooltip to an empty string; here
            // that empty string is turned into null.
            this.Label = Label == string.Empty ? null : Label;
            this.Tooltip = Tooltip == string.Empty ? null : Tooltip;
            // The collection node is hidden regardless of any visible attribute in the source
            // element.
            this.Visible = false;
        }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // Only the id is written as an attribute, so row, column, label and the other shared
            // settings are not carried through ToString.
            return new[]
                   {
                       new AttributeToDeserialize("id", SecurityElement.Escape(Id))
                   };
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string attributesStr = CreateAttributesDeserializedString();

            sb.AppendLine($"<{CollectionNode.ElementName}{attributesStr}>");
            foreach (var listItem in this.Elements)
            {
                sb.AppendLine($"<{CollectionNode.ElementNodeName}>");
                foreach (var child in listItem.DataNodes)
                {
                    sb.AppendLine(child.ToString());
                }

                sb.AppendLine($"</{CollectionNode.ElementNodeName}>");
            }

            sb.AppendLine($"</{CollectionNode.ElementName}>");

            return sb.ToString();
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // The copy has the Id but no entries.
            return new CollectionNode
                   {
                       Id = Id,
                   };
        }
    }

    [DataContract]
    public class CollectionNodeElement
    {
        [DataMember]
        [XmlElement("CustomDataNode")]
        public List<CustomDataNode> DataNodes = new List<CustomDataNode>();
    }
}
