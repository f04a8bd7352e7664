/*
 * Holds the state of one date input shown in a generic message box: label, chosen date, tooltip
 * and an optional validation function. A caller reads the date back through GetValue.
 */
using System;

namespace JalneTro.UI.Components.Shared.MessageBox
{
    public class DatepickerMessageBoxOptions : GenericMessageBoxOption
    {
        private string _label;
        private DateTime _value;
        private string _tooltip;
        private Func<DateTime, string> _validation;

        public string Label
        {
            get => _label;
            set => RaisePropertyChanged(ref _label, value, nameof(Label));
        }

        public DateTime Value
        {
            get => _value;
            // The current Validation delegate is passed along with each date change. It is a
            // Func<DateTime, string>, so a rule here takes the date and returns a string.
            set => RaisePropertyChanged(ref _value, value, nameof(Value), Validation);
        }

        public string Tooltip
        {
            get => _tooltip;
            set => RaisePropertyChanged(ref _tooltip, value, nameof(Tooltip));
        }

        public Func<DateTime, string> Validation
        {
            get => _validation;
            set => RaisePropertyChanged(ref _validation, value, nameof(Validation));
        }

        /// <summary>
        /// Convert.ChangeType returns the DateTime unchanged for GetValue&lt;DateTime&gt;() and a
        /// culture-formatted date text for GetValue&lt;string&gt;().
        /// </summary>
        public override T GetValue<T>()
        {
            return (T) Convert.ChangeType(Value, typeof(T));
        }
    }
}
