/*
 * Defines a hidden text field that keeps the string value and text output node of Text but has no
 * label, description, validation message, required flag or multi-line setting. Each of these five
 * properties throws NotSupportedException on get and set, and its ShouldSerialize method returns
 * false, so XmlSerializer skips the getter when writing and XML carrying one of them fails on the
 * setter.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class HiddenText : Text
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
        /// Returning false keeps Text.Validate from reaching the throwing Required and
        /// ValidationMessage getters, because each of its checks tests this method first.
        /// </summary>
        public override bool ShouldSerializeRequired()
        {
            return false;
        }

        [XmlAttribute]
        public override bool MultiLine
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps the throwing MultiLine getter from being called during serialization.
        /// </summary>
        public override bool ShouldSerializeMultiLine()
        {
            return false;
        }


        [XmlIgnore]
        public override bool IsHidden => true;
    }
}
