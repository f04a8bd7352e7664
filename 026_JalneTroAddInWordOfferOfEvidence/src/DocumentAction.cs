/*
 * Connects one Word document to the offer-of-evidence features: a custom task pane, the ribbon
 * buttons, hotkeys and the document save events. The constructor hands this object to the add-in
 * singleton for task-pane registration, but only for unprotected documents. RegisterTaskPanes
 * creates the Controller, the DocumentController and the pane. RegisterCallback relies on that
 * pane, so it must run afterwards. Most long-running ribbon actions share one sequence: an
 * optional huge-document warning, then screen updating off and a wait dialog, then the work, with
 * both restored in a finally block. The save handlers share the isInAutoSave flag across the
 * before, after and second-save callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.View;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.AddIn.Shared.Wpf;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core.Helper;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Core.IPC;
using JalneTro.Core.Settings;
using Settings = JalneTro.Core.Settings;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Document;

using JalneTro.Shared.Helper;
using System.Xml.Linq;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace JalneTro.AddIn.Word.OfferOfEvidence
{
    class DocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        #region private const

        /// <summary>
        /// Ribbon control ids. Each one is used both to bind callbacks in RegisterCallback and to
        /// invalidate that control later, so renaming one must be done in both places.
        /// </summary>
        private const string BtnLawyerModulePanel = "OpenOfferOfEvidence";
        private const string BtnManualSync = "SyncOfferOfEvidence";
        private const string BtnCompleteSync = "CompleteSyncOfferOfEvidence";
        private const string BtnShowParagraphFormattingOptions = "ParagraphFormattingSettings";
        private const string BtnUpdateParagraphNumbers = "UpdateParagraphNumbers";
        private const string BtnUpdatePositions = "UpdatePositions";
        private const string BtnUpdateReferences = "UpdateReferences";
        private const string BtnNumberParagraphOfferOfEvidence = "NumberParagraphOfferOfEvidence";
        private const string BtnCrossReferenceToParagraphNumber = "CrossReferenceToParagraphNumber";
        private const string BtnHighlightAllEvidence = "HighlightAllEvidence";
        private const string BtnJumpToNextEvidence = "JumpToNextEvidence";
        private const string BtnJumpToLastEvidence = "JumpToLastEvidence";
        private const string BtnRemoveHighlighting = "RemoveHighlighting";
        private const string BtnOfferOfEvidenceJalneTroAd = "OfferOfEvidenceJalneTroAd";
        private const string BtnShowInfo = "ShowInfo";
        private const string BtnHelp = "Help";
        #endregion private const

        #region private fields
        /// <summary>
        /// Assigned from the register delegate in RegisterTaskPanes. It stays null for protected
        /// documents because the constructor then skips registration, which is why Destruct checks
        /// it.
        /// </summary>
        NetOffice.OfficeApi.ICustomTaskPane lawyerModuleTaskPanel;
        /// <summary>
        /// Content hosted in the task pane. It is rebuilt and swapped into the host on UI-language
        /// changes and when the data part is replaced.
        /// </summary>
        LawyerModulePane lawyerModulePane;

        /// <summary>
        /// Holds the offer-of-evidence data and the sync and numbering logic. It is null until
        /// RegisterTaskPanes runs, which SupportJalneTroSave guards against.
        /// </summary>
        Controller controller;
        DocumentController docController;
        /// <summary>
        /// Written by DocumentBeforeSave (false) and DocumentBeforeAutoSave (true). Read later by
        /// DocumentAfterSave and DocumentBeforeSecondSave, which have no other way to tell which
        /// kind of save is in progress.
        /// </summary>
        bool isInAutoSave;
        #endregion private fields

        #region public properties
        public NetOffice.OfficeApi.IRibbonUI RibbonUi { get; set; }
        #endregion

        #region public methods

        public DocumentAction(Document document, NetOffice.COMObject view)
            : base(document, OfferOfEvidenceAddIn.Singleton.UiDispatcher)
        {
            // Protected documents get no task pane and no controllers at all.
            if (document.ProtectionType == WdProtectionType.wdNoProtection)
            {
                OfferOfEvidenceAddIn.Singleton.RegisterCustomTaskPanes(this, view);
            }
        }

        public override nint GetActiveOfficeWindow()
        {
            // Resolves the native window handle of this document's Word window.
            return Core.Helper.WindowHandleHelper.GetWindowHandle(Document.WordDocument);
        }

        /// <summary>
        /// Nothing is done here; all setup happens in RegisterTaskPanes when the pane is
        /// registered.
        /// </summary>
        public override void OpenDocument()
        {
        }

        /// <summary>
        /// Builds the controllers and the pane, then restores the saved dock position and size
        /// before registering the pane with the supplied delegate.
        /// </summary>
        public void RegisterTaskPanes(Register register)
        {
            this.docController = new DocumentController();
            this.controller = new Controller(Document, this.docController);
            lawyerModulePane = new LawyerModulePane(Document, docController,controller, this);
            // A language switch rebuilds the pane; see controller_UILanguageChanged.
            controller.UILanguageChanged += controller_UILanguageChanged;

            // Reloads the stored user settings so that position and size reflect what an earlier
            // window last saved.
            Settings.JalneTroSettingsProvider<UserSettings>.Refresh();
            MsoCTPDockPosition pos = (MsoCTPDockPosition)Settings.JalneTroSettingsProvider<UserSettings>.Settings.PanePosition;
            // Clamps the saved size to at least 150 and at most the window's usable area. Example:
            // PaneWidth 100 with UsableWidth 800 gives max(150,100)=150, then min(800,150)=150.
            // PaneWidth 2000 gives min(800,2000)=800.
            int wdWidth = Math.Min(Document.WordDocument.ActiveWindow.UsableWidth, Math.Max(150, Settings.JalneTroSettingsProvider<UserSettings>.Settings.PaneWidth));
            int wdHeight = Math.Min(Document.WordDocument.ActiveWindow.UsableHeight, Math.Max(150, Settings.JalneTroSettingsProvider<UserSettings>.Settings.PaneHeight));

            // The factory returns the current pane field, so the host always receives the pane
            // built just above.
            lawyerModuleTaskPanel = register(() => { return lawyerModulePane; }, Resource.LawyerPaneTitle, typeof(WordOfferOfEvidencePanelHost), pos, wdWidth, wdHeight);
            if (lawyerModuleTaskPanel != null)
            {
                lawyerModuleTaskPanel.VisibleChanged += SnippetPanelVisibleChanged;
                lawyerModuleTaskPanel.DockPositionChanged += lawyerModuleTaskPanel_DockPositionChanged;
            }
            // Every resize is written straight into the settings object; the settings are saved to
            // storage in Destruct.
            lawyerModulePane.SizeChanged += new System.Windows.SizeChangedEventHandler(lawyerModulePane_SizeChanged);

            // lawyerModuleTaskPanel is null when register returned null, and the pane is then not
            // shown for an offer-of-evidence document.
            if (controller.IsOfferOfEvidenceDoc && lawyerModuleTaskPanel != null)
                lawyerModuleTaskPanel.Visible = true;

            // Binds the keyboard shortcuts according to the freshly refreshed settings.
            CheckHotKeys();
        }

        /// <summary>
        /// Clears all bindings first so a repeated call (for example after the formatting dialog)
        /// never adds duplicates. Ctrl+Comma and Ctrl+Period are bound only when the setting is
        /// enabled. The handlers receive null, and both target methods ignore their argument.
        /// </summary>
        private void CheckHotKeys()
        {
            HotkeyBindings.Clear();
            if (JalneTroSettingsProvider<UserSettings>.Settings.ParagraphNumberingHotkeysEnabled)
            {
                HotkeyBindings.Add(
                    System.Windows.Input.Key.OemComma,
                    System.Windows.Input.ModifierKeys.Control,
                    () => InsertCrossReferenceToParagraphNumber(null));

                HotkeyBindings.Add(
                    System.Windows.Input.Key.OemPeriod,
                    System.Windows.Input.ModifierKeys.Control,
                    () => ToggleParagraphNumbering(null));
            }
            // Lets the binding consumer pick up the new key set, including an empty one.
            HotkeyBindings.RaiseRefresh();
        }

        void lawyerModuleTaskPanel_DockPositionChanged(object sender, System.EventArgs e)
        {
            // Stored as an int and cast back to MsoCTPDockPosition in RegisterTaskPanes.
            Settings.JalneTroSettingsProvider<UserSettings>.Settings.PanePosition = (int)lawyerModuleTaskPanel.DockPosition;
        }

        void lawyerModulePane_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The fractional WPF size is truncated to whole units.
            Settings.JalneTroSettingsProvider<UserSettings>.Settings.PaneWidth = (int)e.NewSize.Width;
            Settings.JalneTroSettingsProvider<UserSettings>.Settings.PaneHeight = (int)e.NewSize.Height;
        }

        void controller_UILanguageChanged(object sender, System.EventArgs e)
        {
            SingletonProvider.Logger.Info("UI Language changed");
            // Singletons are recreated before the new pane is built so the pane is created from
            // the fresh instances.
            SingletonProvider.RecreateSingletons();
            
            lawyerModulePane = new LawyerModulePane(Document, docController,controller, this);
            // The pane is swapped inside the existing host rather than registering a new task
            // pane.
            IWpfPanelHost host = this.lawyerModuleTaskPanel.Control as IWpfPanelHost;
            host.Child = lawyerModulePane;
            // Makes the ribbon query every callback again so labels and states follow the new
            // language.
            OfferOfEvidenceAddIn.Singleton.Ribbon.Invalidate();
        }

        void docController_SelectionChanged(object sender, EventArgs e)
        {
            // Makes the ribbon query the paragraph-numbering button's callbacks again.
            OfferOfEvidenceAddIn.Singleton.Ribbon.InvalidateControl(BtnNumberParagraphOfferOfEvidence);
        }

        /// <summary>
        /// Binds every ribbon control id to its handler on the invoker returned by the delegate. It
        /// reads lawyerModulePane.ViewModel, so RegisterTaskPanes must have run first.
        /// </summary>
        public void RegisterCallback(Invoker invoker)
        {
            IRibbonInvoker bd = invoker();

            lawyerModulePane.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
            lawyerModulePane.ViewModel.CurrentTab.PropertyChanged += this.CurrentTab_PropertyChanged;

            // The add-in tab is always visible.
            bd.AddCallback("TabOfferOfEvidence", "GetVisible", o => true);
            bd.AddCallback(BtnLawyerModulePanel, "PressedOnAction", ToggleLaywerModulePane);
            bd.AddCallback(BtnLawyerModulePanel, "GetPressed", IsLawyerModulePanelVisible);
            bd.AddCallback(BtnManualSync, "OnAction", ManualSync);
            bd.AddCallback(BtnCompleteSync, "OnAction", CompleteSync);
            // The same method serves two buttons; only the updatePositions flag passed to
            // UpdateMargins differs.
            bd.AddCallback(BtnUpdateParagraphNumbers, "OnAction", delegate(RibbonFactoryActionArgs args) { return UpdateParagraphNumbers(args, false); });
            bd.AddCallback(BtnUpdatePositions, "OnAction", delegate(RibbonFactoryActionArgs args) { return UpdateParagraphNumbers(args, true); });
            bd.AddCallback(BtnUpdateReferences, "OnAction", this.UpdateReferences);
            bd.AddCallback(BtnCrossReferenceToParagraphNumber, "OnAction", InsertCrossReferenceToParagraphNumber);
            bd.AddCallback(BtnNumberParagraphOfferOfEvidence, "OnAction", ToggleParagraphNumbering);

            bd.AddCallback(BtnShowParagraphFormattingOptions, "OnAction", ParagraphFormattingSettings);

            bd.AddCallback(BtnHighlightAllEvidence, "OnAction", HighlightAllEvidence);
            // All four navigation buttons share IsNavigationEnabled, and InvalidateNavigation
            // refreshes them together.
            bd.AddCallback(BtnHighlightAllEvidence, "GetEnabled", IsNavigationEnabled);

            bd.AddCallback(BtnJumpToNextEvidence, "OnAction", JumpToNextEvidence);
            bd.AddCallback(BtnJumpToNextEvidence, "GetEnabled", IsNavigationEnabled);

            bd.AddCallback(BtnJumpToLastEvidence, "OnAction", JumpToLastEvidence);
            bd.AddCallback(BtnJumpToLastEvidence, "GetEnabled", IsNavigationEnabled);

            bd.AddCallback(BtnRemoveHighlighting, "OnAction", RemoveHighlighting);
            bd.AddCallback(BtnRemoveHighlighting, "GetEnabled", IsNavigationEnabled);

            bd.AddCallback(BtnOfferOfEvidenceJalneTroAd, "OnAction", ShowAd);

            bd.AddCallback(BtnHelp, "OnAction", ShowHelp);
            bd.AddCallback(BtnShowInfo, "OnAction", ShowInfo);
            // Forces the ribbon to query the callbacks registered above.
            OfferOfEvidenceAddIn.Singleton.Ribbon.Invalidate();
        }

        private object ShowInfo(RibbonFactoryActionArgs arg)
        {
            var info = new StringBuilder();
            var asm = Assembly.GetExecutingAssembly();
            info.AppendLine(asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false).OfType<AssemblyProductAttribute>().First().Product);
            info.AppendLine(asm.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false).OfType<AssemblyCopyrightAttribute>().First().Copyright);
            info.AppendLine();
            info.AppendLine(@"Version: " + asm.GetName().Version.ToString() + @" @ " + JalneTro.Shared.Helper.ApplicationInformation.CompileDate.ToString());
            CustomMessageBox.CustomMessageBoxViewModel vm = new CustomMessageBox.CustomMessageBoxViewModel("JalneTro LAW", info.ToString()) { Buttons = { new CustomMessageBox.CustomMessageBoxButton() { Content = Resources.OK, Key = "OK" } } };
            CustomMessageBox.CustomMessageBox.ShowDialog(vm, this.docController.GetDocumentWindowHwnd());
            return true;
        }

        private object UpdateReferences(RibbonFactoryActionArgs arg)
        {
            // Refreshing the fields covers the whole document, so the user may cancel when it is
            // large.
            if (!this.ShowHugeDocumentWarning())
            {
                return null;
            }
            this.docController.UpdateFields();
            return null;
        }

        private object UpdateParagraphNumbers(RibbonFactoryActionArgs arg, bool updatePositions)
        {
            // we need to calculate the whole document
            if (!this.ShowHugeDocumentWarning())
            {
                return null;
            }
            // Screen updating is turned off before the wait dialog starts, and the finally block
            // turns it back on even if UpdateMargins throws.
            this.docController.StopScreenUpdating();

            try
            {
                this.controller.StartWaitDialog(Resources.SyncingPleaseWait, true);
                this.controller.ParagraphNumberingController.UpdateMargins(updatePositions);
            }
            finally
            {
                this.controller.StopWaitDialog(true);
                this.docController.RestartScreenUpdating(true);
            }
            return null;
        }

        /// <summary>
        /// Returns true when the caller should continue. The dialog appears only while
        /// ShowHugeDocWarnings is on, and then only if isHuge is passed as true or IsHuge() reports
        /// true; a null from IsHuge counts as not huge. The result is false on Cancel, a false
        /// result or no result.
        /// </summary>
        private bool ShowHugeDocumentWarning(bool isHuge=false)
        {
            bool result = true;
            if (Settings.JalneTroSettingsProvider<UserSettings>.Settings.ShowHugeDocWarnings)
            {
                bool? isHugeDoc = this.docController.IsHuge();
                if (isHuge || isHugeDoc != null && isHugeDoc.Value == true)
                {
                    var vm = new CustomMessageBox.CustomMessageBoxViewModel(
                        Resources.HugeDocumentsWarningTitle,
                        Resources.HugeDocumentsWarning);

                    vm.Buttons.Add(new CustomMessageBox.CustomMessageBoxButton() { Content = Resources.OK, Key = "OK" });
                    vm.Buttons.Add(new CustomMessageBox.CustomMessageBoxButton() { Content = Resources.Cancel, Key = "Cancel" });
                    // Inside this branch ShowHugeDocWarnings is true, so the "don't show again"
                    // box always starts unchecked.
                    var cbItem = new CustomMessageBox.CheckBoxItem() { Content = Resources.HugeDocumentsWarningDontShowAgain, Key = "ShowWarning", Value = !Settings.JalneTroSettingsProvider<UserSettings>.Settings.ShowHugeDocWarnings };
                    vm.Items.Add(cbItem);

                    bool? userResult = CustomMessageBox.CustomMessageBox.ShowDialog(vm, this.docController.GetDocumentWindowHwnd());
                    // Warnings are switched off and saved only when the box was checked and the
                    // dialog was confirmed with a button other than Cancel. Cancelling keeps the
                    // warnings on even if the box was ticked.
                    if (cbItem.Value.Value && userResult.Value && (string)vm.SelectedButton != "Cancel")
                    {
                        Settings.JalneTroSettingsProvider<UserSettings>.Settings.ShowHugeDocWarnings = false;
                        Settings.JalneTroSettingsProvider<UserSettings>.SaveSettings();
                    }
                    if (!userResult.HasValue || !userResult.Value || (string)vm.SelectedButton == "Cancel")
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        private object ShowHelp(RibbonFactoryActionArgs arg)
        {
            // Opens the help address through the shell's default handler.
            System.Diagnostics.Process.Start(Resource.HelpLandingUrl);
            return null;
        }

        /// <summary>
        /// Shows the paragraph-reference dialog on its own STA thread with its own dispatcher. The
        /// calling thread blocks only until that dialog is activated. The local controller shadows
        /// the field, so this.controller inside the lambda still means the main Controller.
        /// </summary>
        private object InsertCrossReferenceToParagraphNumber(RibbonFactoryActionArgs arg)
        {
            InsertParagraphRefController controller = 
                new InsertParagraphRefController(this.Document.WordDocument, this.controller.ParagraphNumberingController, this.controller, this.docController);
            nint windowHandle = this.docController.GetDocumentWindowHwnd();
            ManualResetEventSlim waitHandle = new ManualResetEventSlim(false);
            Thread thread =
                new Thread(
                    delegate()
                    {
                        InsertParagraphReferenceViewModel viewModel = new InsertParagraphReferenceViewModel(controller);
                        // The original pattern and include-all values are kept so the Closing
                        // handler and the later save step can detect edits.
                        string oldValuePrefPattern = viewModel.PRefPattern = this.controller.GetPRefPattern();
                        bool oldValueIncludeAllParagraphs = viewModel.IncludeAllParagraphs = this.controller.GetPRefIncludeAllParagraphs();
                        InsertParagraphReferenceView view = new InsertParagraphReferenceView(viewModel);
                        bool save = false;
                        view.Closing +=
                            (object sender, System.ComponentModel.CancelEventArgs e) =>
                            {
                                // If the settings were edited and the dialog is closing without
                                // being accepted, the user is asked whether to save. Cancel aborts
                                // the close, and Yes sets save so the values are stored after the
                                // dialog ends.
                                if (oldValuePrefPattern != viewModel.PRefPattern || oldValueIncludeAllParagraphs != viewModel.IncludeAllParagraphs)
                                {
                                    if (!view.DialogResult.GetValueOrDefault(false))
                                    {
                                        System.Windows.MessageBoxResult result = MessageBoxProvider.SaveChanges(Resources.InsertParagraphReferenceViewTitle);
                                        save = result == System.Windows.MessageBoxResult.Yes;
                                        e.Cancel = result == System.Windows.MessageBoxResult.Cancel;
                                    }
                                }
                            };
                            
                  
                        // required for focussing as much as is inside the OoW
                        view.Activated += delegate(object sender, EventArgs e) { waitHandle.Set(); };
                        // Blocks this worker thread until the dialog closes; a null result counts
                        // as not accepted.
                        bool result = DialogHelper.ShowDialog(view, windowHandle).GetValueOrDefault(false);

                        // The insertion and the settings writes are queued to the add-in UI
                        // dispatcher rather than run on this dialog thread.
                        OfferOfEvidenceAddIn.Singleton.UiDispatcher.BeginInvoke((Action)(() =>
                            {
                                // A reference is inserted only when the dialog was accepted and a
                                // paragraph is actually selected.
                                if (result && viewModel.HasSelectedParagraph)
                                {
                                   
                                    controller.InsertPRef(viewModel.PRefPattern, viewModel.SelectedParagraph.Paragraph);
                                    
                                }
                                //// We go from window to window and find the topmost document window.
                                try
                                {
                                    // Focus is handed back to the document's inner editing window.
                                    // Any failure to find or activate it is ignored.
                                    WindowHandleHelper.FocusActivateAndShow(WindowHandleHelper.GetSubWindowHandle(windowHandle, "_WwF\\_WwB"));
                                }
                                catch
                                {
                                }
                                // Settings are written when the dialog was accepted, or when the
                                // user chose Yes on closing, and only if a value differs from its
                                // original.
                                if (result || save)
                                {
                                    if (oldValuePrefPattern != viewModel.PRefPattern || oldValueIncludeAllParagraphs != viewModel.IncludeAllParagraphs)
                                    {
                                        this.controller.SetPRefPattern(viewModel.PRefPattern);
                                        this.controller.SetPRefIncludeAllParagraphs(viewModel.IncludeAllParagraphs);
                                    }
                                }
                            }));

                        // Ends this thread's dispatcher so the thread can finish once the dialog
                        // is closed.
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
                    })
                { CurrentCulture = CultureInfo.CurrentCulture, CurrentUICulture = CultureInfo.CurrentUICulture };

            // WPF windows need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Returns control to the caller only after the dialog has been activated, which keeps
            // the dialog in front of the document window.
            waitHandle.Wait();

            return null;
        }


        #endregion

        #region private callbacks
        /// <summary>
        /// Builds a ribbon callback that runs callback1 and then callback2 with the same arguments,
        /// and returns joinResult applied to both results.
        /// </summary>
        Func<RibbonFactoryActionArgs, object> JoinRibbonCallbacks(
            Func<RibbonFactoryActionArgs, object> callback1, 
            Func<RibbonFactoryActionArgs, object> callback2,
            Func<Object, Object, Object> joinResult)
        {
            return delegate(RibbonFactoryActionArgs args)
            {
                object result1 = callback1(args);
                object result2 = callback2(args);

                return joinResult(result1, result2);
            };
        }


        private object IsNavigationEnabled(RibbonFactoryActionArgs args)
        {
            // Navigation is disabled when no tab is current; otherwise it follows the tab's
            // HasEvidenceSelected.
            return lawyerModulePane.ViewModel.CurrentTab != null ? lawyerModulePane.ViewModel.CurrentTab.HasEvidenceSelected : false;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == @"CurrentTab")
            {
                if (lawyerModulePane.ViewModel.CurrentTab != null)
                {
                    // Removing the handler before adding it keeps a tab that becomes current again
                    // from having it attached twice.
                    lawyerModulePane.ViewModel.CurrentTab.PropertyChanged -= this.CurrentTab_PropertyChanged;
                    lawyerModulePane.ViewModel.CurrentTab.PropertyChanged += this.CurrentTab_PropertyChanged;
                }
                this.InvalidateNavigation();
            }
        }

        private void CurrentTab_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == @"HasEvidenceSelected")
            {
                this.InvalidateNavigation();
            }
        }

        /// <summary>
        /// The four evidence-navigation buttons query IsNavigationEnabled again after these calls.
        /// </summary>
        private void InvalidateNavigation()
        {
            OfferOfEvidenceAddIn.Singleton.InvalidateControl(BtnHighlightAllEvidence);
            OfferOfEvidenceAddIn.Singleton.InvalidateControl(BtnJumpToLastEvidence);
            OfferOfEvidenceAddIn.Singleton.InvalidateControl(BtnJumpToNextEvidence);
            OfferOfEvidenceAddIn.Singleton.InvalidateControl(BtnRemoveHighlighting);
        }

        /// <summary>
        /// Passes straight through to the task pane's Visible property.
        /// </summary>
        public bool LawyerModulePanelVisible
        {
            get
            {
                return lawyerModuleTaskPanel.Visible;
            }
            set
            {
                lawyerModuleTaskPanel.Visible = value;
            }
        }

        private object IsLawyerModulePanelVisible(RibbonFactoryActionArgs arg)
        {
            return this.LawyerModulePanelVisible;
        }

        private object IsTabLawyerModulePanelVisible(RibbonFactoryActionArgs arg)
        {
            return true;
        }

        private object RemoveHighlighting(RibbonFactoryActionArgs arg)
        {
            this.docController.ClearHighlight();
            return null;
        }

        private object ToggleLaywerModulePane(RibbonFactoryActionArgs arg)
        {
            // Follows the toggle button's pressed state: pressed shows the pane and unpressed
            // hides it.
            this.LawyerModulePanelVisible = arg.Parameter.Pressed ? true : false;

            // Focus moves into the pane only when it has just been shown.
            if (LawyerModulePanelVisible == true)
                lawyerModulePane.Focus();

            return null;
        }

        private object ShowAd(RibbonFactoryActionArgs arg)
        {
            // A failure to open the address is swallowed, so the button simply does nothing.
            try
            {
                System.Diagnostics.Process.Start(Resource.JalneTroAdUrl);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Toggles margin paragraph numbering on the current selection as one custom undo record.
        /// The selection is removed from numbering when it is already formatted and formatted
        /// otherwise. A range collision, signalled by InvalidOperationException, is reported only
        /// after the finally block has restored the screen and closed the wait dialog.
        /// </summary>
        private object ToggleParagraphNumbering(RibbonFactoryActionArgs arg)
        {
            int start, end;
            bool rangeCollision=false;
            try
            {
                this.docController.StopScreenUpdating();
                this.docController.StartCustomUndoRecord();
                // The text frame is left before the selection offsets are read, so start and end
                // come from the position outside the frame.
                this.docController.LeaveTextFrame();
                this.docController.GetSelection(out start, out end);
                var pCount = this.docController.Document.Application.Selection.Paragraphs.Count;
                // A selection of more than 50 paragraphs forces the warning dialog even if the
                // document itself is not huge, but only while huge-document warnings are enabled.
                // Returning here still runs the finally block.
                if (pCount > 50)
                {
                    if (!ShowHugeDocumentWarning(true))
                    {
                        return null;
                    }
                }
                // The second argument is true only for a non-empty selection, because an empty
                // selection gives end - start = 0.
                this.controller.StartWaitDialog(Resources.SyncingPleaseWait, end - start != 0);
                if (this.controller.ParagraphNumberingController.IsSelectionFormattedWithMargins())
                {
                    this.controller.ParagraphNumberingController.RemoveMarginsFromSelection();
                }
                else
                {
                    try
                    {
                        // The flag tells the formatter whether a range is selected (start != end)
                        // or only a caret position.
                        this.controller.ParagraphNumberingController.FormatSelectionWithMargins(start != end);
                    }
                    catch (InvalidOperationException)
                    {
                        rangeCollision = true;
                    }
                }
            }
            finally
            {
                this.docController.EndCustomUndoRecord(true);
                this.docController.RestartScreenUpdating(true);
                this.controller.StopWaitDialog(false);
            }
            if (rangeCollision)
            {
                MessageBoxProvider.ShowRangeCollision();
            }
            return null;
        }

        void SnippetPanelVisibleChanged(object sender, EventArgs e)
        {
            // Keeps the toggle button's pressed state in step when the pane is shown or closed by
            // other means, such as its own close button.
            OfferOfEvidenceAddIn.Singleton.Ribbon.InvalidateControl(BtnLawyerModulePanel);
        }

        /// <summary>
        /// Runs a full Controller.CompleteSync behind the huge-document warning and the wait
        /// dialog. It is also called with a null argument after the data part is replaced.
        /// </summary>
        private object CompleteSync(RibbonFactoryActionArgs arg)
        {
            if (!this.ShowHugeDocumentWarning())
            {
                return null;
            }

            this.docController.StopScreenUpdating();

            try
            {
                this.controller.StartWaitDialog(Resources.SyncingPleaseWait, true);
                this.controller.CompleteSync();
            }
            finally
            {
                this.controller.StopWaitDialog(true);
                this.docController.RestartScreenUpdating(true);
            }
            return null;
        }

        private object ManualSync(RibbonFactoryActionArgs arg)
        {
            // Does nothing for documents that are not offer-of-evidence documents.
            if (this.controller.IsOfferOfEvidenceDoc)
            {
                if (!this.ShowHugeDocumentWarning())
                {
                    return null;
                }
                this.docController.StopScreenUpdating();

                try
                {
                    this.controller.StartWaitDialog(Resources.SyncingPleaseWait, true);

                    // Times CompleteSynchronize with wall-clock DateTime.Now and writes the
                    // seconds to the trace with seven decimals, for example "total time 1.2500000
                    // s".
                    DateTime syncStart = DateTime.Now;
                    this.controller.Synchronizer.CompleteSynchronize();
                    TimeSpan syncDuration = DateTime.Now - syncStart;

                    StringBuilder sbFindSyncWord = new StringBuilder();
                    sbFindSyncWord.AppendFormat("Doc evidence/table sync - total time {0:0.0000000} s - 100%\n", syncDuration.TotalSeconds);


                    Trace.TraceInformation(sbFindSyncWord.ToString());


                }
                finally
                {
                    this.controller.StopWaitDialog(true);
                    this.docController.RestartScreenUpdating(true);
                }
            }
            return null;
        }

        private object ParagraphFormattingSettings(RibbonFactoryActionArgs arg)
        {
            // The view model comes from the controller and is saved back only when the dialog
            // returns true.
            ParagraphNumberingSettignsView view = new ParagraphNumberingSettignsView();
            view.DataContext = this.controller.GetParagraphNumberingSettignsViewModel();
            if (DialogHelper.ShowDialog(view, this.docController.GetDocumentWindowHwnd()).Value)
            {
                this.controller.SaveParagraphNumberingSettignsViewModel(view.DataContext as ViewModel.ParagraphNumberingSettingsViewModel);
                // The settings may have changed the hotkey option, so the bindings are rebuilt.
                CheckHotKeys();
            }
            return null;
        }

        /// <summary>
        /// Highlights every occurrence of the selected evidence's text. Three strings are searched:
        /// one built from the patterns fetched with true, one from the patterns fetched with false,
        /// and the confidential pattern. The type column is left empty when evidence is grouped, so
        /// both strings then begin with a tab. The user's selection is saved, moved to 0,0 during
        /// the search and restored afterwards.
        /// </summary>
        private object HighlightAllEvidence(RibbonFactoryActionArgs arg)
        {
            Evidence activeEvidence = this.lawyerModulePane.ViewModel.CurrentTab.SelectedEvidence;
            this.docController.StopScreenUpdating();
            if (activeEvidence != null)
            {
                string patType, patIndicator, patReceipt, patConfidential;
                // The same evidence yields two pattern sets. eType is computed only once and
                // reused in both strings, while the indicator and receipt are rebuilt from each
                // set.
                this.controller.GetCorrectPattern(activeEvidence, true, out patType, out patIndicator, out patReceipt, out patConfidential);
                string eType = "";
                if (!this.controller.Data.GroupEvidence)
                {
                    eType = Utilities.GetString(activeEvidence, patType, this.controller.Data, false, 0);
                }
                string eIndicator = Utilities.GetString(activeEvidence, patIndicator, this.controller.Data, true, 0);
                string eReceipt = Utilities.GetString(activeEvidence, patReceipt, this.controller.Data, true, 1);
                string editString = eType + "\t" + eIndicator + "\t" + eReceipt;

                this.controller.GetCorrectPattern(activeEvidence, false, out patType, out patIndicator, out patReceipt, out patConfidential);

                eIndicator = Utilities.GetString(activeEvidence, patIndicator, this.controller.Data, true, 0);
                eReceipt = Utilities.GetString(activeEvidence, patReceipt, this.controller.Data, true, 1);
                string formatString = eType + "\t" + eIndicator + "\t" + eReceipt;

                int start, end;
                this.docController.GetSelection(out start, out end);
                this.docController.SetSelection(0, 0);
                // Earlier highlights are cleared first so only the current evidence stays marked.
                this.docController.ClearHighlight();
                this.docController.Highlight(editString);
                this.docController.Highlight(formatString);
                this.docController.Highlight(Utilities.GetString(activeEvidence, patConfidential, this.controller.Data, true, 0));
                this.docController.SetSelection(start, end);
            }
            // Screen updating is restored whether or not evidence was selected; there is no
            // finally block here, so an exception above would skip it.
            this.docController.RestartScreenUpdating();
            return null;
        }

        private object JumpToNextEvidence(RibbonFactoryActionArgs arg)
        {
            Evidence activeEvidence = this.lawyerModulePane.ViewModel.CurrentTab.SelectedEvidence;

            if (activeEvidence != null)
            {
                // Moves to the next bookmark of this evidence; JumpToLastEvidence makes the same
                // call with the flag set to false.
                this.docController.MarkNextBookmark(activeEvidence, true);
            }
            return null;
        }

        private object JumpToLastEvidence(RibbonFactoryActionArgs arg)
        {
            Evidence activeEvidence = this.lawyerModulePane.ViewModel.CurrentTab.SelectedEvidence;

            if (activeEvidence != null)
            {
                this.docController.MarkNextBookmark(activeEvidence, false);
            }
            return null;
        }

        /// <summary>
        /// Hides the pane, stores the position and size gathered in the settings, unregisters the
        /// pane and releases the DocumentController. docController may be null when
        /// RegisterTaskPanes never ran, hence the null-conditional call.
        /// </summary>
        public override void Destruct()
        {
            if (lawyerModuleTaskPanel != null)
                lawyerModuleTaskPanel.Visible = false;

            Settings.JalneTroSettingsProvider<UserSettings>.SaveSettings();

            OfferOfEvidenceAddIn.Singleton.UnregisterCustomTaskPanes(this);
            docController?.Release();
            base.Destruct();
            // Refreshes the ribbon once this document's callbacks are gone.
            OfferOfEvidenceAddIn.Singleton.Ribbon.Invalidate();
        }

        public CultureInfo UICulture
        {
            get 
            {
                // The UI culture is taken from the offer-of-evidence data, not from Word.
                return this.controller.Data.UILanguage;
            }
        }

        #endregion

        #region document methods

        public override bool SupportJalneTroSave()
        {
            // The controller is null for protected documents, which never registered a task pane.
            return this.controller != null && this.controller.IsOfferOfEvidenceDoc;
        }

        public override void DocumentBeforeSave(ref bool saveAsUi, ref bool cancel)
        {
            // Reset at the start of every manual save so a previous autosave cannot leak into
            // DocumentAfterSave.
            this.isInAutoSave = false;
            // Cancelled saves and other kinds of document are left to Word alone.
            if (!this.controller.IsOfferOfEvidenceDoc || cancel)
            {
                return;
            }
            this.controller.SaveDocument(false, false);
        }

        public override void DocumentBeforeAutoSave(ref bool saveAsUi, ref bool cancel)
        {
            this.isInAutoSave = true;
            if (!controller.IsOfferOfEvidenceDoc || cancel)
            {
                return;
            }
            // Same as DocumentBeforeSave but with the autosave flag passed as true.
            this.controller.SaveDocument(true, false);
        }

        public override void DocumentBeforeSecondSave(ref bool cancel)
        {
            // Passes the flag from the first save and the document's full name to the save call.
            this.controller.SaveDocument(this.isInAutoSave, true, this.Document.WordDocument.FullName); 
        }

        public override void DocumentAfterSave(ref bool requiresSecondSave)
        {
            // Only manual saves of offer-of-evidence documents request the second save; autosaves
            // never do.
            if (this.controller.IsOfferOfEvidenceDoc && !this.isInAutoSave)
            {
                requiresSecondSave = true;
            }
        }
        #endregion

        #region methods for Word JalneTroAdd-in itself

        private void CloseDocument()
        {
            // Quits Word when this is the only open document and otherwise closes just this one.
            // Changes are discarded in both cases.
            if (Document.WordDocument.Application.Documents.Count == 1)
            {
                Document.WordDocument.Application.Quit(WdSaveOptions.wdDoNotSaveChanges);
            }
            else
            {
                Document.WordDocument.Close(WdSaveOptions.wdDoNotSaveChanges);
            }
        }

        #endregion

        // Call after custom xml part is changed, before dialog is opened/closed
        public override void OnCustomDocumentXmlPartChanged(string[] cxmPart, string[] commands, IDictionary<string, string> settings, bool cancel)
        {
            // Each patch is parsed as XML, and only a DataContainer root is handled: it is stored
            // as the custom XML part, the data and view model are reloaded, a new pane replaces
            // the old one in the host and a full sync follows. Any exception is traced and
            // swallowed, which also skips any patches after the failing one.
            try
            {
                if (cancel == true)
                {
                    return;
                }
                foreach (string patch in cxmPart)
                {
                    XDocument xDocument = XDocument.Parse(patch);
                    if (xDocument.Root != null)
                    {
                        switch (xDocument.Root.Name.LocalName)
                        {
                            case "DataContainer":
                                this.Document.SetCustomXmlPart(patch, "http://schema.jalnetro.com/JalneTroDocumentPart/OfferOfEvidence");
                                this.controller.LoadData();
                                this.controller.CreateUpdateViewModel();
                                this.lawyerModulePane = new LawyerModulePane(Document, this.docController, this.controller, this);
                                IWpfPanelHost host = this.lawyerModuleTaskPanel.Control as IWpfPanelHost;
                                host.Child = lawyerModulePane;
                                OfferOfEvidenceAddIn.Singleton.Ribbon.Invalidate();
                                // CompleteSync may show the huge-document warning, and the sync is
                                // skipped if the user cancels it.
                                this.CompleteSync(null);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("OnCustomDocumentXmlPartChanged Exception {0}\n{1}", ex.ToMessageStack(), ex.ToFullStackTrace());
            }
        }

        /// <summary>
        /// In design mode the data is saved and an "EditLawConfiguration" command carrying the
        /// document's arguments is sent through the client service proxy. Otherwise the local
        /// settings window opens modally over the controller's window.
        /// </summary>
        internal void ShowSettingsDialog()
        {
            if (this.controller.IsDesignMode)
            {
                this.controller.SaveData(true);
                JalneTroClientServiceProxy clientProxy = new JalneTroClientServiceProxy(this);
                IDocumentFunctionArgs args = new DocumentFunctionArgs();
                this.SetDocumentFunctionArgs(args);
                args.Commands = new string[] { "EditLawConfiguration" };
                clientProxy.CommandDelegate(args);
                return;
            }

            DialogHelper.ShowDialog(new SettingsWindow(this.controller, this.controller.Data), this.controller.WindowHwnd);
        }

        /// <summary>
        /// Defaults are set first. The template, language, content and file fields are filled only
        /// when a Document is present.
        /// </summary>
        private void SetDocumentFunctionArgs(IDocumentFunctionArgs args)
        {
            args.DocumentId = Guid.Empty;
            args.Sender = SenderType.Word;
            if (this.Document != null)
            {
                JalneTroDocumentPart dp = this.Document.GetJalneTroDocumentPart();
                args.TemplateId = TemplateIds.Create(dp.TemplateId, dp.InternalTemplateId);
                args.DocumentId = dp.Id;
                args.MetaTemplateId = dp.MetaTemplateId;
                args.DocumentLanguageId = dp.LCID;
                args.UILanguageId = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId;

                // WordOpenXML returns the document as flat OPC XML, which is converted to package
                // bytes for the command.
                MemoryStream stream = OpcHelper.FlatToOpc(XDocument.Parse(this.Document.WordDocument.WordOpenXML));
                args.DocumentData = stream.ToArray();
                args.FileName = this.Document.WordDocument.FullName;
                // True once the document has a folder path, that is, it has been saved to disk at
                // least once.
                args.IsFileSaved = !string.IsNullOrEmpty(this.Document.WordDocument.Path);
                args.WindowHandle = WindowHandleHelper.GetWindowHandle(Document.WordDocument);
            }
        }
    }
}
