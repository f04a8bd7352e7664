/*
 * A form button with a label, an optional type and a target view. It can be built only for the
 * designer, as a DocumentParameterButton; the desktop build path throws.
 */
using System;
using JalneTro.DocumentParameter.Designer.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using WndUI = System.Windows;
using System.Xml.Serialization;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    public class Button : BaseControl
    {
        [DesignerElement()]
        [XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        /// <summary>
        /// The designer offers only an empty type, "Submit" or "Cancel" here.
        /// </summary>
        [DesignerElement(Values = new object[] { "", "Submit", "Cancel" })]
        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }

        [DesignerElement()]
        [XmlAttribute(AttributeName = "IsDefault")]
        public bool IsDefault { get; set; }

        [DesignerElement()]
        [XmlAttribute(AttributeName = "TargetView")]
        public string TargetView { get; set; }

        public override WndUI.UIElement BuildDesktopUIElement(Shared.Document.CustomDataNode definedDataNode, System.Collections.Generic.IEnumerable<Shared.Document.CustomDataNode> allDataNodes, System.Action<ObserveCallback> observeCallback)
        {
            // Any attempt to build a button for the desktop through this method throws
            // NotImplementedException, so desktop code must handle buttons separately.
            throw new NotImplementedException("Buttons are special and currently unsupported in Rows.");
        }

        public override WndUI.UIElement BuildDesignerUIElement()
        {
            return new DocumentParameterButton(this);
        }

        /// <summary>
        /// The label is used as the button's content.
        /// </summary>
        public override string InitialContent => Label;
    }
}
