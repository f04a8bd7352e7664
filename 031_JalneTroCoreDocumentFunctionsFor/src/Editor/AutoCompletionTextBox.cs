namespace JalneTro.CoreDocumentFunctions.Forms.Editor
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using FontAwesome.WPF;
    using JalneTro.UI.Components.Infrastructure;

    public class AutoCompletionTextBox : Control
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty CurrentCompletionListProperty =
            DependencyProperty.Register(nameof(CurrentCompletionList), typeof(IList<AutoCompletionEntry>),
                typeof(AutoCompletionTextBox));

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty SelectedCompletionEntryIndexProperty =
            DependencyProperty.Register(nameof(SelectedCompletionEntryIndex), typeof(int),
                typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty AutoCompletionCommandProperty =
            DependencyProperty.Register(nameof(AutoCompletionCommand), typeof(ICommand), typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty OnCompletionCommandProperty =
            DependencyProperty.Register(nameof(OnCompletionCommand), typeof(ICommand), typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty CompletionItemTemplateProperty =
            DependencyProperty.Register(nameof(CompletionItemTemplate), typeof(DataTemplate),
                typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty DescriptionTemplateProperty =
            DependencyProperty.Register(nameof(DescriptionTemplate), typeof(DataTemplate), typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty CompletionItemTemplateSelectorProperty =
            DependencyProperty.Register(nameof(CompletionItemTemplateSelector), typeof(DataTemplateSelector),
                typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty DescriptionTemplateSelectorProperty =
            DependencyProperty.Register(nameof(DescriptionTemplateSelector), typeof(DataTemplateSelector),
                typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(AutoCompletionTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty LeftIconProperty =
            DependencyProperty.Register(nameof(LeftIcon), typeof(FontAwesomeIcon), typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register(nameof(AcceptsReturn),
            typeof(bool), typeof(AutoCompletionTextBox), new PropertyMetadata(false, AcceptsReturn_Changed));

        public static readonly DependencyProperty ToolTipContentProperty =
            DependencyProperty.Register(nameof(ToolTipContent), typeof(object), typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty ToolTipTemplateProperty =
            DependencyProperty.Register(nameof(ToolTipTemplate), typeof(DataTemplate), typeof(AutoCompletionTextBox));

        public static readonly DependencyProperty ToolTipTemplateSelectorProperty =
            DependencyProperty.Register(nameof(ToolTipTemplateSelector), typeof(DataTemplateSelector),
                typeof(AutoCompletionTextBox));

        private TextBox _textBox;
        private Popup _popUp;
        private ListBox _completionListBox;
        private CancellationTokenSource _currentCompletionCancellationToken;
        private string _currentSearchText;

        private static void AcceptsReturn_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = ((AutoCompletionTextBox)d)._textBox;
            if (textBox != null) textBox.AcceptsReturn = (bool)e.NewValue;
        }

        static AutoCompletionTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompletionTextBox),
                new FrameworkPropertyMetadata(typeof(AutoCompletionTextBox)));
            FocusableProperty.OverrideMetadata(typeof(AutoCompletionTextBox), new FrameworkPropertyMetadata(false));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textBox = (TextBox)Template.FindName("PART_TextBox", this);
            _popUp = (Popup)Template.FindName("PART_AutoCompletionPopup", this);
            _completionListBox = (ListBox)Template.FindName("PART_CompletionList", this);

            _textBox.AcceptsReturn = AcceptsReturn;

            _popUp.LostKeyboardFocus += _popUp_LostKeyboardFocus;
            _textBox.LostKeyboardFocus += _textBox_LostKeyboardFocus;
            _textBox.PreviewKeyUp += _textBox_PreviewKeyUp;
            _textBox.PreviewKeyDown += _textBox_PreviewKeyDown;
            _completionListBox.MouseDoubleClick += _completionListBox_MouseDoubleClick;
        }

        private void _completionListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            InsertCurrentCompletion();
        }

        private void _popUp_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!_textBox.IsKeyboardFocusWithin && !ReferenceEquals(e.NewFocus, _textBox)) _popUp.IsOpen = false;
        }

        private void _textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var handled = true;

            switch (e.Key)
            {
                case Key.Escape:
                    _popUp.IsOpen = false;
                    break;
                case Key.Down:
                    if (CurrentCompletionList != null)
                        SelectedCompletionEntryIndex = System.Math.Min(SelectedCompletionEntryIndex + 1,
                            CurrentCompletionList.Count - 1);
                    break;
                case Key.Up:
                    if (CurrentCompletionList != null)
                        SelectedCompletionEntryIndex = System.Math.Max(SelectedCompletionEntryIndex - 1, 0);
                    break;
                case Key.Subtract:
                case Key.OemMinus:

                    if (sender is TextBox textBox)
                    {
                        var index = textBox.SelectionStart + 1;
                        textBox.Text = textBox.Text.Insert(textBox.SelectionStart, "-");
                        textBox.SelectionStart = index;
                    }

                    break;
                case Key.Add:
                case Key.OemPlus:

                    if (sender is TextBox textBox2)
                    {
                        var index = textBox2.SelectionStart + 1;
                        textBox2.Text = textBox2.Text.Insert(textBox2.SelectionStart, "+");
                        textBox2.SelectionStart = index;
                    }

                    break;
                default:
                    handled = false;
                    break;
            }

            e.Handled = handled;
        }

        private void InsertCurrentCompletion()
        {
            if (SelectedCompletionEntryIndex >= 0 && CurrentCompletionList != null &&
                SelectedCompletionEntryIndex < CurrentCompletionList.Count)
            {
                var currentCompletionEntry = CurrentCompletionList[SelectedCompletionEntryIndex];
                _currentSearchText = null;
                this.SetCurrentValue(TextProperty, currentCompletionEntry.TextToInsert);

                var onCompletion = OnCompletionCommand;

                if (onCompletion != null && onCompletion.CanExecute(currentCompletionEntry))
                    onCompletion.Execute(currentCompletionEntry);
            }

            _popUp.IsOpen = false;
        }

        private void _textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var newSearchText = Text;

            if (!string.IsNullOrWhiteSpace(newSearchText) && !string.Equals(newSearchText, _currentSearchText))
            {
                _currentSearchText = newSearchText;
                _currentCompletionCancellationToken?.Cancel();
                _currentCompletionCancellationToken = new CancellationTokenSource();

                _popUp.IsOpen = true;

                var autoCompletionCommand = AutoCompletionCommand;

                var autoCompletionQuery = new AutoCompletionQueryArgs(Text, _currentCompletionCancellationToken.Token);

                Task.Run(() => GatherAutoCompletionAsync(autoCompletionCommand, autoCompletionQuery));
            }
            else if (string.IsNullOrWhiteSpace(newSearchText))
            {
                _popUp.IsOpen = false;
            }
            else if (e.Key == Key.Return)
            {
                InsertCurrentCompletion();
                e.Handled = true;
            }
        }

        private async Task GatherAutoCompletionAsync(ICommand autoCompletionCommand,
            AutoCompletionQueryArgs query)
        {
            if (autoCompletionCommand?.CanExecute(query) ?? false)
                if (autoCompletionCommand is IAsyncCommand asyncCommand)
                    await asyncCommand.ExecuteAsync(query);
                else
                    autoCompletionCommand.Execute(query);

            await Dispatcher.InvokeAsync(() =>
            {
                if (!query.CancellationToken.IsCancellationRequested)
                {
                    if (query.AutoCompletionEntries?.Any() ?? false)
                        CurrentCompletionList = query.AutoCompletionEntries;
                    else
                        _popUp.IsOpen = false;
                }
            }, System.Windows.Threading.DispatcherPriority.Normal, query.CancellationToken);
        }

        private void _textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!_popUp.IsKeyboardFocusWithin && !ReferenceEquals(e.NewFocus, _popUp)) _popUp.IsOpen = false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IList<AutoCompletionEntry> CurrentCompletionList
        {
            get => (IList<AutoCompletionEntry>)GetValue(CurrentCompletionListProperty);
            set => SetValue(CurrentCompletionListProperty, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int SelectedCompletionEntryIndex
        {
            get => (int)GetValue(SelectedCompletionEntryIndexProperty);
            set => SetValue(SelectedCompletionEntryIndexProperty, value);
        }

        public ICommand AutoCompletionCommand
        {
            get => (ICommand)GetValue(AutoCompletionCommandProperty);
            set => SetValue(AutoCompletionCommandProperty, value);
        }

        public ICommand OnCompletionCommand
        {
            get => (ICommand)GetValue(OnCompletionCommandProperty);
            set => SetValue(OnCompletionCommandProperty, value);
        }

        public DataTemplate CompletionItemTemplate
        {
            get => (DataTemplate)GetValue(CompletionItemTemplateProperty);
            set => SetValue(CompletionItemTemplateProperty, value);
        }

        public DataTemplate DescriptionTemplate
        {
            get => (DataTemplate)GetValue(DescriptionTemplateProperty);
            set => SetValue(DescriptionTemplateProperty, value);
        }

        public DataTemplateSelector CompletionItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(CompletionItemTemplateSelectorProperty);
            set => SetValue(CompletionItemTemplateSelectorProperty, value);
        }

        public DataTemplateSelector DescriptionTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(DescriptionTemplateSelectorProperty);
            set => SetValue(DescriptionTemplateSelectorProperty, value);
        }


        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public FontAwesomeIcon LeftIcon
        {
            get => (FontAwesomeIcon)GetValue(LeftIconProperty);
            set => SetValue(LeftIconProperty, value);
        }

        public bool AcceptsReturn
        {
            get => (bool)GetValue(AcceptsReturnProperty);
            set => SetValue(AcceptsReturnProperty, value);
        }

        public object ToolTipContent
        {
            get => GetValue(ToolTipContentProperty);
            set => SetValue(ToolTipContentProperty, value);
        }

        public DataTemplate ToolTipTemplate
        {
            get => (DataTemplate)GetValue(ToolTipTemplateProperty);
            set => SetValue(ToolTipTemplateProperty, value);
        }

        public DataTemplateSelector ToolTipTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ToolTipTemplateSelectorProperty);
            set => SetValue(ToolTipTemplateSelectorProperty, value);
        }
    }
}
