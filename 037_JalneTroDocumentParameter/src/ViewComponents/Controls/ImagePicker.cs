using System;
using System.Collections.Generic;
using System.Windows;
using JalneTro.DocumentParameter.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined Image picker.
    /// </summary>
    [DesignerCreateCustomDataNode("ImageNode")]
    public class ImagePicker : BaseImageControl
    {
        private const string ImageExtensions =
            "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";

        /// <summary>
        ///     Builds built-in FilePicker control to pick an image file from local file system.<para/>
        ///     Results will be stored as Base64 string inside the document.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>The image file picker element.</returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            // The current Base64 content is passed in so an already stored image is shown, and a
            // newly picked file arrives as Base64 text.
            var imageFilePicker = new FilePickerTextBox(ImageExtensions, new Base64FileResultStrategy(), InitialContent)
            {
                ToolTip = definedDataNode?.Tooltip?.NullIfWhiteSpace()
            };
            imageFilePicker.ResultChanged += (sender, result) =>
            {
                // Content is updated before the callback so InitialContent already returns the new
                // image when the callback runs.
                Content = result;
                // A picked image is always reported as valid.
                observeCallback?.Invoke(new ObserveCallback(Id, result, true, OnChange));
            };

            return DecorateBuildedDesktopUIElement(imageFilePicker);
        }
    }
}
