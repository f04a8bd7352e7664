using System;
using System.Collections.Generic;
using System.Windows;
using JalneTro.DocumentParameter.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined radio button control. The buttons of one group share the Id and differ by their value.
    /// </summary>
    [DesignerCreateCustomDataNode("TextNode")]
    public class RadioButton : BaseValueControl
    {
        private bool isChecked;

        /// <summary>
        ///     Gets or sets the label.
        /// </summary>
        [DesignerElement]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        /// <summary>
        ///     Builds the radio button; it is checked when the node holds its value, and checking it
        ///     reports its value under the group's Id.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     radio button control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            isChecked = definedDataNode != null && definedDataNode.GetValue() == InitialValue;
            var radioButtonControl = new ValidationRadioButton
            {
                GroupName = Id,
                Text = Label,
                IsChecked = isChecked,
                ToolTip = definedDataNode?.Tooltip?.NullIfWhiteSpace()
            };

            if (observeCallback != null)
            {
                radioButtonControl.Checked += (sender, args) => observeCallback(new ObserveCallback(Id, InitialValue, true, OnChange));
            }

            return DecorateBuildedDesktopUIElement(radioButtonControl);
        }

        /// <summary>
        ///     Only the checked button of a group reports its value.
        /// </summary>
        public override bool ShouldReportInitialValue()
        {
            return isChecked;
        }
    }
}
