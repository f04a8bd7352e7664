using System;
using System.Collections.Generic;
using System.Windows;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined text block: shows its value, the node's value or what a "Value:" binding gives.
    /// </summary>
    [DesignerCreateCustomDataNode(false)]
    public class TextBlock : BaseValueControl
    {
        /// <summary>
        ///     Builds the text block from defined structure.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     text block control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            if (definedDataNode != null)
            {
                InitialValue = definedDataNode.GetValue();
            }

            var textBlockControl = new System.Windows.Controls.TextBlock
            {
                Text = InitialValue,
                TextWrapping = TextWrapping.Wrap
            };

            return DecorateBuildedDesktopUIElement(textBlockControl);
        }
    }
}
