/*
 * Holds a labelled, positioned group of data nodes that is read from and written as a NodeGroup
 * element. The XElement constructor reads only the group's own attributes, while
 * CustomContentSection.AddDataNodeGroup fills DataNodes from the child elements. ToString writes
 * the attributes and each node's text back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class CustomDataNodeGroup
    {
        public const string ElementName = "NodeGroup";

        [DataMember]
        [XmlElement("CustomDataNode")]
        public List<CustomDataNode> DataNodes = new List<CustomDataNode>();

        public CustomDataNodeGroup()
        {
            // Matches the XElement constructor, where a missing visible attribute also means
            // visible.
            Visible = true;
        }

        public CustomDataNodeGroup(XElement element)
        {
            // Attribute names are matched exactly in lowercase; Convert.ToInt32 and
            // Convert.ToBoolean throw FormatException on text such as "two" or "yes", while a
            // missing visible attribute means visible.
            var idAttr = element.Attribute("id");
            Id = idAttr != null ? idAttr.Value : string.Empty;
            var labelAttr = element.Attribute("label");
            Label = labelAttr != null ? labelAttr.Value : string.Empty;
            var rowAttr = element.Attribute("row");
            Row = rowAttr != null ? Convert.ToInt32(rowAttr.Value) : 0;
            var columnAttr = element.Attribute("column");
            Column = columnAttr != null ? Convert.ToInt32(columnAttr.Value) : 0;
            var columnspanAttr = element.Attribute("columnspan");
            ColumnSpan = columnspanAttr != null ? Convert.ToInt32(columnspanAttr.Value) : 0;
            var visibleAttr = element.Attribute("visible");
            Visible = visibleAttr == null || Convert.ToBoolean(visibleAttr.Value);
        }

        [DataMember]
        [XmlAttribute]
        public string Id { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Label { get; set; }

        [DataMember]
        [XmlAttribute]
        public int Row { get; set; }

        [DataMember]
        [XmlAttribute]
        public int Column { get; set; }

        [DataMember]
        [XmlAttribute]
        public int ColumnSpan { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool Visible { get; set; }

        public override string ToString()
        {
            StringBuilder serializedNodeGroup = new StringBuilder();
            // Every attribute is written here even when zero or empty, and Visible appears as
            // "True" or "False", which Convert.ToBoolean reads back.
            serializedNodeGroup.AppendLine($"<{ElementName} id=\"{System.Security.SecurityElement.Escape(Id)}\" row=\"{Row}\" column=\"{Column}\" columnspan=\"{ColumnSpan}\" label=\"{System.Security.SecurityElement.Escape(Label)}\" visible=\"{Visible}\">");
            foreach (var node in DataNodes)
            {
                serializedNodeGroup.AppendLine(node.ToString());
            }
            serializedNodeGroup.AppendLine("</NodeGroup>");
            return serializedNodeGroup.ToString();
        }
    }
}
