/*
 * Holds a raw text value that is read from an element's text and written back inside a CDATA
 * section, with only its id as attribute.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [Serializable]
    [DataContract]
    public class RawTextNode : CustomDataNode
    {
        public const string ElementName = "RawText";
        private string value;

        public RawTextNode()
        {
        }

        public RawTextNode(XElement element)
            : base(element)
        {
            this.Value = element.Value;
            // An empty label or tooltip from the element becomes null, and Visible is forced off
            // after the base constructor has run.
            this.Label = Label == string.Empty ? null : Label;
            this.Tooltip = Tooltip == string.Empty ? null : Tooltip;
            this.Visible = false;
        }

        [DataMember]
        [XmlText]
        public string Value
        {
            get => this.value;
            set => this.value = value;
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // The copy has an empty Value and leaves Id and Label unset; isDesignMode is ignored.
            return new RawTextNode()
            {
                Value = ""
            };
        }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            return new[]
            {
                new AttributeToDeserialize("id", SecurityElement.Escape(Id))
            };
        }

        public override string ToString()
        {
            var result = CreateAttributesDeserializedString();
            // Value goes into the CDATA section unchanged, and a null Value yields an empty
            // section.
            return $"<RawText{result}><![CDATA[" + Value + "]]></RawText>";
        }
    }
}
