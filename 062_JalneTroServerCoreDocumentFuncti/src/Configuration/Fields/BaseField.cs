/*
 * Abstract base for the input fields of a Forms page. It carries the XML-bound Id, label,
 * description and validation message, declares the value accessors that subclasses implement, and
 * checks its own Id and label. Subclasses can override the ShouldSerialize methods to drop a
 * property from XML output, and Validate then skips the label warning for them as well.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public abstract class BaseField : BaseElement
    {
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Gets the <see cref="Id"/> of this field with the constant <see cref="CustomDataNodeIdPrefix"/> prepended.
        /// </summary>
        [XmlIgnore]
        public string IdWithPrefix => CustomDataNodeIdPrefix + Id;

        [XmlAttribute]
        public virtual string Label { get; set; }

        /// <returns>false if <see cref="Label" /> should not be serialized, true otherwise</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile",
            Justification = "XmlSerializer convention.")]
        public virtual bool ShouldSerializeLabel()
        {
            // XmlSerializer calls a public ShouldSerializeX method to decide whether to write X,
            // and the base version always writes it.
            return true;
        }

        [XmlElement]
        public virtual string Description { get; set; }

        /// <returns>false if <see cref="Description" /> should not be serialized, true otherwise</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile",
            Justification = "XmlSerializer convention.")]
        public virtual bool ShouldSerializeDescription()
        {
            return true;
        }

        [XmlElement]
        public virtual string ValidationMessage { get; set; }

        /// <returns>false if <see cref="ValidationMessage" /> should not be serialized, true otherwise</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile",
            Justification = "XmlSerializer convention.")]
        public virtual bool ShouldSerializeValidationMessage()
        {
            return true;
        }

        [XmlIgnore]
        public abstract string ValueAsString { get; set; }

        [XmlIgnore]
        public abstract bool IsHidden { get; }

        public virtual void SetStringValue(string value)
        {
            // The base version only routes through the ValueAsString setter, so each subclass
            // applies its own string handling.
            ValueAsString = value;
        }

        public override void Validate(ExecutionResult executionResult)
        {
            // A null Id is reported and the regex check is skipped, because Regex.IsMatch throws
            // on a null input.
            if (Id == null)
            {
                var message =
                    $"{this.GetType().Name} field without ID was detected which is invalid.";

                executionResult.AddError(message, message);
            }
            else
            {
                // Example: 'Customer.Name1' passes, while '1abc', 'a..b' and 'a.' fail, because
                // every dot-separated part must be non-empty and start with a letter.
                if (!Regex.IsMatch(Id, IdValidationRegex))
                {
                    var message =
                        $"IDs of Forms fields must only contain letters (a-z, A-Z), numbers (0-9) and dots (.) which separate words that start with a letter. Invalid Id: {Id}, Regex to which it is tested: {IdValidationRegex}";

                    executionResult.AddError(message, message);
                }
            }

            // A blank label is only a warning, not an error, and it is not checked at all when a
            // subclass suppresses label serialization.
            if (ShouldSerializeLabel() && string.IsNullOrWhiteSpace(Label))
            {
                var message =
                    $"{this.GetType().Name} with ID {Id} has '{Label}' as label. Forms field should always have a label which does not consist only of whitespaces.";

                executionResult.AddWarning(message, message);
            }
        }

        public abstract void SetValue(object value);

        public abstract object GetRawValue();

        internal abstract CustomDataNode ToCustomDataNode();

        /// <summary>
        /// IdWithPrefix prepends this, so the Id 'Customer.Name' becomes 'Forms.Customer.Name' in
        /// the custom data node.
        /// </summary>
        internal const string CustomDataNodeIdPrefix = "Forms.";
        public const string IdValidationRegex = @"^[a-zA-Z][a-zA-Z0-9]*(\.[a-zA-Z][a-zA-Z0-9]*)*$";
    }
}
