using System;
using System.Collections.Generic;
using System.Windows;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined separator: a line across its columns.
    /// </summary>
    [DesignerCreateCustomDataNode(false)]
    public class Separator : BaseControl
    {
        /// <summary>
        ///     Builds the separator line.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     separator control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            return DecorateBuildedDesktopUIElement(new System.Windows.Controls.Separator(), VerticalAlignment.Center);
        }

        public override string InitialContent => null;
    }
}
