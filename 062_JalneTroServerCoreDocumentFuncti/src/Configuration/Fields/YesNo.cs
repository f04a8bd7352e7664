/*
 * Defines a boolean form field that becomes a checkbox output node, with an optional RequiredValue
 * that limits which answer is accepted. The nullable RequiredValue is written through a string
 * proxy as XML Schema boolean text, and the attribute is left out when unset. The value is also
 * exchanged as text through XmlConvert. Validate warns when a required answer has no validation
 * message.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class YesNo : BaseField
    {
        #region Property/-ies

        /// <summary>
        /// Plain bool that defaults to false when the attribute is absent.
        /// </summary>
        [XmlAttribute]
        public bool Value { get; set; }

        /// <summary>
        ///     If not set "yes" or "no" is accepted. Otherwise only the value declared here is accepted.
        /// </summary>
        [XmlIgnore]
        public bool? RequiredValue { get; set; }

        /// <remarks>
        ///     To serialize as intended use <see cref="XmlAttribute.AttributeName" />
        ///     since output should look like "RequiredValue" but can't be serialized directly due to nullable type.
        /// </remarks>
        [XmlAttribute(AttributeName = nameof(RequiredValue))]
        public virtual string SerializableRequiredValue
        {
            // Writes "true" or "false", or null when unset so the attribute is left out.
            get => RequiredValue == null ? null : XmlConvert.ToString(RequiredValue.Value);

            // Null clears the restriction; XmlConvert.ToBoolean accepts true, false, 1 and 0 and
            // throws FormatException for other text.
            set => RequiredValue = value != null ? XmlConvert.ToBoolean(value) : (bool?)null;
        }

        public virtual bool ShouldSerializeSerializableRequiredValue()
        {
            return RequiredValue != null;
        }

        [XmlIgnore]
        public override string ValueAsString
        {
            // Round-trips as true or false text, and the setter uses the same parsing rules as
            // SerializableRequiredValue.
            get => XmlConvert.ToString(Value);
            set => Value = XmlConvert.ToBoolean(value);
        }

        [XmlIgnore]
        public override bool IsHidden => false;
        #endregion

        #region Implementation of IInternalField

        public override void SetValue(object value)
        {
            // Unboxes to bool, so null or a non-bool argument throws.
            Value = (bool)value;
        }

        public override void Validate(ExecutionResult executionResult)
        {
            base.Validate(executionResult);

            // Optional
            if (ShouldSerializeSerializableRequiredValue() && RequiredValue != null && string.IsNullOrWhiteSpace(ValidationMessage))
            {
                // Raised when an answer is demanded but no message explains it; the
                // ShouldSerialize check comes first, so subclasses returning false never read
                // ValidationMessage.
                var message = $"{nameof(YesNo)} with {nameof(Id)} '{Id}' has {nameof(RequiredValue)} set to {RequiredValue} and has no {nameof(ValidationMessage)}.";
                executionResult.AddWarning(message, message);
            }

            // Optional
            if (ShouldSerializeSerializableRequiredValue() && RequiredValue == null && !string.IsNullOrWhiteSpace(ValidationMessage))
            {
                var message = $"{nameof(YesNo)} with {nameof(Id)} '{Id}' has a {nameof(ValidationMessage)} while {nameof(RequiredValue)} is not set.";
                executionResult.AddWarning(message, message);
            }
        }
        internal override CustomDataNode ToCustomDataNode()
        {
            // The box is checked exactly when Value is true; RequiredValue is not part of the
            // node.
            return new CheckBoxNode { Id = IdWithPrefix, IsChecked = Value };
        }

        #endregion

        public override object GetRawValue()
        {
            return Value;
        }
    }
}
