/*
 * Code-behind for a WPF task pane that lists evidence items in tabs and turns clicks, double
 * clicks, drags, drops and menu choices into calls on the Controller and DocumentController. The
 * LawyerModulePaneViewModel holds the filters, the tabs and each tab's selected evidence, and most
 * handlers act on viewModel.CurrentTab.SelectedEvidence. The insert button and double-click pause
 * Word screen updating around the insertion and restore it in a finally block, and a false result
 * from an insertion shows the range-collision message. Importing replaces the controller's view
 * model, so the pane re-reads it. Context-menu focus pushes a nested dispatcher frame that the
 * matching lost-focus event releases.
 */
using Microsoft.Practices.Prism.Commands;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using static JalneTro.AddIn.Word.OfferOfEvidence.Business.Synchronizer;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using NetOffice.WordApi.Enums;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.Core;
using JalneTro.Shared.Helper;
using DataObject = System.Windows.DataObject;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View {
    /// <summary>
    /// Interaktionslogik für LawyerModulePane.xaml
    /// </summary>
    public partial class LawyerModulePane : UserControl {
        /// <summary>
        /// Supplies the data, window handle, synchronizer and insertion logic for every handler
        /// below, and is exposed through the Controller property.
        /// </summary>
        private Controller controller;
        /// <summary>
        /// The single assignment makes the bindings and the code-behind share one view model
        /// instance. The combo box texts are copied in here and refreshed by the UpdateText and
        /// SelectedItemChanged handlers below.
        /// </summary>
        internal LawyerModulePane(Document document, DocumentController docController, Controller controller, DocumentAction documentAction) {
            InitializeComponent();
            this.controller = controller;
            this.docController = docController;
            this.documentAction = documentAction;
            DataContext = viewModel = controller.LawyerModulePaneViewModel;
            LanguageFilterCheckComboBox.Text = viewModel.LanguageFilterText;
            TypeFilterCheckComboBox.Text = viewModel.TypeFilterText;

        }

        /// <summary>
        /// The dialog edits a separate view model that starts with the current text filter. Its
        /// FilterExpression is written back however the dialog was closed, so the dialog's view
        /// model decides what the filter becomes.
        /// </summary>
        private void AdvancedSearch_Click(object sender, MouseButtonEventArgs e) {
            var context = new AdvancedFilterViewModel();
            context.FilterExpression = ViewModel.TextFilter;
            var view = new AdvancedFilterView()
            {
                DataContext = context
            };
            DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
            ViewModel.TextFilter = context.FilterExpression;
        }

        /// <summary>
        /// Holding left Ctrl and left Alt plus a letter runs developer tools. A and R copy the
        /// serialized data with and without the container, Q pastes clipboard WordML, W copies the
        /// WordML, and Y and X set the compatibility mode. Only the first matching letter in the
        /// order A, R, Q, W, Y, X runs.
        /// </summary>
        private void SearchImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt)) {
                if (Keyboard.IsKeyDown(Key.A)) {
                    Clipboard.SetText(XmlHelper.Serialize(Utilities.WrapIntoDataContainer(controller.Data)));
                    System.Windows.MessageBox.Show("Copied with container");
                }
                else if (Keyboard.IsKeyDown(Key.R)) {
                    Clipboard.SetText(XmlHelper.Serialize(controller.Data));
                    System.Windows.MessageBox.Show("Copied without container");
                }
                else if (Keyboard.IsKeyDown(Key.Q)) {
                    if (Clipboard.ContainsText() && System.Windows.MessageBox.Show("Paste wordml?", "dev tools", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                        // Document.Range() with no arguments spans the whole document, and
                        // InsertXML replaces the range's contents, so the pasted WordML replaces
                        // the entire document.
                        docController.Document.Range().InsertXML(Clipboard.GetText());
                    }
                }
                else if (Keyboard.IsKeyDown(Key.W)) {
                    Clipboard.SetText(controller.GetWordML());
                    System.Windows.MessageBox.Show("WordML copied");
                }
                else if (Keyboard.IsKeyDown(Key.Y)) {
                    // Y only works on Office 2010 or later; on older versions the keystroke does
                    // nothing and shows no message.
                    if (OfficeVersion.IsOffice2010OrHigher) {
                        docController.Document.SetCompatibilityMode((int)WdCompatibilityMode.wdWord2007);
                        System.Windows.MessageBox.Show("2007 word compatibility mode set");
                    }
                }
                else if (Keyboard.IsKeyDown(Key.X)) {
                    if (OfficeVersion.IsOffice2010OrHigher) {
                        docController.Document.SetCompatibilityMode((int)WdCompatibilityMode.wdWord2010);
                        System.Windows.MessageBox.Show("2010 word compatibility mode set");
                    }
                }
            }
            // Runs on every click, with or without the key combination, so the image also clears
            // the text search.
            viewModel.TextFilter = "";
        }

        /// <summary>
        /// OriginalSource can be an element other than a column header, and then nothing is sorted.
        /// The sort key is the header's Content string, and non-string content passes null.
        /// </summary>
        private void ListViewHeader_Click(object sender, RoutedEventArgs e) {
            var clickedItem = e.OriginalSource as GridViewColumnHeader;
            if (clickedItem != null) {
                viewModel.CurrentTab.Sort(clickedItem.Content as string);
            }
        }

        /// <summary>
        /// Passing null asks the controller for a view model for a new evidence item.
        /// </summary>
        private void CreateNewMenuItem_Click(object sender, RoutedEventArgs e) {
            var view = new CreateEditEvidenceWindow(controller, docController, controller.GetCreateEditEvidenceWindowViewModel(null));
            DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
        }

        /// <summary>
        /// RestartScreenUpdating is in the finally block, so Word redraws even if the insertion
        /// throws. The collision message only appears after screen updating has resumed.
        /// </summary>
        private void InsertButton_Click(object sender, RoutedEventArgs e) {
            if (viewModel.CurrentTab.SelectedEvidence != null) {
                var inserted = false;
                docController.StopScreenUpdating();
                try {
                    inserted = controller.InsertIntoDocument(viewModel.CurrentTab.SelectedEvidence);
                } finally {
                    docController.RestartScreenUpdating();
                }
                if (!inserted) {
                    MessageBoxProvider.ShowRangeCollision();
                }
            }
        }

        /// <summary>
        /// Synchronizing first brings Occurrences up to date with the document before it decides
        /// the insertion mode. With InsertOneCompletlyThenCREF, an item with 0 occurrences is
        /// inserted in full, and one with 2 occurrences gets a cross reference.
        /// InsertAlwaysCompletly always inserts in full, and any other behaviour inserts a cross
        /// reference.
        /// </summary>
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            Evidence item = GetEvidenceFromClick(sender, e.OriginalSource);
            if (item != null) {
                bool inserted = false;
                docController.StopScreenUpdating();
                try {
                    controller.Synchronizer.SynchronizeEvidence(item, new SynchronizationContext(0), false);
                    if (controller.Data.InsertionBehaviour == InsertionBehaviour.InsertAlwaysCompletly || (item.Occurrences.Count == 0 && controller.Data.InsertionBehaviour == InsertionBehaviour.InsertOneCompletlyThenCREF)) {
                        inserted = controller.InsertIntoDocument(item);
                    } else {
                        inserted = controller.InsertCrossReference(item);
                    }                    
                } finally {
                    docController.RestartScreenUpdating();
                }
                if (!inserted) {
                    MessageBoxProvider.ShowRangeCollision();
                }
            }
        }

        private void EditEvidence_Click(object sender, RoutedEventArgs e) {
            var view = new CreateEditEvidenceWindow(controller, docController, controller.GetCreateEditEvidenceWindowViewModel(viewModel.CurrentTab.SelectedEvidence));
            DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
            // the viewmodel is not notifying the ui about a list change. the same filter should be inverted and may be set back again so tha the viewmodel detects that a change of filter result is required.
            ViewModel.TextFilter = ViewModel.TextFilter;
        }

        /// <summary>
        /// Does nothing when no row is selected. RemoveImage_MouseDown calls this with null
        /// arguments because neither argument is read.
        /// </summary>
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e) {
            if (viewModel.CurrentTab.SelectedEvidence != null) {
                controller.Delete(viewModel.CurrentTab.SelectedEvidence);
            }
        }

        /// <summary>
        /// Unlike the insert button, this menu path does not pause screen updating. The &amp;&amp;
        /// means no insertion is tried without a selection.
        /// </summary>
        private void InsertCrossReferenceMenuItem_Click(object sender, RoutedEventArgs e) {
            if (viewModel.CurrentTab.SelectedEvidence != null && !controller.InsertCrossReference(viewModel.CurrentTab.SelectedEvidence)) {
                MessageBoxProvider.ShowRangeCollision();
            }
        }

        /// <summary>
        /// Same pattern as the cross-reference item: the message shows only when a selected item
        /// fails to insert in full.
        /// </summary>
        private void InsertCompleteLine_Click(object sender, RoutedEventArgs e) {
            if (viewModel.CurrentTab.SelectedEvidence != null && !controller.InsertIntoDocument(viewModel.CurrentTab.SelectedEvidence)) {
                MessageBoxProvider.ShowRangeCollision();
            }
        }

        private void SettingsMenuItem_Click(object sender, RoutedEventArgs e) {
            documentAction.ShowSettingsDialog();
        }

        /// <summary>
        /// After renumbering, the list is sorted ascending by the localized Number header text.
        /// This is the same kind of key that header clicks pass, so the key must match the column
        /// header's content.
        /// </summary>
        private void SortNumberingMenuItem_Click(object sender, RoutedEventArgs e) {
            controller.SortAndNumber();
            viewModel.CurrentTab.Sort(JalneTro.AddIn.Shared.OfferOfEvidence.Localization.Resources.Number, ListSortDirection.Ascending);
        }

        /// <summary>
        /// Non-null only while a nested dispatcher loop pushed by ListContextMenu_GotFocus is
        /// running.
        /// </summary>
        private DispatcherFrame frame;
        private DocumentController docController;
        private ViewModel.LawyerModulePaneViewModel viewModel;
        private DocumentAction documentAction;

        /// <summary>
        /// Any mouse move with the left button held over a row hands that row's evidence to the
        /// controller's drag-and-drop.
        /// </summary>
        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                Evidence item = GetEvidenceFromClick(sender, e.OriginalSource);
                if (item != null) {
                    controller.DoDragAndDrop(this, item);
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the element that was hit until it finds a ListViewItem,
        /// reaches the sender (the ListView) or runs out of parents. Clicks on a header or on empty
        /// space return null.
        /// </summary>
        private Evidence GetEvidenceFromClick(object sender, object originalSource) {
            Evidence item = null;
            DependencyObject element = originalSource as DependencyObject;
            // walk up the dependency tree searching for a container instance,
            // if one is found it can be added to our selectedItems
            while (item == null && element != null && element != sender) {
                if (element is ListViewItem) {
                    item = ((element as ListViewItem).Content) as Evidence;
                } else {
                    element = VisualTreeHelper.GetParent(element);
                }
            }
            return item;
        }


        /// <summary>
        /// The controller performs the whole export.
        /// </summary>
        private void ExportMenuItem_Click(object sender, RoutedEventArgs e) {
            controller.ExportData();
        }

        /// <summary>
        /// ImportData must run first, because it replaces the controller's view model. The
        /// DataContext and the field are then re-read so the bindings and the handlers use the new
        /// instance, and the filters are reset on it.
        /// </summary>
        private void ImportMenuItem_Click(object sender, RoutedEventArgs e) {
            controller.ImportData();
            DataContext = viewModel = controller.LawyerModulePaneViewModel;
            viewModel.ClearFilters();
        }

        private void PublishMenuItem_Click(object sender, RoutedEventArgs e) {
            var view = new PublishWindow(controller, controller.GetPublishWindowViewModel());
            DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
        }

        /// <summary>
        /// BeginInvoke defers the callback until the focus event has returned. PushFrame then keeps
        /// the dispatcher pumping inside that callback until LostFocus sets Continue to false. The
        /// null check stops a second frame being nested while one is already running.
        /// </summary>
        private void ListContextMenu_GotFocus(object sender, RoutedEventArgs e) {
            if (e.OriginalSource is MenuItem || e.OriginalSource is Separator) {
                Dispatcher.BeginInvoke(
                  DispatcherPriority.Normal,
                  new DispatcherOperationCallback(obj => {
                      if (this.frame == null) {
                          this.frame = new DispatcherFrame();
                          Dispatcher.PushFrame(this.frame);
                      }
                      return null;
                  }),
                  null);
            }
        }

        /// <summary>
        /// Ending the frame lets the pushed callback return. Clearing the field lets the next
        /// GotFocus push a new frame.
        /// </summary>
        private void ListContextMenu_LostFocus(object sender, RoutedEventArgs e) {
            if (e.OriginalSource is MenuItem || e.OriginalSource is Separator) {
                if (this.frame != null) {
                    this.frame.Continue = false;
                    this.frame = null;
                }
            }
        }

        /// <summary>
        /// The menu item's Tag carries the Table to insert. The result of the insertion is not
        /// checked here.
        /// </summary>
        private void TableMenuItem_Click(object sender, RoutedEventArgs e) {
            controller.InsertIntoDocument((sender as FrameworkElement).Tag as Table);
        }

        /// <summary>
        /// Sets the selection before the ListView handles the press. A press outside any row sets
        /// the selection to null.
        /// </summary>
        private void ListView_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            viewModel.CurrentTab.SelectedEvidence = GetEvidenceFromClick(sender, e.OriginalSource);
        }

        /// <summary>
        /// Opens the same dialog as the create-new menu item.
        /// </summary>
        private void AddImage_MouseDown(object sender, MouseButtonEventArgs e) {
            var view = new CreateEditEvidenceWindow(controller, docController, controller.GetCreateEditEvidenceWindowViewModel(null));
            DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
        }

        private void TabItem_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            // because current tab is two way backed by viewmodel we have to write it to make sure not to change .SelectedEvidence of the other tabs
            if (viewModel.CurrentTab != (sender as FrameworkElement).DataContext) {
                // InvalidateArrange makes the tab control lay itself out again after the tab has
                // been switched in code.
                viewModel.CurrentTab = (sender as FrameworkElement).DataContext as ViewModel.LawyerModulePaneViewModel.CategoryTabViewModel;
                MainTabControl.InvalidateArrange();
            }
        }

        private void RemoveImage_MouseDown(object sender, MouseButtonEventArgs e) {
            DeleteMenuItem_Click(null, null);
        }

        /// <summary>
        /// The file source comes from the menu item's Tag. Its Id is saved as the last used source
        /// before the import starts, so it stays saved even when the import fails.
        /// </summary>
        private void ImportFromExternalFileSource_Click(object sender, RoutedEventArgs e) {
            var fileSource = (FileSource)((FrameworkElement)sender).Tag;
            JalneTroSettingsProvider<UserSettings>.Settings.LastUsedExternalFileSource = fileSource.Id;
            JalneTroSettingsProvider<UserSettings>.SaveSettings();

            try {
                Evidence[] newEvidence = fileSource.ImportMultipleFiles(controller.WindowHwnd, docController.Document, "Import");
    
                // A null result adds nothing. Any exception from the file source or the import is
                // logged as a trace warning and not rethrown.
                if (newEvidence != null) {
                    controller.ImportEvidence(newEvidence, null, true, true);
                }
            }
            catch (Exception ex) {
                Trace.TraceWarning("LAW: import multiple file from external file source {0} failed with {1}", fileSource.Id, ex.ToMessageStack());
            }
        }

        /// <summary>
        /// Drag enter and drag over share one rule, so the cursor feedback stays the same for the
        /// whole drag.
        /// </summary>
        private void ListView_DragEnter(object sender, System.Windows.DragEventArgs e) {
            CheckDragAndDrop(e);
        }

        /// <summary>
        /// Text takes precedence over files. Dropped text pre-fills a new evidence item, and
        /// Changed is set so the dialog treats it as modified.
        /// </summary>
        private void ListView_Drop(object sender, System.Windows.DragEventArgs e) {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.Text)) {
                var createWindowViewModel = controller.GetCreateEditEvidenceWindowViewModel(null);
                createWindowViewModel.Evidence.Text.Text = (string)e.Data.GetData(System.Windows.DataFormats.Text);
                createWindowViewModel.Changed = true;
                var view = new CreateEditEvidenceWindow(controller, docController, createWindowViewModel);
                DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
            }
            else if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop)) {
                // Every dropped path is turned into evidence, but only the last one is kept in
                // newEvidence. Dropping 1 file opens the edit dialog for it. Dropping 3 files
                // creates 3 items, opens no dialog and only marks the document as unsaved.
                Evidence newEvidence = null;
                var paths = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                foreach (var path in paths) {
                    newEvidence = controller.CreateEvidenceFromFile(path);
                }
                if (paths.Length == 1) {
                    var createWindowViewModel = controller.GetCreateEditEvidenceWindowViewModel(newEvidence);
                    createWindowViewModel.Changed = true;
                    var view = new CreateEditEvidenceWindow(controller, docController, createWindowViewModel);
                    DialogHelper.ShowDialog(view, controller.WindowHwnd, true);
                } else {
                    docController.SetDocumentAsUnsaved();
                }
            }
        }

        private void ListView_DragOver(object sender, System.Windows.DragEventArgs e) {
            CheckDragAndDrop(e);
        }

        /// <summary>
        /// If the source allows Copy and Link, the result is Copy. If it allows only Move, the
        /// result is Move. Any other data format gets None.
        /// </summary>
        private void CheckDragAndDrop(System.Windows.DragEventArgs e) {
            // enum DragDropEffects has [Flag] so we use and operator to prevent an combinatoric explosion
            if (e.Data.GetDataPresent(System.Windows.DataFormats.Text) || e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop)) {
                e.Effects = (DragDropEffects)((DragDropEffects.Copy | DragDropEffects.Move) & e.AllowedEffects);
            } else {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Brings the selected item up to date with the document before the split menu shows its
        /// options.
        /// </summary>
        private void ConfigureSplitButton_SplitMenuOpen(object sender, EventArgs e) {
            if(viewModel.CurrentTab.SelectedEvidence != null) {
                controller.Synchronizer.SynchronizeEvidence(viewModel.CurrentTab.SelectedEvidence, new SynchronizationContext(0), false);
            }
        }

        public Controller Controller {
            get {
                return controller;
            }
        }

        public LawyerModulePaneViewModel ViewModel {
            get {
                return viewModel;
            }
        }

        /// <summary>
        /// Each click flips the flag, so the menu item toggles the column on and off.
        /// </summary>
        private void DateColumnVisibility_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Appearance.IsDateColumnVisible = !viewModel.Appearance.IsDateColumnVisible;
        }

        private void NotesColumnVisibility_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Appearance.IsNotesColumnVisible = !viewModel.Appearance.IsNotesColumnVisible;
        }

        /// <summary>
        /// The combo box text is always taken from the view model's summary, never built here.
        /// </summary>
        private void TypeFilterCheckComboBox_UpdateText(object sender, EventArgs e)
        {
            TypeFilterCheckComboBox.Text = viewModel.TypeFilterText;
        }

        private void LanguageFilterCheckComboBox_UpdateText(object sender, EventArgs e)
        {
            LanguageFilterCheckComboBox.Text = viewModel.LanguageFilterText;
        }

        /// <summary>
        /// Selection changes refresh the displayed text from the same view-model summary as
        /// UpdateText.
        /// </summary>
        private void LanguageFilterCheckComboBox_SelectedItemChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            LanguageFilterCheckComboBox.Text = viewModel.LanguageFilterText;
        }

        private void TypeFilterCheckComboBox_SelectedItemChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            TypeFilterCheckComboBox.Text = viewModel.TypeFilterText;
        }

        /// <summary>
        /// UseShellExecute opens the resolved file with the application Windows has registered for
        /// it. ErrorDialog lets Windows show its own error dialog when the file cannot be opened.
        /// Any exception from resolving or starting is swallowed, so the click then does nothing.
        /// </summary>
        private void OpenFileMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var process = new Process();
                process.StartInfo = new ProcessStartInfo(controller.GetFilePath(viewModel.CurrentTab.SelectedEvidence.File));
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.ErrorDialog = true;
                process.Start();
            }
            catch
            {
            }
        }
    }
}
