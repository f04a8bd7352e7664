/*
 * Defines a hidden yes/no field that keeps the boolean value and checkbox node of YesNo but has no
 * label, description, validation message or serialized required value. These four properties throw
 * NotSupportedException on get and set, and their ShouldSerialize methods return false.
 * RequiredValue itself can still be set in code but is never written to XML, and XML that carries
 * the attribute fails on the setter.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class HiddenYesNo : YesNo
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

        [XmlAttribute(AttributeName = "RequiredValue")]
        public override string SerializableRequiredValue
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// False here keeps YesNo.Validate from reading the throwing ValidationMessage getter,
        /// since each of its checks tests this method first.
        /// </summary>
        public override bool ShouldSerializeSerializableRequiredValue()
        {
            return false;
        }

        [XmlIgnore]
        public override bool IsHidden => true;
    }
}
