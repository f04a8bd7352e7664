/*
 * Implements a TextBox that suggests completions in a popup list as the user types. On each text
 * change, OnTextChanged asks CompletionProvider for completion data, refills the list and opens or
 * closes the popup. Arrow and page keys move focus into the list. Return, or a left click on an
 * item, replaces the text with Prefix + item + Suffix, pushes Text to its binding source and
 * raises AutoCompleteTextBoxChanged. The popup is hidden while the parent window is inactive and
 * is restored when the window is activated again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Providers;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.DocumentParameter.Designer.Controls
{
    /// <summary>
    /// Interaction logic for AutoCompleteTextBox.xaml
    /// </summary>
    public partial class AutoCompleteTextBox : TextBox
    {
        public event AutoCompleteTextBoxChangedHandler AutoCompleteTextBoxChanged;

        /// <summary>
        /// Set in OnApplyTemplate. Until then OnTextChanged does nothing, because the named
        /// template parts cannot be found yet.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Records whether the popup was open when the parent window lost activation, so that
        /// reactivation can restore the same state.
        /// </summary>
        private bool prevState;
        /// <summary>
        /// Result of the latest text change. Its Prefix and Suffix are wrapped around whichever
        /// item the user commits.
        /// </summary>
        private CompletionData completionData;

        public AutoCompleteTextBox()
        {
            InitializeComponent();
            new JalneTroThemeHelper(Resources).ApplyActiveTheme();
        }

        /// <summary>
        /// Each access looks the part up in the applied template again, and the result is null
        /// before a template is applied.
        /// </summary>
        private Popup Popup => Template.FindName("PART_Popup", this) as Popup;
        private ListBox ItemList => Template.FindName("PART_ItemList", this) as ListBox;
        private Grid Root => Template.FindName("PART_Root", this) as Grid;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            loaded = true;

            KeyDown += AutoCompleteTextBoxKeyDown;
            PreviewKeyDown += AutoCompleteTextBoxPreviewKeyDown;

            ItemList.PreviewMouseDown += ItemListPreviewMouseDown;
            ItemList.KeyDown += ItemListKeyDown;

            // Only takes effect when the popup's Placement is Custom.
            Popup.CustomPopupPlacementCallback += Repositioning;

            var parentWindow = GetParentWindow();

            if (parentWindow == null)
            {
                return;
            }

            parentWindow.Deactivated += (sender, args) =>
            {
                prevState = Popup.IsOpen;
                Popup.IsOpen = false;
            };
            parentWindow.Activated += (sender, args) => { Popup.IsOpen = prevState; };
        }

        /// <summary>
        /// Walks up the logical tree to the first Window. It returns null when the control is not
        /// hosted in a Window, in which case the activation handling is skipped.
        /// </summary>
        private Window GetParentWindow()
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is Window))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return parent as Window;
        }

        /// <summary>
        /// Returns one placement directly below the root grid. For example, with offset (5, 3) and
        /// a Root height of 24, the point is (-4.99, 21).
        /// </summary>
        private CustomPopupPlacement[] Repositioning(Size popupSize, Size targetSize, Point offset)
        {
            return new[]
            {
                new CustomPopupPlacement(new Point(.01 - offset.X, Root.ActualHeight - offset.Y),
                    PopupPrimaryAxis.None)
            };
        }


        /// <summary>
        /// Only acts when the list has items and the key does not come from a list item. The key is
        /// marked handled so the caret does not move, and ?. guards against an item container that
        /// has not been generated.
        /// </summary>
        private void AutoCompleteTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ItemList.Items.Count > 0 && e.OriginalSource is ListBoxItem == false)
            {
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                    case Key.PageDown:
                    case Key.PageUp:
                        ItemList.Focus();
                        ItemList.SelectedIndex = 0;
                        (ItemList.ItemContainerGenerator.ContainerFromIndex(ItemList.SelectedIndex) as ListBoxItem)?.Focus();
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Return commits the focused item and Escape only dismisses the list. Both cases return
        /// focus to the text box, close the popup and put the caret at the end. Other keys stay
        /// unhandled so the ListBox can navigate.
        /// </summary>
        private void ItemListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is ListBoxItem item)
            {
                e.Handled = true;

                switch (e.Key)
                {
                    case Key.Return:
                        // Example: Prefix "a.", item "b", empty Suffix gives "a.b". Setting Text
                        // runs OnTextChanged, which may reopen the popup, so the popup is closed
                        // afterwards, further down.
                        Text = $"{completionData.Prefix}{item.Content}{completionData.Suffix}";
                        UpdateSource();
                        break;
                    case Key.Escape:
                        break;

                    default:
                        e.Handled = false;
                        break;
                }

                if (e.Handled)
                {
                    Keyboard.Focus(this);
                    Popup.IsOpen = false;
                    Select(Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Return typed in the text box itself commits the typed text as it is.
        /// </summary>
        private void AutoCompleteTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Popup.IsOpen = false;
                UpdateSource();
            }
        }

        /// <summary>
        /// Without a binding on Text, nothing is pushed and the event is not raised.
        /// </summary>
        private void UpdateSource()
        {
            if (GetBindingExpression(TextProperty) != null)
            {
                GetBindingExpression(TextProperty)?.UpdateSource();
                AutoCompleteTextBoxChanged?.Invoke(this, Text);
            }
        }

        /// <summary>
        /// Only a left click that lands on an item's TextBlock commits. Clicks on other parts of
        /// the item fall through to the ListBox. The popup is closed after Text is set, because
        /// setting Text can reopen it.
        /// </summary>
        private void ItemListPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (e.OriginalSource is TextBlock textBlock)
            {
                Text = completionData.Prefix + textBlock.Text + completionData.Suffix;
                UpdateSource();
                Popup.IsOpen = false;
                e.Handled = true;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (loaded)
            {
                ItemList.Items.Clear();

                completionData = CompletionProvider.GetCompletionData(Text);
                // When the data or its Completions is null, the popup closes. A non-null but empty
                // Completions collection still opens the popup with an empty list.
                if (completionData != null && completionData.Completions != null)
                {
                    completionData.Completions.ForEach(x => ItemList.Items.Add(x));
                    Popup.IsOpen = true;
                }
                else
                {
                    Popup.IsOpen = false;
                }

                // Raised on every text change, in addition to the raise in UpdateSource when a
                // value is committed.
                AutoCompleteTextBoxChanged?.Invoke(this, Text);
            }
        }
    }
}
