using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using JalneTro.DocumentParameter.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined textbox control.
    /// </summary>
    [DesignerCreateCustomDataNode("TextNode")]
    public class TextBox : BaseValueControl
    {
        /// <summary>
        ///     Builds a validating textbox from defined structure; a text node adds its rules (required,
        ///     regex, message) and its multiline rows.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     textbox control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            if (definedDataNode != null)
            {
                InitialValue = definedDataNode.GetValue();
            }

            var textNode = definedDataNode as TextNode;
            var textBoxControl = new ValidationTextBox
            {
                Text = InitialValue,
                Required = textNode?.Required ?? false,
                RegexPattern = textNode?.Regex,
                ValidationMessage = textNode?.ValidationMessage,
                ConfiguredToolTip = definedDataNode?.Tooltip?.NullIfWhiteSpace()
            };

            if (textNode != null && textNode.Multiline)
            {
                textBoxControl.AcceptsReturn = true;
                textBoxControl.TextWrapping = TextWrapping.Wrap;
                textBoxControl.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                textBoxControl.ControlHeight = JalneTro.DocumentParameter.View.DataNodeExtensions.RowHeight * textNode.MultilineRows;
            }

            IsValid = CustomDataNode.IsValidForTextBox(textBoxControl.Required, InitialValue, textBoxControl.RegexPattern);
            textBoxControl.IsValid = IsValid;

            if (observeCallback != null)
            {
                textBoxControl.TextChanged += (sender, isValid) =>
                {
                    IsValid = isValid;
                    observeCallback(new ObserveCallback(Id, textBoxControl.GetPlainOrMaskedResultText(), isValid, OnChange));
                };
            }

            return DecorateBuildedDesktopUIElement(textBoxControl);
        }
    }
}
