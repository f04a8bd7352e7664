/*
 * Base for text-only elements: the element's XML inner text maps to Text, and nothing is
 * validated.
 */
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements
{
    public abstract class Note : BaseStructuralElement
    {
        [XmlText]
        public string Text { get; set; }
    }
}
