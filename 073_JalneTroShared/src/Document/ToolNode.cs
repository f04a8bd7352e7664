/*
 * Represents a tool node whose text is read from the element content and written back in a CDATA
 * section after HTML entity decoding; Value is an alias for Text.
 */
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class ToolNode : CustomDataNode
    {
        public const string ElementName = "Tool";

        public ToolNode()
        {
        }

        public ToolNode(XElement element)
            : base(element)
        {
            Text = element.Value;
        }

        /// <summary>
        /// Text has no DataMember attribute, so the DataContract serializer leaves it out, while
        /// XmlSerializer writes it as element text.
        /// </summary>
        [XmlText]
        public string Text { get; set; }

        [XmlIgnore]
        public string Value
        {
            get => Text;
            set => Text = value;
        }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            return new[]
            {
                new AttributeToDeserialize("id", SecurityElement.Escape(Id)),
                new AttributeToDeserialize("row", Row),
                new AttributeToDeserialize("column", Column),
                new AttributeToDeserialize("columnspan", ColumnSpan),
                new AttributeToDeserialize("locked", Locked),
                new AttributeToDeserialize("label", SecurityElement.Escape(Label)),
                new AttributeToDeserialize("readonly", ReadOnly),
                new AttributeToDeserialize("visible", Visible),
                new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip))
            };
        }

        public override string ToString()
        {
            var result = CreateAttributesDeserializedString();
            // HtmlDecode turns entities such as &lt; back into characters before wrapping, as
            // TextNode does.
            return $@"<Tool{result}><![CDATA[{WebUtility.HtmlDecode(Text)}]]></Tool>";
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // Design mode gives the copy null text, otherwise a single space; only Id and Label
            // are copied.
            return new ToolNode()
            {
                Id = this.Id,
                Label = this.Label,
                Text = isDesignMode ? null : " "
            };
        }
    }
}
