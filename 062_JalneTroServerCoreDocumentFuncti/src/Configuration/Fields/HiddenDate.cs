/*
 * Defines a hidden date field that keeps the fixed or relative value, date calculation and output
 * node of Date but has no label, description, validation message or required flag. These four
 * properties throw NotSupportedException on get and set, and their ShouldSerialize methods return
 * false, so XmlSerializer never calls the getters when writing, while XML carrying them fails on
 * the setter.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class HiddenDate : Date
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

        /// <summary>
        /// Returning false also keeps Date.Validate from reading the throwing Required and
        /// ValidationMessage getters, since it tests this method first.
        /// </summary>
        public override bool ShouldSerializeRequired()
        {
            return false;
        }

        [XmlIgnore]
        public override bool IsHidden => true;
    }
}
