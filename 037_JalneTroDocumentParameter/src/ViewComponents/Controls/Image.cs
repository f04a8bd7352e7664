using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined Image control.
    /// </summary>
    /// <returns>
    ///     Defined Image control
    /// </returns>
    [DesignerCreateCustomDataNode(false)]
    public class Image : BaseImageControl
    {
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        [DesignerElement]
        [System.Xml.Serialization.XmlAttribute("Height")]
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        /// <value>
        /// The alignment.
        /// </value>
        [DesignerElement(Values = new object[] {"left", "right", "center"})]
        [System.Xml.Serialization.XmlAttribute("Alignment")]
        public string Alignment { get; set; }

        /// <summary>
        ///     Builds the desktop UI element.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>The desktop Image element</returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode,
            IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            var image = new System.Windows.Controls.Image();
            // Content must hold Base64 text; invalid or null text throws here before any control
            // is built.
            var value = Convert.FromBase64String(Content);

            // A height of zero or less leaves the image at its natural size.
            if (Height > 0)
            {
                image.Height = Height;
            }

            var bitmap = new BitmapImage();
            // StreamSource must be set between BeginInit and EndInit, and the stream stays open,
            // since the default cache option may read it later.
            bitmap.BeginInit();
            bitmap.StreamSource = new MemoryStream(value);
            bitmap.EndInit();

            image.Source = bitmap;

            // prepare alignment
            var alignment = HorizontalAlignment.Center;
            if (!string.IsNullOrWhiteSpace(Alignment))
            {
                // Matching is case-insensitive; any value other than "left" or "right" centers the
                // image, as does an empty one.
                switch (Alignment.ToLowerInvariant())
                {
                    case "right":
                        alignment = HorizontalAlignment.Right;
                        break;
                    case "left":
                        alignment = HorizontalAlignment.Left;
                        break;
                    default:
                        alignment = HorizontalAlignment.Center;
                        break;
                }
            }

            return DecorateBuildedDesktopUIElement(image, VerticalAlignment.Center, alignment);
        }

		/// <summary>
		/// The image data itself is the initial content; the image takes no user input.
		/// </summary>
		public override string InitialContent => Content;

	}
}
