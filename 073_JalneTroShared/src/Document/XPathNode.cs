/*
 * Defines a data node that carries an XPath expression and a text value. It is built either empty
 * or from an XML element, and ToString writes it back as an XPath element with its attributes and
 * escaped text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class XPathNode : CustomDataNode
    {
        public const string ElementName = "XPath";

        public XPathNode()
        {
            XPath = string.Empty;
            Value = string.Empty;
        }

        public XPathNode(XElement element)
            : base(element)
        {
            // Reads the attribute named by the ElementName constant, with string.Empty passed as
            // the default.
            XPath = element.AttributeCaseIrrelevant<string>(ElementName, string.Empty);

            // XElement.Value joins all descendant text, so any nested markup contributes only its
            // text.
            Value = element.Value;
        }

        [DataMember]
        [XmlAttribute]
        public string XPath { get; set; }

        [DataMember]
        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// Supplies the attribute pairs for this node's serialized form. String values go through
        /// SecurityElement.Escape, so a label like a&amp;b is written as a&amp;amp;b. The XPath
        /// appears as the lowercase "xpath" attribute.
        /// </summary>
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
                new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip)),
                new AttributeToDeserialize("tracked", Tracked),
                new AttributeToDeserialize("xpath", SecurityElement.Escape(XPath))
            };
        }

        public override string ToString()
        {
            var paramString = CreateAttributesDeserializedString();

            // Escaping the value keeps the string loadable as XML, so text like a<b becomes
            // a&lt;b.
            return $"<{ElementName}{paramString}>{SecurityElement.Escape(Value)}</{ElementName}>";
        }

        /// <summary>
        /// The copy keeps only Id and Label; XPath and Value start again as empty strings from the
        /// parameterless constructor.
        /// </summary>
        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            return new XPathNode()
            {
                Id = Id,
                Label = Label,
            };
        }
    }
}
