/*
 * Holds one row of a view: a bindable list of controls. Each XmlElement attribute maps an element
 * name to a control type, so only these ten control kinds are read into Controls.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.ViewComponents.Controls;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class Row : DocumentParameterElement, IAmBindable
    {
        public Row()
        {
            this.Controls = new List<BaseControl>();
            // Rows cannot be deleted in the designer by default.
            Deletable = false;
        }

        [DesignerElement]
        [XmlAttribute(AttributeName = "Bind")]
        public string Bind { get; set; }

        [XmlElement(typeof(Label))]
        [XmlElement(typeof(TextBox))]
        [XmlElement(typeof(CheckBox))]
        [XmlElement(typeof(DatePicker))]
        [XmlElement(typeof(RadioButton))]
        [XmlElement(typeof(Separator))]
        [XmlElement(typeof(ComboBox))]
        [XmlElement(typeof(TextBlock))]
        [XmlElement(typeof(Image))]
        [XmlElement(typeof(ImagePicker))]
        public List<BaseControl> Controls { get; set; }

        [XmlIgnore]
        public override string Name { get; } = "Row";
    }
}
