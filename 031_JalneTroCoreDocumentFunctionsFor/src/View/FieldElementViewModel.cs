/*
 * Base view model for a single form field that stores its value and validates against
 * ValidationResult. An error is reported only after the main view model's Initial flag is false.
 * Errors use the field's own message or the default resource text.
 */
using JalneTro.Server.CoreDocumentFunctions.Forms.Resources;

namespace JalneTro.CoreDocumentFunctions.Forms.View
{
    public class FieldElementViewModel : BaseElementViewModel
    {
        public FieldElementViewModel(FormsViewModel mainViewModel, string fieldId, string description, string label, string validationMessage, object value)
        {
            _mainViewModel = mainViewModel;

            // Whenever the main view model's Initial flag changes, the value is revalidated and
            // re-announced, so errors suppressed during initial display appear.
            _mainViewModel.React("Initial", () =>
            {
                Validate(Value, internalValidationMethod, nameof(Value));
                RaisePropertyChanged(nameof(Value));
            });

            FieldId = fieldId;
            Description = description;
            ValidationMessage = validationMessage ?? Server.CoreDocumentFunctions.Forms.Resources.Resources.Forms_DefaultValidationMessage;
            Label = label;

            // Assigned last, so ValidationMessage is already set when the setter runs validation.
            Value = value;
        }

        public bool ValidationResult
        {
            get => _validationResult;
            set
            {
                // Changing the flag revalidates Value immediately, so the error appears or clears
                // without editing the value.
                if (RaisePropertyChanged(ref _validationResult, value))
                {
                    Validate(Value, internalValidationMethod, nameof(Value));
                }
            }
        }

        public virtual object Value
        {
            get => _value;
            set => RaisePropertyChanged(ref _value, value, validation: internalValidationMethod);
        }

        public string FieldId { get; }
        public string Description { get; }
        public string ValidationMessage { get; }
        public string Label { get; }

        private string internalValidationMethod(object val)
        {
            // While the form is in its initial state, no error is shown even if ValidationResult
            // is false.
            if (!_mainViewModel.Initial && !ValidationResult)
            {
                return ValidationMessage;
            }

            return string.Empty;
        }

        private readonly FormsViewModel _mainViewModel;

        private object _value;
        /// <summary>
        /// Starts true, so a new field is valid until told otherwise.
        /// </summary>
        private bool _validationResult = true;
    }
}
