/*
 * Defines a choice field that reports itself as hidden and has no label, description, validation
 * message or required flag. Each of these four properties throws NotSupportedException on get and
 * set. Its ShouldSerialize method returns false, so XmlSerializer skips the getter when writing.
 * XML that carries one of these attributes or elements reaches a throwing setter and cannot be
 * deserialized.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    public class HiddenChoice : Choice
    {
        [XmlAttribute]
        public override string Label
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override bool ShouldSerializeLabel()
        {
            return false;
        }

        [XmlElement]
        public override string Description
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override bool ShouldSerializeDescription()
        {
            return false;
        }

        [XmlElement]
        public override string ValidationMessage
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override bool ShouldSerializeValidationMessage()
        {
            return false;
        }

        [XmlAttribute]
        public override bool Required
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override bool ShouldSerializeRequired()
        {
            return false;
        }

        [XmlIgnore]
        public override bool IsHidden => true;
    }
}
