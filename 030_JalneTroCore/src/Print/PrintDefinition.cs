using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using JalneTro.Shared.Document;

namespace JalneTro.Core.Print
{
    /// <summary>
    /// How a document is printed: the paper and tray of each of its sections.
    /// </summary>
    [DataContract]
    public class PrintDefinition
    {
        public PrintDefinition()
        {
            Sections = new List<PrintSection>();
        }

        [DataMember]
        public List<PrintSection> Sections { get; set; }

        /// <summary>
        /// One letter per recipient.
        /// </summary>
        [DataMember]
        public bool MultiLetter { get; set; }
    }

    /// <summary>
    /// The print definition stored in the document as custom XML part.
    /// </summary>
    [DataContract]
    [XmlRoot(Namespace = SharedNamespaces.PrintDefinitionPartNamespace, ElementName = "JalneTroPrintDefinitionPart")]
    public class JalneTroPrintDefinitionPart : ICxmlPart
    {
        [DataMember]
        public PrintDefinition PrintDefinition { get; set; }

        public string GetNamespace()
        {
            return SharedNamespaces.PrintDefinitionPartNamespace;
        }
    }
}
