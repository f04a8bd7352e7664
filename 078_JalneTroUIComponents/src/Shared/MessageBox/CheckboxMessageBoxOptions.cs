/*
 * Holds the state of one checkbox shown in a generic message box: its caption, checked value,
 * tooltip and enabled flag. Each setter goes through RaisePropertyChanged so bound views follow
 * the changes, and GetValue reads the checked value back.
 */
using System;

namespace JalneTro.UI.Components.Shared.MessageBox
{
    public class CheckboxMessageBoxOptions : GenericMessageBoxOption
    {
        private string _text;
        private bool _value;
        private string _tooltip;
        private bool _isEnabled;

        public string Text
        {
            get => _text;
            set => RaisePropertyChanged(ref _text, value, nameof(Text));
        }

        public bool Value
        {
            get => _value;
            set => RaisePropertyChanged(ref _value, value, nameof(Value));
        }

        public string Tooltip
        {
            get => _tooltip;
            set => RaisePropertyChanged(ref _tooltip, value, nameof(Tooltip));
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => RaisePropertyChanged(ref _isEnabled, value, nameof(IsEnabled));
        }

        /// <summary>
        /// Converts the bool with Convert.ChangeType, so GetValue&lt;bool&gt;() gives the value as
        /// is, GetValue&lt;string&gt;() gives "True" or "False" and GetValue&lt;int&gt;() gives 1
        /// or 0.
        /// </summary>
        public override T GetValue<T>()
        {
            return (T) Convert.ChangeType(Value, typeof(T));
        }
    }
}
