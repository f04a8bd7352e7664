/*
 * Guards ribbon tab switching so that unsaved changes are not silently left behind.
 * Ribbon_PreviewMouseDown catches left clicks on tab headers, maps the header text to a tab index,
 * and switches tabs itself only after Confirm agrees; PreviewSelection applies the same check to
 * cancellable selection events. Confirm looks for Save and Cancel buttons in the active tab's
 * group and, depending on which commands can run, saves, discards or asks the user in a modal
 * dialog awaited synchronously. Both entry points share the ribbon field, which the mouse handler
 * or the Ribbon property sets.
 */
namespace JalneTro.Shell
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;

    using FontAwesome.WPF;

    using Fluent;

    using JalneTro.Core;
    using JalneTro.Organization.Views;
    using JalneTro.Shared;
    using JalneTro.UI.Components.Shared.MessageBox;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    [Export]
    public class NavigationManager
    {
        /// <summary>
        /// Maps tab header text to tab index. It is refreshed on each header click but never
        /// cleared, and a header that appears twice keeps the index of the later tab.
        /// </summary>
        private readonly Dictionary<string, int> dictionary = new Dictionary<string, int>();

        private Ribbon ribbon;

        public bool IsRedirect { get; set; }

        public Ribbon Ribbon
        {
            get => this.ribbon;
            set => this.ribbon = value;
        }

        public void Ribbon_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) { return; }

            this.ribbon = sender as Ribbon;
            if (this.ribbon == null) { return; }

            // ignore everything except ribbontabheader
            var point = e.GetPosition(this.ribbon);
            // Only points within the top 46 pixels of the ribbon count as header clicks.
            if (point.Y > 46) { return; }

            var sourceHeader = e.OriginalSource as TextBlock;
            string header;
            // The click may land on the header TextBlock itself or on wrapping Borders; the
            // Borders are unwrapped down to a ContentPresenter whose content must be a string.
            if (sourceHeader == null)
            {
                object source = e.OriginalSource;
                while (source is Border border)
                {
                    source = border.Child;
                }

                var contentPresenter = source as ContentPresenter;
                if (contentPresenter == null) { return; }

                header = contentPresenter.Content as string;
                if (header == null) { return; }
            }
            else
            {
                header = sourceHeader.Text;
            }

            for (var index = 0; index < this.ribbon.Tabs.Count; ++index)
            {
                var ribbonTabItem = this.ribbon.Tabs[index];
                if (ribbonTabItem != null)
                {
                    this.dictionary[ribbonTabItem.Header.ToString()] = index;
                }
            }

            // Unknown headers and clicks on the already selected tab pass through without a
            // prompt.
            if (!this.dictionary.ContainsKey(header) || this.ribbon.SelectedTabIndex == this.dictionary[header])
            {
                return;
            }

            if (this.Confirm())
            {
                this.ribbon.SelectedTabIndex = this.dictionary[header];
            }
            else
            {
                // Marking the event handled stops the ribbon from switching tabs after the user
                // declined.
                e.Handled = true;
            }
        }

        public void PreviewSelection(object sender, CancelEventArgs e)
        {
            e.Cancel = !this.Confirm();
        }

        /// <summary>
        /// Returns true when leaving the current tab may go ahead. The ribbon field must be set
        /// first; with no selected tab or no groups it returns false.
        /// </summary>
        private bool Confirm()
        {
            var activeRibbonTab = this.ribbon.SelectedTabItem;
            if (activeRibbonTab == null) { return false; }

            // currently there exists only one custom ribbon group per tab containing save/cancel buttons
            RibbonGroupBox customRibbonGroup = null;
            // Stops at the first visible group; if no group is visible, the last group is used.
            foreach (RibbonGroupBox group in activeRibbonTab.Groups)
            {
                customRibbonGroup = group;

                if (customRibbonGroup != null && customRibbonGroup.Visibility == Visibility.Visible)
                {
                    break;
                }
            }

            if (customRibbonGroup == null) { return false; }

            var saveButton = customRibbonGroup.FindName("Save") as Fluent.Button;
            var cancelButton = customRibbonGroup.FindName("Cancel") as Fluent.Button;
            // A Cancel command that cannot run means there is nothing to discard, so navigation
            // goes ahead.
            if (cancelButton?.Command?.CanExecute(null) != true) { return true; }

            if (saveButton?.Command?.CanExecute(null) == true)
            {
                var saveQuestionDialogTask = GenericMessageBox.ShowDialog<bool?>(System.Windows.Application.Current.MainWindow, Resources.MessageSave, Resources.MessageDirtyDataSaveQuestion, FontAwesomeIcon.QuestionCircle)
                    .WithButton(Resources.ButtonSave, true)
                    .WithButton(Resources.ButtonDiscard, false)
                    .WithButton(Resources.ButtonCancel, null, true, true)
                    .ShowAsync();
                // Blocks until the dialog closes while keeping the message loop running. Item1 is
                // true for Save, false for Discard and null for Cancel, and Cancel returns false.
                var result = AsyncHelpers.RunSyncWithMessageLoop(() => saveQuestionDialogTask);
                if (result.Item1 != null)
                {
                    if (result.Item1 == true)
                    {
                        saveButton.Command.Execute(null);

                        return true;
                    }

                    // IsRedirect is set before Cancel executes and is not reset here.
                    this.IsRedirect = true;

                    cancelButton.Command.Execute(null);

                    return true;
                }

                return false;
            }

            // When Cancel can run but Save cannot, only organization tabs ask before discarding;
            // other tabs go ahead.
            if (!(activeRibbonTab is OrganizationRibbonTab)) { return true; }

            var cancelQuestionDialogTask = GenericMessageBox.ShowDialog<bool>(System.Windows.Application.Current.MainWindow, Resources.MessageCancel, Resources.MessageDirtyDataCancelQuestion, FontAwesomeIcon.QuestionCircle)
                .WithButton(Resources.ButtonDiscard, true)
                .WithButton(Resources.ButtonCancel, false, true, true)
                .ShowAsync();
            if (AsyncHelpers.RunSyncWithMessageLoop(() => cancelQuestionDialogTask).Item1)
            {
                this.IsRedirect = true;

                cancelButton.Command.Execute(null);

                return true;
            }

            return false;
        }
    }
}
