using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined label control.
    /// </summary>
    /// <returns>
    ///     Defined label control
    /// </returns>
    [DesignerCreateCustomDataNode(false)]
    public class Label : BaseControl
    {
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        [DesignerElement]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Content")]
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        ///     Builds the desktop UI element.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>The desktop button element.</returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allNodes, Action<ObserveCallback> observeCallback)
        {
            var text = new System.Windows.Controls.TextBlock();
            text.Text = Content;
            return DecorateBuildedDesktopUIElement(text);
        }

        /// <summary>
        /// Builds the UI element for the designer within the VS Plugin.
        /// </summary>
        /// <returns>
        /// The desktop label element.
        /// </returns>
        public override UIElement BuildDesignerUIElement()
        {
            // Built without a node or callback, so no handlers are attached and the cast always
            // holds.
            var result = (System.Windows.Controls.TextBlock) BuildDesktopUIElement(null, null, null);
            // An empty label would be invisible in the designer, so grey placeholder text is shown
            // there only.
            if (string.IsNullOrEmpty(Content))
            {
                result.Text = "Label";
                result.Foreground = new SolidColorBrush(Colors.LightSlateGray);
            }

            return result;
        }

	    public override string InitialContent => Content;
    }
}
