/*
 * Represents a bookmark node in the custom data layer, built either empty or from a Bookmark XML
 * element. It carries the inherited layout and display values plus an Update flag and a raw
 * Snippets subtree. ToString writes these back as a Bookmark element. CreateNew copies only Id and
 * Label, so Update, layout values and snippets stay at their defaults.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public class BookmarkNode : CustomDataNode
    {
        public const string ElementName = "Bookmark";

        public BookmarkNode()
        {
        }

        public BookmarkNode(XElement element) : base(element)
        {
            // Takes the first Snippets element found at any depth below the bookmark, in document
            // order; it stays null when there is none.
            Snippets = element.XPathSelectElement(".//Snippets");
            Update = element.AttributeCaseIrrelevant("Update", false);
        }

        [DataMember]
        [XmlAttribute]
        public bool Update { get; set; }

        [DataMember]
        public XElement Snippets { get; set; }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // Id, Label and Tooltip pass through SecurityElement.Escape because ToString builds
            // markup by concatenation; an Id of a&b is written as a&amp;b.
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
                new AttributeToDeserialize("update", Update)
            };
        }

        public override string ToString()
        {
            string attributesDeserializedString = CreateAttributesDeserializedString();

            // A null Snippets leaves nothing between the opening and closing Bookmark tags.
            return $"<{ElementName}{attributesDeserializedString}>{Snippets}</{ElementName}>";
        }

		public override CustomDataNode CreateNew(bool isDesignMode)
		{
            var bookmark = new BookmarkNode();
            bookmark.Id = Id;
            bookmark.Label = Label;
            bookmark.Snippets = null;
            return bookmark;
		}
	}
}
