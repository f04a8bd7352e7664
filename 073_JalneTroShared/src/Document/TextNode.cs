/*
 * Represents a text input field with optional multiline layout and validation settings. The XML
 * constructor reads the text and these settings with defaults, and GetAttributesForDeserialization
 * lists them. ToString writes a Text element with the text in a CDATA section. CreateNew makes an
 * empty copy whose text depends on design mode.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class TextNode : CustomDataNode
    {
        public const string ElementName = "Text";

        public TextNode()
        {
        }

        public TextNode(XElement element)
            : base(element)
        {
            Text = element.Value;
            Multiline = element.AttributeCaseIrrelevant("Multiline", false);
            // The default of 3 rows matches the property initializer, so a node built from XML
            // without the attribute agrees with one built empty.
            MultilineRows = element.AttributeCaseIrrelevant("MultilineRows", 3f);
            // Missing Regex and ValidationMessage attributes are read as empty strings rather than
            // null.
            Regex = element.AttributeCaseIrrelevant("Regex", string.Empty);
            Required = element.AttributeCaseIrrelevant("Required", false);
            ValidationMessage = element.AttributeCaseIrrelevant("ValidationMessage", string.Empty);
        }

        [DataMember]
        [XmlText]
        public string Text { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool Multiline { get; set; }

        [DataMember]
        [XmlAttribute]
        public float MultilineRows { get; set; } = 3f;

        [DataMember]
        [XmlAttribute]
        public string Regex { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool Required { get; set; }

        [DataMember]
        [XmlAttribute]
        public string ValidationMessage { get; set; }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // Free-text values, including the regex pattern and validation message, are
            // XML-escaped, while numbers and flags pass as they are. multilinerows uses the
            // invariant culture, so 2.5 is written as "2.5" and not "2,5" under cultures with a
            // decimal comma.
            return new[]
            {
                new AttributeToDeserialize("id", SecurityElement.Escape(Id)),
                new AttributeToDeserialize("row", Row),
                new AttributeToDeserialize("column", Column),
                new AttributeToDeserialize("columnspan", ColumnSpan),
                new AttributeToDeserialize("multiline", Multiline),
                new AttributeToDeserialize("multilinerows", MultilineRows.ToString(CultureInfo.InvariantCulture)
                    .ToString(CultureInfo.InvariantCulture)),
                new AttributeToDeserialize("locked", Locked),
                new AttributeToDeserialize("label", SecurityElement.Escape(Label)),
                new AttributeToDeserialize("readonly", ReadOnly),
                new AttributeToDeserialize("visible", Visible),
                new AttributeToDeserialize("required", Required),
                new AttributeToDeserialize("regex", SecurityElement.Escape(Regex)),
                new AttributeToDeserialize("validationmessage", SecurityElement.Escape(ValidationMessage)),
                new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip)),
                new AttributeToDeserialize("tracked", Tracked)
            };
        }

        public override string ToString()
        {
            var result = CreateAttributesDeserializedString();
            // Entities are decoded before being put into CDATA, so "&amp;" in Text is written as
            // "&"; text containing "]]>" would break the section.
            return $@"<Text{result}><![CDATA[{WebUtility.HtmlDecode(Text)}]]></Text>";
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // In design mode the copy's text is null; otherwise it is a single space. Only Id and
            // Label are copied, so the multiline and validation settings fall back to their
            // defaults.
            return new TextNode
            {
                Id = this.Id,
                Label = this.Label,
                Text = isDesignMode ? null : " "
            };
        }
    }
}
