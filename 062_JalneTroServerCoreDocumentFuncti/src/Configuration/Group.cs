/*
 * Models an optionally titled set of elements that is validated as a unit. Its Children mappings
 * include no Group type, so groups cannot be nested in XML.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration
{
    [Serializable]
    public class Group : BaseElementOrGroup
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlElement(typeof(HiddenText))]
        [XmlElement(typeof(Text))]
        [XmlElement(typeof(HiddenDate))]
        [XmlElement(typeof(Date))]
        [XmlElement(typeof(HiddenYesNo))]
        [XmlElement(typeof(YesNo))]
        [XmlElement(typeof(HiddenChoice))]
        [XmlElement(typeof(Choice))]
        [XmlElement(typeof(Info))]
        public BaseElement[] Children { get; set; }

        public override void Validate(ExecutionResult executionResult)
        {
            // Children are validated first, so their errors appear before the group's own errors
            // in the result.
            foreach (var child in Children ?? new BaseElementOrGroup[0])
            {
                child.Validate(executionResult);
            }

            // An empty group is an error, even though the child loop above had nothing to
            // validate.
            if (Children == null || !Children.Any())
            {
                var message = "Group with no elements inside was found. Groups must contain elements.";
                executionResult.AddError(message, message);
            }

            // A null title is allowed and means an untitled group. Only an empty or whitespace
            // title, such as '' or '  ', is an error.
            if (Title != null && string.IsNullOrWhiteSpace(Title))
            {
                var message =
                    $"Group with title '{Title}' was found. Groups must either have no title or a title that is not empty and does not only consist of whitespaces.";

                executionResult.AddError(message, message);
            }
        }
    }
}
