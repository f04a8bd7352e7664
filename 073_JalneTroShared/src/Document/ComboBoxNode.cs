/*
 * Models a drop-down field whose options are value/display-text pairs stored in ListItems and
 * whose current choice is SelectedValue. The XElement constructor reads the settings from
 * attributes and one option from each child element. ToString writes the node back as a ComboBox
 * element with a listItem child per option. A combo box with no options serializes to an empty
 * string, so it disappears from any section or group output that embeds it.
 */
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    [XmlInclude(typeof(SerializableDictionary<string, string>))]
    public class ComboBoxNode : CustomDataNode
    {
        public const string ElementName = "ComboBox";

        public ComboBoxNode()
        {
            ListItems = new SerializableDictionary<string, string>();
        }

        public ComboBoxNode(XElement element) : base(element)
        {
            SelectedValue = element.AttributeCaseIrrelevant<string>("SelectedValue", null);
            IsSearchEnabled = element.AttributeCaseIrrelevant("IsSearchEnabled", false);
            IsEditable = element.AttributeCaseIrrelevant("IsEditable", false);
            ListItems = new SerializableDictionary<string, string>();

            foreach (XElement elementChild in element.Elements())
            {
                // Each child element yields one option regardless of its element name; the Value
                // attribute becomes the dictionary key and DisplayText the shown text.
                string listItemValue = elementChild.AttributeCaseIrrelevant<string>("Value", null);
                string listItemDisplayText = elementChild.AttributeCaseIrrelevant<string>("DisplayText", null);

                // An empty display text is replaced by a single space, so an option written with
                // DisplayText="" is kept with the text " ".
                if (listItemDisplayText == string.Empty)
                {
                    listItemDisplayText = " ";
                }
                ListItems.Add(listItemValue, listItemDisplayText);
            }
        }

        [DataMember]
        public SerializableDictionary<string, string> ListItems { get; set; }

        [DataMember]
        [XmlAttribute]
        public string SelectedValue { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool IsSearchEnabled { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool IsEditable { get; set; }

        protected override IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization()
        {
            // SelectedValue is encoded with WebUtility.HtmlEncode while the other strings use
            // SecurityElement.Escape; both turn quotes, ampersands and angle brackets into
            // entities so the value fits inside a quoted attribute.
            return new[]
                   {
                       new AttributeToDeserialize("id", SecurityElement.Escape(Id)),
                       new AttributeToDeserialize("row", Row),
                       new AttributeToDeserialize("column", Column),
                       new AttributeToDeserialize("columnspan", ColumnSpan),
                       new AttributeToDeserialize("selectedValue", WebUtility.HtmlEncode(SelectedValue)),
                       new AttributeToDeserialize("isSearchEnabled", IsSearchEnabled),
                       new AttributeToDeserialize("isEditable", IsEditable),
                       new AttributeToDeserialize("locked", Locked),
                       new AttributeToDeserialize("label", SecurityElement.Escape(Label)),
                       new AttributeToDeserialize("readonly", ReadOnly),
                       new AttributeToDeserialize("visible", Visible),
                       new AttributeToDeserialize("tooltip", SecurityElement.Escape(Tooltip)),
                       new AttributeToDeserialize("tracked", Tracked)
                   };
        }

        public override string ToString()
        {
            // Without options nothing is written, not even the selected value or the flags.
            if (ListItems != null && ListItems.Count > 0)
            {
                // Turning a null selection into "" changes the node itself, and makes
                // selectedValue="" appear in the output, because the default check treats an empty
                // selectedValue as a real value instead of omitting it.
                SelectedValue = SelectedValue ?? string.Empty;
                StringBuilder sb = new StringBuilder();
                
                string attributesStr = CreateAttributesDeserializedString();

                sb.Append("<" + ElementName + attributesStr + ">" + Environment.NewLine);
                
                // Options are written in dictionary enumeration order, each on its own line, with
                // display text and value escaped.
                ListItems.ToList().ForEach(x => sb.Append($"<listItem displayText=\"{SecurityElement.Escape(x.Value)}\" value=\"{SecurityElement.Escape(x.Key)}\" />" + Environment.NewLine));
                
                sb.Append("</" + ElementName + ">");
                return sb.ToString();
            }

            return string.Empty;
        }

        public override CustomDataNode CreateNew(bool isDesignMode)
        {
            return new ComboBoxNode
                   {
                       Id = Id,
                       Label = Label
                   };
        }
    }
}
