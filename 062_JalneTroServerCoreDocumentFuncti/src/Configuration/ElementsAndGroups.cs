/*
 * Holds the top-level list of a Forms configuration, where groups and single elements may be mixed
 * in document order; each XmlElement mapping lets the serializer pick the concrete type from the
 * element name.
 */
using System.Xml.Serialization;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    public class ElementsAndGroups
    {
        [XmlElement(typeof(Group))]
        [XmlElement(typeof(HiddenText))]
        [XmlElement(typeof(Text))]
        [XmlElement(typeof(HiddenDate))]
        [XmlElement(typeof(Date))]
        [XmlElement(typeof(HiddenYesNo))]
        [XmlElement(typeof(YesNo))]
        [XmlElement(typeof(HiddenChoice))]
        [XmlElement(typeof(Choice))]
        [XmlElement(typeof(Info))]
        public BaseElementOrGroup[] Children { get; set; }

        public void Validate(ExecutionResult executionResult)
        {
            // A missing Children array is treated as empty, so a configuration with no elements
            // passes this step without errors.
            foreach (var child in Children ?? new BaseElementOrGroup[0])
            {
                child.Validate(executionResult);
            }
        }
    }
}
