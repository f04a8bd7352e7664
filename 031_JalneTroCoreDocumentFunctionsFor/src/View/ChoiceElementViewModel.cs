/*
 * Drop-down field view model. It always prepends an empty-value option, labelled by
 * EmptyOptionLabel or the default resource, and keeps SelectedOption and Value in step. Every
 * value that is assigned must be the key of a known option. Validation errors raised for Value are
 * mirrored onto SelectedOption, so a control bound to the selection shows them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Server.CoreDocumentFunctions.Forms.Resources;

namespace JalneTro.CoreDocumentFunctions.Forms.View
{
    public class ChoiceElementViewModel : FieldElementViewModel
    {
        public ChoiceElementViewModel(FormsViewModel mainViewModel, string fieldId, string description, string label, string validationMessage, string value, IEnumerable<Option> options) : base(mainViewModel, fieldId, description, label, validationMessage, value)
        {
            // ToDictionary throws on duplicate option values.
            _allOptionsByValue = options.ToDictionary(o => o.Value);

            // Null SelectedValue was already mapped to the empty string, so it selects the
            // prepended empty option.
            if (!_allOptionsByValue.ContainsKey(value))
            {
                throw new ArgumentException("Invalid value, no such option exists");
            }

            SelectedOption = _allOptionsByValue[value];

            // Whenever Error changes, ErrorChanged copies the current error of Value onto
            // SelectedOption.
            React("Error", ErrorChanged);
        }

        private void ErrorChanged()
        {
            var errorOfValue = this["Value"];
            // The first argument is ignored by the lambda; only the captured error text is
            // recorded for SelectedOption.
            Validate(0, (v) => errorOfValue, nameof(SelectedOption));
            RaisePropertyChanged(nameof(SelectedOption));
        }

        public Option SelectedOption
        {
            get => _selectedOption;
            set
            {
                // Value is pushed only when the selection actually changed, and the Value setter
                // then checks the option key.
                if (RaisePropertyChanged(ref _selectedOption, value))
                {
                    Value = _selectedOption.Value;
                }
            }
        }

        public override object Value
        {
            get => base.Value;
            set
            {
                // The base constructor assigns Value before this class's constructor body fills
                // the dictionary. The null case therefore accepts any value, and the constructor
                // checks it afterwards. The value must be a string, or the cast throws.
                if (!(_allOptionsByValue?.ContainsKey((string)value) ?? true))
                {
                    throw new ArgumentException("Invalid value, no such option exists");
                }
                base.Value = value;
            }
        }

        public IEnumerable<Option> Options => _allOptionsByValue.Values;

        public class Option
        {
            public Option(string displayText, string value)
            {
                DisplayText = displayText ?? throw new ArgumentNullException(nameof(displayText));
                Value = value ?? throw new ArgumentNullException(nameof(value));
            }

            public string DisplayText { get; }

            public string Value { get; }

            public bool IsDefault => string.IsNullOrEmpty(Value);
        }

        internal static ChoiceElementViewModel CreateFromConfig(FormsViewModel viewModel, Choice choice)
        {
            var emptyOptionLabel = choice.EmptyOptionLabel ?? Server.CoreDocumentFunctions.Forms.Resources.Resources.Forms_DefaultChoiceOption;
            var options = new List<Option> { new Option(emptyOptionLabel, string.Empty) };

            foreach (var option in choice.Options)
            {
                // An empty value is reserved for the prepended empty option, so configured options
                // may not use it.
                if (string.IsNullOrEmpty(option.Value))
                {
                    throw new NotSupportedException();
                }

                options.Add(new Option(option.Label, option.Value));
            }

            return new ChoiceElementViewModel(viewModel, choice.Id, choice.Description, choice.Label, choice.ValidationMessage, choice.SelectedValue ?? string.Empty, options);
        }

        private Option _selectedOption;

        private readonly Dictionary<string, Option> _allOptionsByValue;
    }
}
