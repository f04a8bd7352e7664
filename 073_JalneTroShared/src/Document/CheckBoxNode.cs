/*
 * Represents a checkbox field that is read from a CheckBox XML element and written back to one.
 * The checked state is kept as the element's text and the other settings as attributes. The
 * XElement constructor lets the base constructor fill the shared fields before reading its own.
 * ToString emits the attributes that differ from their defaults, followed by the lowercase state.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class CheckBoxNode : CustomDataNode
    {
        public const string ElementName = "CheckBox";

        public CheckBoxNode()
        {
            IsChecked = false;
        }

        public CheckBoxNode(XElement element) : base(element)
        {
            // Any casing of "true" counts as checked; any other text, including "1" or an empty
            // element, leaves the box unchecked.
            IsChecked = element.Value.ToLower() == "true";
            IsInputEnabled = element.AttributeCaseIrrelevant("IsInputEnabled", false);
            Required = element.AttributeCaseIrrelevant("Required", false);
        }

        [DataMember]
        [XmlAttribute]
        public bool IsChecked { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool IsInputEnabled { get; set; }
        
        [DataMember]
        [XmlAttribute]
        public bool Required { get; set; }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // Pairs equal to their default are dropped on output, so an optional box at row 0
            // writes only what changed; Required true appears as Required="True".
            return new []
            {
                new AttributeToDeserialize("id", SecurityElement.Escape(Id)),
                new AttributeToDeserialize("row", Row),
                new AttributeToDeserialize("column", Column),
                new AttributeToDeserialize("columnspan", ColumnSpan),
                new AttributeToDeserialize("isinputenabled", IsInputEnabled),
                new AttributeToDeserialize("locked", Locked),
                new AttributeToDeserialize("label", SecurityElement.Escape(Label)),
                new AttributeToDeserialize("readonly", ReadOnly),
                new AttributeToDeserialize("visible", Visible),
                new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip)),
                new AttributeToDeserialize("tracked", Tracked),
                new AttributeToDeserialize("Required", Required)
            };
        }

        public override string ToString()
        {
            string attributesStr = CreateAttributesDeserializedString();

            return $"<CheckBox{attributesStr}>{IsChecked.ToString().ToLower()}</CheckBox>";
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // Only Id and Label carry over, so the new box is unchecked and optional.
            return new CheckBoxNode
            {
                Id = Id,
                Label = Label
            };
        }
    }
}
