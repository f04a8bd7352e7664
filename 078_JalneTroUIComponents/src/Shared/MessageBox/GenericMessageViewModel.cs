/*
 * Holds the state of a generic message dialog: title, text, icon, size limits, and collections of
 * buttons, links and input options filled through chainable Add methods. A button command closes
 * the dialog through Close, which stores Result and raises CloseRequested for whoever hosts the
 * view. Whether a button can execute depends on every option being valid and on the embedded
 * BackgroundTask's running state. For this reason, the constructor and AddOption re-raise
 * CanExecuteChanged on all buttons whenever IsRunning or an option's IsValid changes. Setting
 * GenericMessageBoxDispatcher hands that dispatcher to BackgroundTask for its UI updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using FontAwesome.WPF;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;

// ReSharper disable once CheckNamespace
namespace JalneTro.UI.Components.Shared.MessageBox
{
    public class GenericMessageViewModel<T> : BaseViewModel
    {
        private string _title;
        private string _text;
        private FontAwesomeIcon _fontAwesomeIcon;
        private string _helpText;
        private bool _invokeCallbackDirectly;
        private Brush _iconBrush;
        private GenericMessageButtonLayout _buttonLayout;
        private Dispatcher _genericMessageBoxDispatcher;
        private bool _canCopyMessage = true;
        /// <summary>
        /// Size limits default to 200–768 wide and 150–700 high, and any of them may be set to
        /// null.
        /// </summary>
        private double? _maxWidth = 768;
        private double? _minWidth = 200;
        private double? _maxHeight = 700;
        private double? _minHeight = 150;
        private bool _canBeClosedDirectly = true;

        public ObservableCollection<UiCommand<object>> Buttons { get; } = new ObservableCollection<UiCommand<object>>();

        public ObservableCollection<UiCommand<object>> Links { get; } = new ObservableCollection<UiCommand<object>>();

        public ObservableCollection<GenericMessageBoxOption> Options { get; } = new ObservableCollection<GenericMessageBoxOption>();

        public BackgroundTaskViewModel BackgroundTask { get; } = new BackgroundTaskViewModel();

        public GenericMessageViewModel()
        {
            // The can-execute check reads the field directly, so the CanCopyMessage setter has to
            // raise CanExecuteChanged itself.
            CopyMessageCommand = new DelegateCommand<object>(p => { Clipboard.SetText(_text); }, p => _canCopyMessage);

            // The icon, the spinner flag and every button's enabled state depend on IsRunning, so
            // all of them are refreshed when it changes.
            BackgroundTask.React(nameof(BackgroundTask.IsRunning), () =>
            {
                RaisePropertyChanged(nameof(FontAwesomeIconOrProgressSpinner));
                RaisePropertyChanged(nameof(HasProgressOrIcon));
                Buttons.ForEach(c => { c.RaiseCanExecuteChanged(); });
            });
        }

        internal event Action<bool?> CloseRequested;

        public string Title
        {
            get => _title;
            set => RaisePropertyChanged(ref _title, value);
        }

        public string Text
        {
            get => _text;
            set => RaisePropertyChanged(ref _text, value);
        }

        /// <summary>
        /// Any icon whose underlying enum value is nonzero counts as present.
        /// </summary>
        public bool HasIcon => _fontAwesomeIcon != 0;

        public bool HasProgressOrIcon => HasIcon || BackgroundTask.IsRunning;

        /// <summary>
        /// While the task runs, the spinner glyph replaces the configured icon without overwriting
        /// it, and the icon returns when IsRunning goes false.
        /// </summary>
        public FontAwesomeIcon FontAwesomeIconOrProgressSpinner => BackgroundTask.IsRunning ? FontAwesomeIcon.CircleOutlineNotch : FontAwesomeIcon;

        public FontAwesomeIcon FontAwesomeIcon
        {
            get => _fontAwesomeIcon;
            set
            {
                // The three computed properties derive from this field and are raised after it
                // changes.
                RaisePropertyChanged(ref _fontAwesomeIcon, value);
                RaisePropertyChanged(nameof(HasIcon));
                RaisePropertyChanged(nameof(HasProgressOrIcon));
                RaisePropertyChanged(nameof(FontAwesomeIconOrProgressSpinner));
            }
        }

        public Brush IconBrush
        {
            get => _iconBrush;
            set => RaisePropertyChanged(ref _iconBrush, value);
        }

        public string HelpText
        {
            get => _helpText;
            set
            {
                RaisePropertyChanged(ref _helpText, value);
                RaisePropertyChanged(nameof(HasHelpText));
            }
        }

        public bool InvokeCallbackDirectly
        {
            get => _invokeCallbackDirectly;
            set => RaisePropertyChanged(ref _invokeCallbackDirectly, value);
        }

        // ReSharper disable once UnusedMember.Global
        public bool HasHelpText => !string.IsNullOrWhiteSpace(_helpText);

        public T Result { get; set; }

        public DelegateCommand<object> CopyMessageCommand { get; }

        public bool CanCopyMessage
        {
            get => _canCopyMessage;
            set
            {
                RaisePropertyChanged(ref _canCopyMessage, value);
                CopyMessageCommand.RaiseCanExecuteChanged();
            }
        }

        public GenericMessageButtonLayout ButtonLayout
        {
            get => _buttonLayout;
            set
            {
                RaisePropertyChanged(ref _buttonLayout, value);
                RaisePropertyChanged(nameof(ButtonLayout));
            }
        }

        public Dispatcher CallbackDispatcher { set; get; }

        public double? MaxWidth
        {
            get => _maxWidth;
            set => RaisePropertyChanged(ref _maxWidth, value);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public double? MinWidth
        {
            get => _minWidth;
            set => RaisePropertyChanged(ref _minWidth, value);
        }

        public double? MaxHeight
        {
            get => _maxHeight;
            set => RaisePropertyChanged(ref _maxHeight, value);
        }

        public double? MinHeight
        {
            get => _minHeight;
            set => RaisePropertyChanged(ref _minHeight, value);
        }

        public bool CanBeClosedDirectly
        {
            get => _canBeClosedDirectly;
            set => RaisePropertyChanged(ref _canBeClosedDirectly, value);
        }

        public Dispatcher GenericMessageBoxDispatcher
        {
            get => _genericMessageBoxDispatcher;
            set
            {
                RaisePropertyChanged(ref _genericMessageBoxDispatcher, value);
                // Forwarded so ReportProgress and the completion reset marshal onto the dialog's
                // dispatcher, which must be assigned before the background task starts.
                BackgroundTask.UiDispatcher = value;
            }
        }

        public void Close(bool? dialogResult, T result)
        {
            // Result is assigned before the event fires so handlers closing the window can already
            // read it.
            Result = result;
            CloseRequested?.Invoke(dialogResult);
        }

        // ReSharper disable once UnusedMethodReturnValue.Global
        public GenericMessageViewModel<T> AddButton(string text, T resultObject = default(T), bool isDefaultButton = false, bool isCancelButton = false, FontAwesomeIcon icon = FontAwesomeIcon.None, string tooltip = null, string secondaryText = null, bool isEnabled = true, ImageSource imageSource = null)
        {
            // On execute, a disabled button does nothing, and a cancel button closes regardless of
            // validation. Any other button closes only when every option is valid, and every
            // button passes true as the dialog result. Example: with one invalid text box, an OK
            // button does nothing, while a Cancel button closes with its own resultObject.
            Buttons.Add(new UiCommand<object>(val =>
            {
                if (!isEnabled)
                    return;
                if (isCancelButton || Options.All(o => o.IsValid))
                    Close(true, resultObject);
            }, val =>
                isEnabled && (BackgroundTask.IsRunning ? BackgroundTask.HasCancelableAction && isCancelButton : (isCancelButton || Options.All(o => o.IsValid)))) { Text = text, SecondaryText = secondaryText, ImageSource = imageSource, Icon = icon, ToolTip = tooltip, IsDefault = isDefaultButton, IsCancel = isCancelButton });

            return this;
        }

        // ReSharper disable once UnusedMethodReturnValue.Global
        public GenericMessageViewModel<T> AddLink(string text, string tooltip, object tag, bool requiresValidState,
            bool isEnabled, FontAwesomeIcon icon, Action<object, IEnumerable<GenericMessageBoxOption>> callback)
        {
            // Links never close the dialog; the callback receives the tag and an array snapshot of
            // the options, gated on validity only when requiresValidState is set.
            Links.Add(new UiCommand<object>(val =>
            {
                if (!isEnabled)
                    return;
                if (!requiresValidState || Options.All(o => o.IsValid))
                    callback(tag, Options.ToArray());
            }, val =>
                isEnabled && (!requiresValidState || Options.All(o => o.IsValid))) { Text = text, ToolTip = tooltip, Icon = icon });

            return this;
        }

        public GenericMessageViewModel<T> AddCheckbox(string optionName, string text, bool initialValue, string tooltip, bool isEnabled)
        {
            AddOption(new CheckboxMessageBoxOptions
            {
                Name = optionName,
                Text = text,
                Value = initialValue,
                Tooltip = tooltip,
                IsEnabled = isEnabled
            });

            return this;
        }

        private void AddOption(GenericMessageBoxOption option)
        {
            // Each option's validity change refreshes the Buttons collection's can-execute state
            // before the option is added.
            option.React(nameof(option.IsValid), () =>
            {
                foreach (UiCommand<object> c in Buttons)
                {
                    c.RaiseCanExecuteChanged();
                }
            });

            Options.Add(option);
        }

        public GenericMessageViewModel<T> AddTextBox(string optionName, string label, string initialValue, string watermark, string tooltip, Func<string, string> validation)
        {
            // Validation is assigned before Value in the initializer, so the initial value is set
            // with the validator already in place.
            AddOption(new TextboxMessageBoxOptions
            {
                Name = optionName,
                Label = label,
                Watermark = watermark,
                Tooltip = tooltip,
                Validation = validation,
                Value = initialValue
            });

            return this;
        }

        public GenericMessageViewModel<T> AddDatePicker(string optionName, string label, DateTime? initialValue, string tooltip, Func<DateTime, string> validation)
        {
            AddOption(new DatepickerMessageBoxOptions
            {
                Name = optionName,
                Label = label,
                Tooltip = tooltip,
                Validation = validation,
                Value = initialValue ?? DateTime.Now.Date
            });

            return this;
        }
    }
}
