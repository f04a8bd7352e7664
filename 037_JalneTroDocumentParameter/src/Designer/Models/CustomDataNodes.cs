/*
 * Defines the data node types the designer keeps in a custom content section, with one subclass
 * per kind of input on a shared abstract base. The base carries the id, lock, read-only, label and
 * value that every node serializes, plus a link to its control that is not persisted.
 * DesignerTrackedCustomDataNode adds a Tracked flag, which the text and date nodes inherit.
 * XmlInclude on the base lets the serializer accept the subtypes wherever the base type is
 * declared. DefaultValue lets the serializer leave out attributes that still hold their default.
 */
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Xml.Serialization;

namespace JalneTro.DocumentParameter.Designer.Models
{
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlInclude(typeof(DesignerTextNode))]
    [XmlInclude(typeof(DesignerCheckBoxNode))]
    [XmlInclude(typeof(DesignerDateTimeNode))]
    [XmlInclude(typeof(DesignerComboBoxNode))]
    [XmlInclude(typeof(DesignerLabelNode))]
    [XmlInclude(typeof(DesignerImageNode))]
    public abstract class DesignerCustomDataNode : DocumentParameterElement
    {
        #region Base Element Properties

        [XmlAttribute]
        [DesignerElement(Order = 0)]
        [DefaultValue(null)]
        public override string Id { get; set; }

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(false)]
        public bool Locked { get; set; }

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(false)]
        public bool ReadOnly { get; set; }

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(null)]
        public string Label { get; set; }

        #endregion

        /// <summary>
        /// Written as the element's text content rather than as an attribute.
        /// </summary>
        [XmlText]
        [DesignerElement(OppositeProperty = "InitialValue")]
        [DefaultValue(null)]
        public string Value { get; set; }

        /// <summary>
        /// Runtime link to the designer control; the serializer ignores it, so it is lost on a
        /// clone or reload.
        /// </summary>
        [XmlIgnore]
        public BaseControl Control { get; set; }

        /// <summary>
        /// Empty on the base; DesignerImageNode does not override it, so image nodes also report an
        /// empty name.
        /// </summary>
        [XmlIgnore]
        public override string Name => "";
    }

    public abstract class DesignerTrackedCustomDataNode : DesignerCustomDataNode
    {
        #region Base Element Properties

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(false)]
        public bool Tracked { get; set; }

        #endregion
    }

    public class DesignerTextNode : DesignerTrackedCustomDataNode
    {
        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(null)]
        public string Regex { get; set; }

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(null)]
        public string ValidationMessage { get; set; }

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(false)]
        public bool Required { get; set; }

        [XmlIgnore]
        public override string Name => "TextBox";
    }

    /// <summary>
    /// XmlRoot applies only when a node is serialized on its own; inside DataNodes the element name
    /// comes from the XmlArrayItem mapping.
    /// </summary>
    [XmlRoot("CheckBoxNode")]
    public class DesignerCheckBoxNode : DesignerCustomDataNode
    {
        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(false)]
        public bool IsChecked { get; set; }

        [XmlAttribute]
        [DesignerElement]
        [DefaultValue(false)]
        public bool IsInputEnabled { get; set; }

        [XmlIgnore]
        public override string Name => "CheckBox";
    }

    [XmlRoot("DateTimeNode")]
    public class DesignerDateTimeNode : DesignerTrackedCustomDataNode
    {
        [DesignerElement]
        [DefaultValue(null)]
        [XmlAttribute(AttributeName = "Format")]
        public string DateFormat { get; set; }

        /// <summary>
        /// DefaultValue is null but the initializer sets a value, so a new node writes this
        /// attribute unless it is set to null.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(null)]
        public string Calendar { get; set; } = "Gregor";

        [XmlIgnore]
        public override string Name => "DatePicker";
    }

    [XmlRoot("LabelNode")]
    public class DesignerLabelNode : DesignerCustomDataNode
    {
        /// <summary>
        /// Not serialized, so label content does not survive a round trip through XML.
        /// </summary>
        [XmlIgnore]
        public string Content { get; set; }

        [XmlIgnore]
        public override string Name => "Label";
    }

    [XmlRoot("ImageNode")]
    public class DesignerImageNode : DesignerCustomDataNode
    {
        [XmlText]
        [DesignerElement]
        [DefaultValue(null)]
        public string ImageBase64 { get; set; }
    }

    [XmlRoot("ComboBoxNode")]
    public class DesignerComboBoxNode : DesignerCustomDataNode
    {
        [XmlAttribute]
        [DefaultValue(null)]
        public string SelectedValue { get; set; }

        public DesignerComboBoxNode()
        {
            // Starts with an empty list, so ListItems is not null on a new node.
            this.ListItems = new List<DesignerComboBoxItem>();
        }

        /// <summary>
        /// Serialized as a ListItems element holding one Item element per entry, each with Key and
        /// Value children.
        /// </summary>
        [XmlArray("ListItems")]
        [XmlArrayItem("Item")]
        public List<DesignerComboBoxItem> ListItems { get; set; }

        [XmlIgnore]
        public override string Name => "ComboBox";

        /// <summary>
        /// The designer combobox item
        /// </summary>
        public class DesignerComboBoxItem
        {
            [XmlElement]
            public DesignerComboBoxItemContent Key { get; set; }

            [XmlElement]
            public DesignerComboBoxItemContent Value { get; set; }
        }

        /// <summary>
        /// The combobox item content.
        /// Supports only string contents
        /// </summary>
        public class DesignerComboBoxItemContent
        {
            /// <summary>
            /// The text is wrapped in a child element named string, so a key of A is written as a
            /// string element holding A inside Key.
            /// </summary>
            [XmlElement("string")]
            public string Content { get; set; }

            /// <summary>
            /// Parameterless constructor that XmlSerializer needs to create instances when reading.
            /// </summary>
            public DesignerComboBoxItemContent()
            {

            }

            public DesignerComboBoxItemContent(string content)
            {
                Content = content;
            }
        }
    }
}
