/*
 * Code-behind for a settings dialog that edits offer-of-evidence settings through a view model
 * built by the controller from the data root; the edits are written back with CommitToData only
 * when OK is clicked. Button handlers add, edit and remove evidence types, categories and tables.
 * Types and categories refuse to lose their last entry, and any list that reports an unsafe
 * deletion asks for confirmation first. Importing settings changes the data root and rebuilds the
 * view model. Closing the window without a true dialog result runs CorrectPattern on the data.
 */
using Microsoft.Practices.ServiceLocation;
using NLog;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Xml.XPath;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.Core.Helper;
using Xceed.Wpf.Toolkit.Primitives;
using System.Collections.ObjectModel;
using DocumentFormat.OpenXml.Validation;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    using Xceed.Wpf.Toolkit;
    using System.Windows.Forms;
    using MessageBox = System.Windows.MessageBox;
    using Localization = JalneTro.AddIn.Shared.OfferOfEvidence.Localization;

    public partial class SettingsWindow
    {
        /// <summary>
        /// The controller and data root are kept for later commit, import and close handling; the
        /// view model is replaced when settings are imported.
        /// </summary>
        private IViewModelController controller;
        private SettingsWindowViewModel viewModel;
        private OfferOfEvidenceDataRoot data;

        public SettingsWindow(IViewModelController controller, OfferOfEvidenceDataRoot data)
        {
            InitializeComponent();
            this.controller = controller;
            this.data = data;
            // DataContext and the viewModel field are assigned together so bindings and handlers
            // work on the same instance; the import handler repeats this pairing.
            DataContext = viewModel = controller.GetSettingsWindowViewModel(data);
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Saving the previous value lets the toggle raise the window without leaving it
            // permanently topmost.
            var topmost = this.Topmost;
            this.Topmost = true; // place window in front 
            this.Topmost = topmost;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Committing comes before setting DialogResult, because setting it closes the window,
            // and a true result makes Window_Closed skip CorrectPattern.
            controller.CommitToData(viewModel, data);
            DialogResult = true;
        }

        #region Type

        private void AddTypeButton_Click(object sender, RoutedEventArgs e)
        {
            var enterTypeViewModel = viewModel.GetEnterTypeViewModel();
            // Only a confirmed dialog (true) creates the type; cancelling leaves the list
            // unchanged.
            if (DialogHelper.ShowDialog(new EnterSimpleStringWindow(enterTypeViewModel), this).Value)
            {
                var evidenceType = new EvidenceType(enterTypeViewModel.EnteredText);
                // The new type's style is prepared against data.DefaultStyle before the type joins
                // the list.
                Utilities.CopyAndUnformatStyle(evidenceType.Style, evidenceType.Style, data.DefaultStyle);
                viewModel.Types.AddItem(evidenceType);
            }
        }

        private void RemoveTypeButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.Types.SelectedItem != null)
            {

                // A list with exactly one type refuses deletion: the message is shown and the
                // method returns without touching the list.
                if (viewModel.Types.ActualList.Count() == 1)
                {
                    MessageBox.Show(Localization.Resources.LastTypeCanNotBeDeleted, Localization.Resources.SettingsWindowTitle, MessageBoxButton.OK);
                    return;
                }

                // The || short-circuits, so a list that reports IsSafeToDelete removes the item
                // with no prompt; otherwise removal happens only when the user picks OK.
                if (viewModel.Types.IsSafeToDelete || MessageBox.Show(Localization.Resources.TypeNotSafeToDelete, Localization.Resources.SettingsWindowTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    viewModel.Types.RemoveItem(viewModel.Types.SelectedItem);
                }
            }
        }

        private void AddCategoryButton_Click(object sender, RoutedEventArgs e)
        {
            var enterCategoryViewModel = viewModel.GetEnterCategoryViewModel();
            if (DialogHelper.ShowDialog(new EnterSimpleStringWindow(enterCategoryViewModel), this).Value)
            {
                viewModel.Categories.AddItem(enterCategoryViewModel.EnteredText);
            }
        }

        private void RemoveCategoryButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.Categories.SelectedItem != null)
            {

                // Same last-entry rule as for types: one remaining category cannot be removed.
                if (viewModel.Categories.ActualList.Count() == 1)
                {
                    MessageBox.Show(Localization.Resources.LastCategoryCanNotBeDeleted, Localization.Resources.SettingsWindowTitle, MessageBoxButton.OK);
                    return;
                }

                if (viewModel.Categories.IsSafeToDelete || MessageBox.Show(Localization.Resources.CategoryNotSafeToDelete, Localization.Resources.SettingsWindowTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    viewModel.Categories.RemoveItem(viewModel.Categories.SelectedItem);
                }
            }
        }

        private void AddTableButton_Click(object sender, RoutedEventArgs e)
        {
            // The new table is added and then selected so the editor shows it at once; focusing
            // and selecting the title text lets the user type straight over the title it was
            // created with.
            var table = controller.CreateNewTable(data);
            viewModel.Tables.AddItem(table);

            viewModel.Tables.SelectedItem = table;

            TableTitleTextBox.Focus();
            TableTitleTextBox.SelectAll();
        }

        private void RemoveTableButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.Tables.SelectedItem != null)
            {
                // Unlike types and categories, tables have no last-entry guard, so this can empty
                // the table list after confirmation.
                if (viewModel.Tables.IsSafeToDelete || MessageBox.Show(Localization.Resources.TableNotSafeToDelete, Localization.Resources.SettingsWindowTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    viewModel.Tables.RemoveItem(viewModel.Tables.SelectedItem);
                }
            }
        }

        private void EditCategoryButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.Categories.SelectedItem != null)
            {
                var enterCategoryViewModel = viewModel.GetEnterCategoryViewModel();
                // The dialog is prefilled with the current name; on OK, ReplaceItem swaps the old
                // string for the entered one.
                enterCategoryViewModel.EnteredText = viewModel.Categories.SelectedItem;
                if (DialogHelper.ShowDialog(new EnterSimpleStringWindow(enterCategoryViewModel), this).Value)
                {
                    viewModel.Categories.ReplaceItem(viewModel.Categories.SelectedItem, enterCategoryViewModel.EnteredText);
                }
            }
        }

        private void EditTypeButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.Types.SelectedItem != null)
            {
                var enterTypeViewModel = viewModel.GetEnterTypeViewModel();
                enterTypeViewModel.EnteredText = viewModel.Types.SelectedItem.Name;
                if (DialogHelper.ShowDialog(new EnterSimpleStringWindow(enterTypeViewModel), this).Value)
                {
                    // A new EvidenceType is built instead of renaming the selected one.
                    // HasOwnSettings and each style field are carried over into a fresh
                    // EvidenceStyle and two fresh EvidencePattern objects, so the replacement
                    // keeps the old settings under the new name.
                    var modifiedType = new EvidenceType(enterTypeViewModel.EnteredText)
                    {
                        HasOwnSettings = viewModel.Types.SelectedItem.HasOwnSettings,
                        Style = new EvidenceStyle()
                        {
                            CRefEvidencePattern = viewModel.Types.SelectedItem.Style.CRefEvidencePattern,
                            Numbering = viewModel.Types.SelectedItem.Style.Numbering,
                            PrimaryPattern = new EvidencePattern()
                            {
                                EvidenceLinePrefix = viewModel.Types.SelectedItem.Style.PrimaryPattern.EvidenceLinePrefix,
                                SuffixEvidencePattern = viewModel.Types.SelectedItem.Style.PrimaryPattern.SuffixEvidencePattern,
                                TextEvidencePattern = viewModel.Types.SelectedItem.Style.PrimaryPattern.TextEvidencePattern
                            },
                            SecondaryPattern = new EvidencePattern()
                            {
                                EvidenceLinePrefix = viewModel.Types.SelectedItem.Style.SecondaryPattern.EvidenceLinePrefix,
                                SuffixEvidencePattern = viewModel.Types.SelectedItem.Style.SecondaryPattern.SuffixEvidencePattern,
                                TextEvidencePattern = viewModel.Types.SelectedItem.Style.SecondaryPattern.TextEvidencePattern
                            }
                        }
                    };
                    viewModel.Types.ReplaceItem(viewModel.Types.SelectedItem, modifiedType);
                }
            }
        }

        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the stamp settings on the view model's stamp sub-model; the dialog result is
            // not used here.
            DialogHelper.ShowDialog(new StampSettingsWindow { ViewModel = viewModel.StampWindowViewModel }, this);
        }

        #region Filter categories

        /// <summary>
        /// This handler and the two other combo box handlers below all route to the same text
        /// update, so the shown text follows item checks, source replacement and explicit update
        /// requests.
        /// </summary>
        private void FixedCheckComboBox_SelectedItemChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            var comboBox = sender as FixedCheckComboBox;
            UpdateCategoryFilterComboBox(comboBox);
        }

        /// <summary>
        /// Sets the combo box text from its checked items. When every item is checked the text is
        /// the localized all-categories label; otherwise it is each checked item's ToString text
        /// joined with semicolons. An empty collection counts as all checked (0 of 0), and a source
        /// that is not this collection type leaves the text unchanged.
        /// </summary>
        private void UpdateCategoryFilterComboBox(FixedCheckComboBox comboBox)
        {
            var itemsSource = comboBox.ItemsSource as ObservableCollection<CheckedItemViewModel<string>>;

            if (itemsSource != null)
            {
                // The query is lazy, so it is enumerated once by Count() and again by string.Join.
                var allChecked = itemsSource.Where(c => c.IsChecked);

                // For example, 3 items with 3 checked gives the all-categories label, while 3
                // items with 2 checked gives the two item texts joined by ";".
                if (itemsSource.Count == allChecked.Count())
                {
                    comboBox.Text = Localization.Resources.AllCategoriesFilterText;
                }
                else
                {
                    comboBox.Text = string.Join(";", allChecked);
                }
            }
        }

        private void FixedCheckComboBox_ItemSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = sender as FixedCheckComboBox;
            UpdateCategoryFilterComboBox(comboBox);
        }

        private void BrowseProjectRepositoryFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // The dialog starts at the current repository path; only OK replaces it, and
            // cancelling keeps the old value.
            dlg.SelectedPath = viewModel.StampedFilesRepository;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewModel.StampedFilesRepository = dlg.SelectedPath;
            }
        }

        private void BrowseEvidenceRepositoryFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // Same pattern as the stamped-files folder, applied to the evidence file repository.
            dlg.SelectedPath = viewModel.EvidenceFileRepository;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewModel.EvidenceFileRepository = dlg.SelectedPath;
            }
        }

        #endregion

        private void FixedCheckComboBox_UpdateText(object sender, EventArgs e)
        {
            UpdateCategoryFilterComboBox(sender as FixedCheckComboBox);
        }

        #region ImportSettings

        private void ImportSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Import works on the data root directly, so the view model is rebuilt to show the
            // imported values. Edits held only in the old view model are discarded, because they
            // were never committed.
            controller.ImportData(data, true);
            DataContext = viewModel = controller.GetSettingsWindowViewModel(data);
        }

        #endregion

        #region Start Number

        private void IncreaseNumber_Click(object sender, RoutedEventArgs e)
        {
            // There is no upper bound here; only the decrease handler clamps.
            viewModel.StartNumber++;
        }

        private void DecreaseNumber_Click(object sender, RoutedEventArgs e)
        {
            // Decrementing is clamped at zero: 5 becomes 4, but 0 gives -1 and Math.Max keeps 0.
            var tmp = viewModel.StartNumber - 1;
            viewModel.StartNumber = Math.Max(0, tmp);
        }

        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Both an explicit false and null (closed without choosing) run CorrectPattern on the
            // data; the OK path sets true and skips it.
            if (this.DialogResult == false || this.DialogResult == null)
            {
                controller.CorrectPattern(data);
            }
        }
    }
}
