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
    ///     Defined checkbox control.
    /// </summary>
    [DesignerCreateCustomDataNode("CheckBoxNode")]
    public class CheckBox : BaseValueControl
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        public CheckBox()
        {
            // Starts as "False" so an unbound check box reads as unchecked and parses back to
            // false.
            InitialValue = false.ToString();
        }

        /// <summary>
        ///     Gets or sets the label.
        /// </summary>
        /// <value>
        ///     The label.
        /// </value>
        [DesignerElement]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        /// <summary>
        ///     Gets or sets the default value.
        /// </summary>
        /// <value>
        ///     The default value.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Value")]
        [DesignerElement(OverrideType = typeof(bool), Visible = true, OppositeProperty = "Value")]
        public override string InitialValue { get; set; }
        
        /// <summary>
        ///     Builds checkbox control from defined structure.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     checkbox control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            if(definedDataNode != null)
            {
                // The stored node value always replaces the definition default, even when the node
                // value is empty.
                InitialValue = definedDataNode.GetValue();
            }

            // Any text that is not "True" or "False" (case-insensitive) leaves the box unchecked;
            // the parse result itself is not used.
            var result = bool.TryParse(InitialValue, out var isChecked);
            var checkBoxControl = new ValidationCheckBox
            {
                IsChecked = isChecked,
                Text = Label,
                ToolTip = definedDataNode?.Tooltip?.NullIfWhiteSpace()
            };

            // A check box may be backed by either node type; any other node, or no node, makes it
            // optional.
            var required = (definedDataNode is CheckBoxNode checkbox && checkbox.Required) ||
                           (definedDataNode is TextNode textNode && textNode.Required);

            // A required box is valid only while checked; an optional box is always valid.
            IsValid = isChecked || !required;

            checkBoxControl.SetIsValid(IsValid);

            if (observeCallback != null)
            {
                checkBoxControl.Checked += (sender, args) =>
                {
                    // Validity is recomputed from the live state because the user may have toggled
                    // the box since build time.
                    var isValid = checkBoxControl.IsChecked.GetValueOrDefault() || !required;
                    // IsChecked.ToString() yields "True" or "False", the same form the initial
                    // value is parsed from.
                    observeCallback(new ObserveCallback(Id, checkBoxControl.IsChecked.ToString(), isValid,
                        OnChange));
                    checkBoxControl.SetIsValid(isValid);
                };
                checkBoxControl.Unchecked += (sender, args) =>
                {
                    var isValid = checkBoxControl.IsChecked.GetValueOrDefault() || !required;
                    observeCallback(new ObserveCallback(Id, checkBoxControl.IsChecked.ToString(), isValid,
                        OnChange));
                    checkBoxControl.SetIsValid(isValid);
                };
            }

            // Handlers are attached only when a callback exists, so a designer preview never
            // reports changes.
            return DecorateBuildedDesktopUIElement(checkBoxControl);
        }
    }
}
