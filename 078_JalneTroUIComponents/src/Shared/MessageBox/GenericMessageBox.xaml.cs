/*
 * Builds and shows a modal message box whose buttons, links, checkboxes, text and date inputs are
 * collected into a GenericMessageViewModel<T> through chained With... calls. Show hands that view
 * model to GenericMessageBox.ShowDialog, which asks an IDialogHelper to create a GenericMessageBox
 * window bound to it. The window closes through the view model's CloseRequested event, and its
 * Closing handler can veto the close. After the dialog ends, the caller's callback gets the view
 * model's Result and Options, either on the completing thread or through a chosen dispatcher.
 * GetOption then reads a single named option from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using JalneTro.Core.Settings;
using JalneTro.Shared.Utilities;
using JalneTro.Shared.Wpf;
using JalneTro.UI.Components.Infrastructure;
using FontAwesome.WPF;

namespace JalneTro.UI.Components.Shared.MessageBox
{
    /// <summary>
    /// Each configuration method writes to the same view model and returns this, so calls can be
    /// chained and the dialog starts only when a Show method is called.
    /// </summary>
    public class GenericMessageFluentInterface<T>
    {
        private readonly GenericMessageViewModel<T> _viewModel;
        private readonly IDialogHelper _dialogHelper;

        public GenericMessageFluentInterface(GenericMessageViewModel<T> viewModel, IDialogHelper dialogHelper)
        {
            _viewModel = viewModel;
            _dialogHelper = dialogHelper;
        }

        public GenericMessageFluentInterface<T> WithButton(string text, T resultObject, bool isDefault = false, bool isCancel = false, FontAwesomeIcon icon = FontAwesomeIcon.None, string tooltip = null, string secondaryText = null, bool isEnabled = true, ImageSource imageSource = null)
        {
            _viewModel.AddButton(text, resultObject, isDefault, isCancel, icon, tooltip, secondaryText, isEnabled, imageSource);
            return this;
        }

        /// <summary>
        /// The tag is handed to AddLink untyped, and the wrapper casts the first callback argument
        /// back to TTag before it calls the caller's callback.
        /// </summary>
        public GenericMessageFluentInterface<T> WithLink<TTag>(string text, Action<TTag, IEnumerable<GenericMessageBoxOption>> callback, FontAwesomeIcon icon = FontAwesomeIcon.None, string tooltip = null, TTag tag = default, bool requiresValidState = false, bool isEnabled = true)
        {
            _viewModel.AddLink(text, tooltip, tag, requiresValidState, isEnabled, icon, (val, options) =>
            {
                callback((TTag) val, options);
            });
            return this;
        }

        /// <summary>
        /// Passes a null tag and only hands the option list on to the callback.
        /// </summary>
        public GenericMessageFluentInterface<T> WithLink(string text, Action<IEnumerable<GenericMessageBoxOption>> callback, FontAwesomeIcon icon = FontAwesomeIcon.None, string tooltip = null, bool requiresValidState = false, bool isEnabled = true)
        {
            _viewModel.AddLink(text, tooltip, null, requiresValidState, isEnabled, icon, (val, options) =>
            {
                callback(options);
            });
            return this;
        }

        /// <summary>
        /// Passes a null tag and ignores both callback arguments.
        /// </summary>
        public GenericMessageFluentInterface<T> WithLink(string text, Action callback, FontAwesomeIcon icon = FontAwesomeIcon.None, string tooltip = null, bool requiresValidState = false, bool isEnabled = true)
        {
            _viewModel.AddLink(text, tooltip, null, requiresValidState, isEnabled, icon, (val, options) =>
            {
                callback();
            });
            return this;
        }

        public GenericMessageFluentInterface<T> WithCheckBox(string optionName, string text, bool initialValue = false, string tooltip = null,
            bool isEnabled = true)
        {
            _viewModel.AddCheckbox(optionName, text, initialValue, tooltip, isEnabled);
            return this;
        }

        public GenericMessageFluentInterface<T> WithTextInput(string optionName, string label, string initialValue = "", string watermark = "", string tooltip = null,
            Func<string, string> validation = null)
        {
            _viewModel.AddTextBox(optionName, label, initialValue, watermark, tooltip, validation);
            return this;
        }

        public GenericMessageFluentInterface<T> WithDateInput(string optionName, string label, DateTime? initialValue = null, string tooltip = null,
            Func<DateTime, string> validation = null)
        {
            _viewModel.AddDatePicker(optionName, label, initialValue, tooltip, validation);
            return this;
        }

        /// <summary>
        /// Result is what the callback gets once the window has closed, so a value set here is
        /// reported unless something replaces it before closing.
        /// </summary>
        public GenericMessageFluentInterface<T> DefaultResult(T result)
        {
            _viewModel.Result = result;
            return this;
        }

        /// <summary>
        /// With CanBeClosedDirectly false, the Closing handler in ShowDialog cancels any close that
        /// has no DialogResult. Such a window then only closes through CloseRequested, which sets
        /// DialogResult first.
        /// </summary>
        public GenericMessageFluentInterface<T> DisableClosing()
        {
            _viewModel.CanBeClosedDirectly = false;
            return this;
        }

        public GenericMessageFluentInterface<T> ArrangeAsChooser()
        {
            _viewModel.ButtonLayout = GenericMessageButtonLayout.Chooser;
            return this;
        }

        public GenericMessageFluentInterface<T> InvokeCallbackDirectly()
        {
            _viewModel.InvokeCallbackDirectly = true;
            return this;
        }

        /// <summary>
        /// Also turns on InvokeCallbackDirectly. InvokeCallback calls Dispatcher.Invoke, so the
        /// result callback runs synchronously on this dispatcher's thread.
        /// </summary>
        public GenericMessageFluentInterface<T> InvokeCallbackOn(System.Windows.Threading.Dispatcher callbackDispatcher)
        {
            _viewModel.CallbackDispatcher = callbackDispatcher;
            return InvokeCallbackDirectly();
        }

        /// <summary>
        /// The task is started when the window's Loaded event fires. Every close attempt first asks
        /// it to cancel.
        /// </summary>
        public GenericMessageFluentInterface<T> ConfigureBackgroundTask(Action<BackgroundTaskViewModel> progressAction, string initialProgressText, bool canBeCancelled = true)
        {
            _viewModel.BackgroundTask.SetBackgroundAction(progressAction, canBeCancelled, initialProgressText);
            return this;
        }

        public GenericMessageFluentInterface<T> WithMaxWidth(double? maxWidth)
        {
            _viewModel.MaxWidth = maxWidth;
            return this;
        }

        public GenericMessageFluentInterface<T> WithMinWidth(double? minWidth)
        {
            _viewModel.MinWidth = minWidth;
            return this;
        }

        /// <summary>
        /// Writes the same value to both limits, so a width of 400 pins the dialog at 400, and null
        /// clears both limits.
        /// </summary>
        public GenericMessageFluentInterface<T> WithExactWidth(double? width)
        {
            _viewModel.MinWidth = _viewModel.MaxWidth = width;
            return this;
        }

        public GenericMessageFluentInterface<T> WithMaxHeight(double? maxHeight)
        {
            _viewModel.MaxHeight = maxHeight;
            return this;
        }

        public GenericMessageFluentInterface<T> WithMinHeight(double? minHeight)
        {
            _viewModel.MinHeight = minHeight;
            return this;
        }

        /// <summary>
        /// Writes the same value to both limits, so a height of 300 pins the dialog at 300, and
        /// null clears both limits.
        /// </summary>
        public GenericMessageFluentInterface<T> WithExactHeight(double? height)
        {
            _viewModel.MinHeight = _viewModel.MaxHeight = height;
            return this;
        }

        public void Show(Action<T> callback)
        {
            Show((result, options) => callback(result));
        }

        public void Show(Action<T, IEnumerable<GenericMessageBoxOption>> callback)
        {
            GenericMessageBox.ShowDialog(_dialogHelper, _viewModel, callback);
        }

        public void Show()
        {
            GenericMessageBox.ShowDialog(_dialogHelper, _viewModel, null);
        }

        /// <summary>
        /// InvokeCallbackDirectly is set before Show, because ShowDialog reads that flag when it
        /// calls ShowModal. The returned task completes only when the result callback runs.
        /// </summary>
        public Task<(T Result, IEnumerable<GenericMessageBoxOption> Options)> ShowAsync()
        {
            InvokeCallbackDirectly();
            var tcs = new TaskCompletionSource<(T Result, IEnumerable<GenericMessageBoxOption> Options)>();
            Show((result, options) =>
            {
                tcs.SetResult((result, options));
            });
            return tcs.Task;
        }
    }

    public static class GenericMessageBoxEx
    {
        /// <summary>
        /// Takes the first option with a matching name. If none matches it returns default(T), so a
        /// missing checkbox read as bool gives false.
        /// </summary>
        public static T GetOption<T>(this IEnumerable<GenericMessageBoxOption> options, string name)
        {
            var option = options.FirstOrDefault(o => o.Name == name);
            return option == null
                ? default
                : option.GetValue<T>();
        }
    }

    /// <summary>
    /// Base for every input shown in the message box. Name is the key that GetOption looks up, and
    /// each subclass decides in GetValue how its value is converted.
    /// </summary>
    public abstract class GenericMessageBoxOption : BaseViewModel
    {
        private string _name;

        public abstract T GetValue<T>();

        public string Name
        {
            get => _name;
            set => RaisePropertyChanged(ref _name, value, nameof(Name));
        }
    }

    /// <summary>
    /// Interaction logic for GenericMessageBox.xaml
    /// </summary>
    public partial class GenericMessageBox : Window
    {
        /// <summary>
        /// The accent entries are set after InitializeComponent, so they replace any entries with
        /// the same keys loaded from XAML.
        /// </summary>
        public GenericMessageBox()
        {
            InitializeComponent();
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
            Resources["AccentColorBrush"] = new SolidColorBrush(SkinColorDefintions.GetColorForActiveSkin());
        }

        public static GenericMessageFluentInterface<T> ShowDialog<T>(Window owner, string title, string text, FontAwesomeIcon icon = FontAwesomeIcon.None, Brush iconBrush = null, string helpText = null)
        {
            // Picks the first window that reports IsActive and ignores exceptions raised by any
            // single window. If no window is active it falls back to the main window.
            Window GetOwner()
            {
                foreach (Window window in Application.Current.Windows)
                {
                    try
                    {
                        if (window.IsActive)
                        {
                            return window;
                        }
                    }
                    catch
                    {
                    }
                }
                return Application.Current.MainWindow;
            }

            if (owner == null)
            {
                // Application windows may only be touched on the dispatcher thread, so a call from
                // another thread looks up the owner through Dispatcher.Invoke.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    owner = GetOwner();
                }
                else
                {
                    owner = Application.Current.Dispatcher.Invoke<Window>(() => GetOwner());
                }

                // Reached only when there is no active window and no main window.
                if (owner == null)
                {
                    throw new NotSupportedException("The app has no window at all!");
                }
            }
            return ShowDialogInternal<T>(new WpfModalDialogHelper((Or<IntPtr, Window>) owner), title, text, icon, iconBrush, helpText);
        }

        public static GenericMessageFluentInterface<T> ShowDialog<T>(IntPtr owner, string title, string text, FontAwesomeIcon icon = FontAwesomeIcon.None, Brush iconBrush = null, string helpText = null)
        {
            return ShowDialogInternal<T>(new WpfModalDialogHelper((Or<IntPtr, Window>) owner), title, text, icon, iconBrush, helpText);
        }

        public static GenericMessageFluentInterface<T> ShowDialog<T>(IDialogHelper dialogHelper, string title, string text, FontAwesomeIcon icon = FontAwesomeIcon.None, Brush iconBrush = null, string helpText = null)
        {
            return ShowDialogInternal<T>(dialogHelper, title, text, icon, iconBrush, helpText);
        }

        /// <summary>
        /// The icon brush defaults to black when none is given.
        /// </summary>
        private static GenericMessageFluentInterface<T> ShowDialogInternal<T>(IDialogHelper dialogHelper, string title, string text, FontAwesomeIcon icon, Brush iconBrush, string helpText)
        {
            return new GenericMessageFluentInterface<T>(new GenericMessageViewModel<T>
            {
                Text = text,
                Title = title,
                FontAwesomeIcon = icon,
                HelpText = helpText,
                IconBrush = iconBrush ?? Brushes.Black,
            }, dialogHelper);
        }

        /// <param name="dialogHelper">
        /// Used for identifying the parent window.
        /// </param>
        public static void ShowDialog<T>(IDialogHelper dialogHelper, GenericMessageViewModel<T> viewModel, Action<T, IEnumerable<GenericMessageBoxOption>> result)
        {
            // ShowModal receives a factory that builds and wires the window, plus a completion
            // action that delivers the result, along with the InvokeCallbackDirectly flag.
            dialogHelper.ShowModal(() =>
            {
                var window = new GenericMessageBox
                {
                    DataContext = viewModel,
                };

                viewModel.GenericMessageBoxDispatcher = window.Dispatcher;

                window.Loaded += (sender, args) =>
                {
                    viewModel.BackgroundTask?.Start();
                };
                // DialogResult is set before Close, so the Closing handler sees HasValue and lets
                // the window close even when CanBeClosedDirectly is false.
                viewModel.CloseRequested += (value) =>
                {
                    window.DialogResult = value;
                    window.Close();
                };
                window.Closing += (sender, args) =>
                {
                    // The background task is asked first. If it refuses to cancel, the close is
                    // blocked whatever DialogResult holds.
                    if (!viewModel.BackgroundTask.RequestCancelling())
                    {
                        args.Cancel = true;
                        return;
                    }

                    if (!window.DialogResult.HasValue && !viewModel.CanBeClosedDirectly)
                    {
                        args.Cancel = true;
                    }
                };
                return window;
            }, (dialogResult) =>
            {
                // result may be null, as with the parameterless Show, and then nothing is invoked.
                void InvokeResult() => result?.Invoke(viewModel.Result, viewModel.Options);

                InvokeCallback(viewModel, InvokeResult);
            }, viewModel.InvokeCallbackDirectly);
        }

        /// <summary>
        /// With a CallbackDispatcher the call is marshalled to its thread and waits for it to
        /// finish. Otherwise the method runs on whatever thread the completion action runs on.
        /// </summary>
        private static void InvokeCallback<T>(GenericMessageViewModel<T> viewModel, Action method)
        {
            if (viewModel.CallbackDispatcher != null)
            {
                viewModel.CallbackDispatcher.Invoke(method);
            }
            else
            {
                method();
            }
        }
    }
}
