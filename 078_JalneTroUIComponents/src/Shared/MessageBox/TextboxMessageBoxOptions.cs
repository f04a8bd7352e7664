/*
 * Text-entry option for the generic message dialog with label, watermark, tooltip and a validator
 * applied to Value; GetValue converts the entered string to the requested type.
 */
using System;

// ReSharper disable once CheckNamespace
namespace JalneTro.UI.Components.Shared.MessageBox
{
    public class TextboxMessageBoxOptions : GenericMessageBoxOption
    {
        private string _label;
        private string _watermark;
        private string _value;
        private string _tooltip;
        private Func<string, string> _validation;

        public string Label
        {
            get => _label;
            set => RaisePropertyChanged(ref _label, value);
        }

        public string Watermark
        {
            get => _watermark;
            set => RaisePropertyChanged(ref _watermark, value);
        }

        public string Value
        {
            get => _value;
            // The validator passed here is whatever Validation holds at the moment of the set, so
            // changing Validation later does not re-run it.
            set => RaisePropertyChanged(ref _value, value, nameof(Value), _validation);
        }

        public string Tooltip
        {
            get => _tooltip;
            set => RaisePropertyChanged(ref _tooltip, value);
        }

        public Func<string, string> Validation
        {
            get => _validation;
            set => RaisePropertyChanged(ref _validation, value);
        }

        public override T GetValue<T>()
        {
            // Conversion uses Convert.ChangeType with the current culture. For example, "42"
            // requested as int gives 42, while a null Value requested as int throws
            // InvalidCastException.
            return (T)Convert.ChangeType(Value, typeof(T));
        }
    }
}
