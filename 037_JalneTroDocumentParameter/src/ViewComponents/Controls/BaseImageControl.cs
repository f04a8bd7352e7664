/*
 * Base for image controls. The image source is stored as the element's XML text, and the designer
 * offers a file picker limited to the listed image extensions, linked to ImageBase64.
 */
using JalneTro.DocumentParameter.Designer.Elements;
using System.Xml.Serialization;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    public abstract class BaseImageControl : BaseValueControl
    {
        [XmlText]
        [DesignerElement(FilePicker = true, ExtensionFilter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png", OppositeProperty = "ImageBase64")]
        public string Content { get; set; }
    }
}
