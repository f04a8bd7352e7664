/*
 * Models a single-select field whose selected value must be one of its options. Options are kept
 * in a dictionary keyed by value, and SelectedValue is resolved against it, so assigning a value
 * that no option has throws. A selected value can be assigned before the options exist, for
 * example when the XML attribute is read ahead of the option elements. In that case it is stored
 * and applied once Options is set. ToCustomDataNode turns the field into a combo box node with a
 * leading empty entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JalneTro.Server.CoreDocumentFunctions.Forms.Resources;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    [Serializable]
    public class Choice : BaseField
    {
        [XmlAttribute]
        public string SelectedValue
        {
            // Returns null when nothing is selected, either because the selection was cleared or
            // because the options have not been set yet.
            get => _selectedOption?.Value;

            set
            {
                // Before Options is assigned there is nothing to check against, so the value is
                // kept and the getter returns null until Options applies it.
                if (_optionsByValue == null)
                {
                    _selectedValueFromInitialization = value;

                    return;
                }

                // Null or empty clears the selection instead of being looked up among the options.
                if (string.IsNullOrEmpty(value))
                {
                    _selectedOption = null;

                    return;
                }

                // The lookup uses the exact, case-sensitive value, since the dictionary uses the
                // default string comparer: with options 'a' and 'b', setting 'A' throws.
                if (_optionsByValue.TryGetValue(value, out var option))
                {
                    _selectedOption = option;
                }
                else
                {
                    throw new InvalidOperationException(
                        $"Choice with ID '{Id}' has no option with value '{value}'. Please change {nameof(SelectedValue)} to a value that is available among the options.");
                }
            }
        }

        [XmlAttribute]
        public string EmptyOptionLabel { get; set; }

        [XmlElement(typeof(Option), ElementName = "Option")]
        public Option[] Options
        {
            get
            {
                if (_optionsByValue != null)
                {
                    // Returns a new array built from the dictionary, so replacing entries in the
                    // returned array does not change the stored options.
                    return _optionsByValue.Values.ToArray();
                }

                throw new InvalidOperationException("No Options were defined (_optionsByValue is null)");
            }

            set
            {
                // Null and empty arrays are rejected outright, so once Options has been assigned a
                // Choice never holds an empty option set.
                if (value == null || !value.Any())
                {
                    throw new InvalidOperationException(
                        $"Choice with ID '{Id}' has no options. Choices must always have options. Tried to set {nameof(Options)} to {(value == null ? "null" : "an empty array")} which is not allowed.");
                }

                var optionsWithoutValue = value.Where(x => x.Value == null).ToArray();

                if (optionsWithoutValue.Any())
                {
                    throw new InvalidOperationException(
                        $"Choice with ID '{Id}' has one or more options with no value. Its display {(optionsWithoutValue.Length == 1 ? "text is" : "texts are")} {string.Join(", ", optionsWithoutValue.Select(x => $"'{x.Label}'"))}. Choice options must always have a value."
                    );
                }

                // Example: the values 'a', 'b', 'a' group into 'a' with a count of 2, so the
                // message names 'a'. This check also stops ToDictionary below from throwing on a
                // duplicate key.
                var optionValuesOccurringMultipleTimes = value.
                                                               GroupBy(x => x.Value).
                                                               Where(x => x.Count() > 1).
                                                               Select(x => x.Key).
                                                               ToArray();

                if (optionValuesOccurringMultipleTimes.Any())
                {
                    throw new InvalidOperationException(
                        $"Choice with ID '{Id}' has duplicate values: The following {(optionValuesOccurringMultipleTimes.Length == 1 ? "value occurs" : "values occur")} twice or more: {string.Join(", ", optionValuesOccurringMultipleTimes.Select(x => $"'{x}'"))}. Choice option values must be unique."
                    );
                }

                _optionsByValue = value.ToDictionary(x => x.Value, x => x);

                // Applies a value stored before the options existed. The stored value is cleared
                // only after the setter succeeds, so an unknown value throws here.
                if (_selectedValueFromInitialization != null)
                {
                    SelectedValue = _selectedValueFromInitialization;
                    _selectedValueFromInitialization = null;
                }
            }
        }

        [XmlAttribute]
        public virtual bool Required { get; set; }

        /// <returns>false if <see cref="Required" /> should not be serialized, true otherwise</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Benennungsstile",
            Justification = "XmlSerializer convention.")]
        public virtual bool ShouldSerializeRequired()
        {
            return Required;
        }

        [XmlIgnore]
        public override string ValueAsString
        {
            get => SelectedValue;

            set => SelectedValue = value;
        }

        [XmlIgnore]
        public override bool IsHidden => false;

        public override void SetValue(object value)
        {
            SelectedValue = (string) value;
        }

        public override void Validate(ExecutionResult executionResult)
        {
            base.Validate(executionResult);

            // A mismatch between Required and ValidationMessage produces a warning, not an error.
            if (ShouldSerializeRequired() && Required && string.IsNullOrWhiteSpace(ValidationMessage))
            {
                var message = $"Choice with ID '{Id}' has {nameof(Required)} set to {true} and has no {nameof(ValidationMessage)}.";
                executionResult.AddWarning(message, message);
            }

            if (ShouldSerializeRequired() && !Required && !string.IsNullOrWhiteSpace(ValidationMessage))
            {
                var message = $"Choice with ID '{Id}' has a {nameof(ValidationMessage)} while {nameof(Required)} is not set to {true}.";
                executionResult.AddWarning(message, message);
            }

            if (Options?.Any() != true)
            {
                var message =
                    $"Choice with ID '{Id}' has no options. Choice fields must always have 1 or more options."
                ;

                executionResult.AddError(message, message);
            }

            foreach (var option in Options ?? Enumerable.Empty<Option>())
            {
                // Option values are checked again here because the Options setter rejects only
                // null values, not empty or whitespace ones.
                if (string.IsNullOrWhiteSpace(option.Value))
                {
                    var message =
                        $"Choice with ID '{Id}' has an option with value '{option.Value}'. Option values must not be empty and must not only consist of whitespaces."
                    ;

                    executionResult.AddError(message, message);
                }

                if (string.IsNullOrWhiteSpace(option.Label))
                {
                    var message =
                        $"Choice with ID '{Id}' has an option with label '{option.Label}'. Option labels must not be empty and must not only consist of whitespaces."
                    ;

                    executionResult.AddError(message, message);
                }
            }
        }

        internal override CustomDataNode ToCustomDataNode()
        {
            // Without an EmptyOptionLabel, the label of the leading empty entry comes from the
            // Forms_DefaultChoiceOption resource.
            var emptyOptionLabel = EmptyOptionLabel ?? Forms.Resources.Resources.Forms_DefaultChoiceOption;
            var emptyOption = new KeyValuePair<string, string>(string.Empty, emptyOptionLabel);

            var options = Options.Select(x => new KeyValuePair<string, string>(x.Value, x.Label));

            // Example: the options ('a','Alpha') and ('b','Beta') give the list items ('', empty
            // label), ('a','Alpha'), ('b','Beta'), so the empty entry always comes first.
            IEnumerable<KeyValuePair<string, string>> listItems = new[]
            {
                emptyOption
            }.Concat(options);

            // The node id gets the 'Forms.' prefix through IdWithPrefix, while the selected value
            // is passed through unchanged and is null when nothing is selected.
            var comboboxNode = new ComboBoxNode
            {
                Id = IdWithPrefix,
                SelectedValue = SelectedValue,
                ListItems = new SerializableDictionary<string, string>(listItems)
            };

            return comboboxNode;
        }

        public override object GetRawValue()
        {
            return SelectedValue;
        }

        /// <summary>
        /// Holds a selected value assigned before Options was set; it is null when no value is
        /// waiting.
        /// </summary>
        private string _selectedValueFromInitialization;
        private Option _selectedOption;
        private Dictionary<string, Option> _optionsByValue;
    }
}
