/*
 * Defines a plain text form field whose string value is kept in an XML attribute and passed on
 * unchanged as a text output node. Required and MultiLine are virtual, with ShouldSerialize
 * methods that write them only when true, so hidden variants can disable them. Validate adds
 * warnings when the required flag and the validation message disagree.
 */
using System;
using System.Xml.Serialization;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class Text : BaseField
    {
        #region Property/-ies

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public virtual bool Required { get; set; }
        /// <summary>
        /// False values are left out of the XML; overrides can suppress the attribute entirely.
        /// </summary>
        public virtual bool ShouldSerializeRequired()
        {
            return Required;
        }

        /// <remarks>
        /// <para><seealso cref="ShouldSerializeMultiLine"/></para>
        /// </remarks>
        [XmlAttribute]
        public virtual bool MultiLine { get; set; }
        public virtual bool ShouldSerializeMultiLine()
        {
            return MultiLine;
        }

        [XmlIgnore]
        public override string ValueAsString
        {
            // No conversion: the string is the value itself, null included.
            get => Value;
            set => Value = value;
        }

        [XmlIgnore]
        public override bool IsHidden => false;

        #endregion

        #region Implementation of IInternalField

        public override void SetValue(object value)
        {
            // Throws InvalidCastException for non-string input; null is stored as null.
            Value = (string)value;
        }

        public override void Validate(ExecutionResult executionResult)
        {
            base.Validate(executionResult);

            // Optional
            if (ShouldSerializeRequired() && Required && string.IsNullOrWhiteSpace(ValidationMessage))
            {
                // ShouldSerializeRequired is tested first, so overrides returning false skip
                // reading Required and ValidationMessage.
                var message = $"{nameof(Text)} with {nameof(Id)} '{Id}' has {nameof(Required)} set to {true} and has no {nameof(ValidationMessage)}.";
                executionResult.AddWarning(message, message);
            }

            // Optional
            if (ShouldSerializeRequired() && !Required && !string.IsNullOrWhiteSpace(ValidationMessage))
            {
                var message = $"{nameof(Text)} with {nameof(Id)} '{Id}' has a {nameof(ValidationMessage)} while {nameof(Required)} is not set to {true}.";
                executionResult.AddWarning(message, message);
            }
        }

        internal override CustomDataNode ToCustomDataNode()
        {
            return new TextNode { Id = IdWithPrefix, Text = ValueAsString };
        }

        #endregion

        public override object GetRawValue()
        {
            return Value;
        }
    }
}
