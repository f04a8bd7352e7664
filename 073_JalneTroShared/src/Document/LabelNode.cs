/*
 * Represents a label-only node with no value of its own. The XML constructor only passes the
 * element to the base class, and ToString writes a self-closing Label element whose content is
 * entirely attributes from GetAttributesForDeserialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Linq;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class LabelNode : CustomDataNode
    {
        public const string ElementName = "Label";

        public LabelNode()
        {
        }

        public LabelNode(XElement element)
            : base(element)
        {
        }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // Id, Label and Tooltip are XML-escaped because they are free text; the remaining
            // values are passed as they are.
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
            return $"<Label{result} />";
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            // isDesignMode is ignored; the copy keeps only Id and Label.
            return new LabelNode
            {
                Id = Id,
                Label = Label
            };
        }
    }
}
