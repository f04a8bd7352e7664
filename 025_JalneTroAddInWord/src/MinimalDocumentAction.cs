/*
 * Wraps a Word document that the check does not accept, offering only a snippet task pane and a
 * reduced ribbon. The constructor wraps the document, hooks its close event and registers task
 * panes for the window. RegisterTaskPanes creates the snippet view model and pane, and
 * RegisterCallback wires the minimal ribbon controls and the snippet hotkey. Pane visibility is
 * written to settings on each change until Close marks the document as closing. The save, print
 * and close hooks are empty and leave their ref flags untouched, so those actions are left to
 * Word.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using NetOffice.Exceptions;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Core.Utilities;
using JalneTro.AddIn.Word.Misc;
using Application = NetOffice.WordApi.Application;
using Document = NetOffice.WordApi.Document;
using Window = NetOffice.WordApi.Window;

namespace JalneTro.AddIn.Word
{
    public class MinimalDocumentAction : AppConnector, IDocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        private readonly JalneTro.AddIn.Shared.Binding.Document document;

        private MainSnippetViewModel _snippets;
        private readonly ISnippetAppConnector _snippetAppConnector;
        private UIElement snippetPane;
        private ICustomTaskPane snippetTaskPanel;
        /// <summary>
        /// Set by Close; while it is true, pane visibility changes are no longer written to
        /// settings.
        /// </summary>
        private bool documentClosing;

        public MinimalDocumentAction(Document doc, Window view)
        {
            document = new JalneTro.AddIn.Shared.Binding.Document(doc);
            // Close runs on the document's close event and uses _snippets, which exists only after
            // RegisterTaskPanes has run.
            document.WordDocument.CloseEvent += Close;

            _snippetAppConnector = new SnippetAppConnector(this);

            // Panes are registered for this window through the add-in singleton, and Dispose
            // undoes this with UnregisterCustomTaskPanes.
            JalneTroWordAddIn.Singleton.RegisterCustomTaskPanes(this, view);
        }

        public bool SupportJalneTroSave()
        {
            return false;
        }

        #region IDocumentWrapper Implementation

        public HotkeyBindings HotkeyBindings { get; set; }

        public void DocumentBeforePrint(ref bool cancel)
        {
        }

        public void DocumentBeforeClose(ref bool cancel)
        {
        }

        public void DocumentBeforeSave(ref bool saveAsUi, ref bool cancel)
        {
        }

        public void DocumentBeforeAutoSave(ref bool saveAsUi, ref bool cancel)
        {
        }

        public void DocumentBeforeSecondSave(ref bool cancel)
        {
        }

        public void DocumentAfterSave(ref bool requiresSecondSave)
        {
        }

        public void DocumentAfterSecondSave()
        {
        }

        public void OpenDocument()
        {
        }

        public void Dispose()
        {
            // The snippet panel is hidden before the panes are unregistered, and the setter does
            // nothing if no panel was registered.
            this.SnippetPanelVisible = false;

            JalneTroWordAddIn.Singleton.UnregisterCustomTaskPanes(this);
        }

        #endregion

        #region IDocumentRibbonUI Implementation
        public void MailMergeBeforeMergeEvent(int startRecord, int endRecord, ref bool cancel)
        {
        }

        public void MailMergeAfterMergeEvent(Document result)
        {
        }
        #endregion

        #region IRibbonViewModel Implementation
        public IRibbonUI RibbonUi { get; set; }
        public CultureInfo UICulture { get; set; }
        #endregion

        #region AppConnector implementation

        public override Range GetRange()
        {
            // The range comes from the selection of the active document's application, not from
            // this wrapper's document, so it follows whichever document is active.
            var targetApp = (Application)((Document)JalneTroWordAddIn.Singleton.WordApplication.ActiveDocument).Application;
            return targetApp.Selection.Range;
        }

        public override int GetLcid()
        {
            // The locale is the configured default document language and is not read from the
            // document.
            return JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultDocumentLanguageLcid;
        }
        public override nint GetActiveOfficeWindow()
        {
            return WindowHandleHelper.GetWindowHandle(document.WordDocument);
        }
        public override JalneTro.AddIn.Shared.Binding.Document GetActiveDocument()
        {
            return document;
        }

        #endregion

        private async void ExpandSelectionToSnippet()
        {
            // Snippets are initialized for the current document language before expanding, so the
            // hotkey works even if the pane was never opened.
            await _snippets.Initialize(_snippetAppConnector, JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);

            // When expansion fails, a message is put on Word's status bar.
            if (!_snippets.ExpandSelectionToSnippet())
            {
                var documentApp = (Application)((Document)document.WordDocument).Application;
                documentApp.StatusBar = JalneTro.AddIn.Shared.Resource.ExpandSelectionToSnippetFailed;
            }
        }

        #region Register Handling

        public void RegisterTaskPanes(Register register)
        {
            _snippets = new MainSnippetViewModel();
            snippetPane = new SnippetsControl
            {
                DataContext = _snippets
            };

            // The pane is docked on the right with 400 by 400 as its size values. If register
            // returns null, no docking or visibility handling is set up.
            snippetTaskPanel = register.Invoke(() => snippetPane, JalneTro.AddIn.Shared.Resource.SnippetTitle, typeof(WordPanelHost),
                MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);

            if (snippetTaskPanel != null)
            {
                snippetTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                snippetTaskPanel.VisibleChanged += SnippetPanelVisibleChanged;
            }

            // The saved visibility is restored only when a value was saved and the host is
            // reported as running; otherwise the pane keeps its registered state.
            var jalneTroRunning = Core.IPC.ClientHostLauncher.IsHostUpAndRunning();

            if (JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordSnippetsPaneActivated != null && jalneTroRunning)
            {

                SnippetPanelVisible = JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordSnippetsPaneActivated.Value;

                if (SnippetPanelVisible)
                {
                    // Initialize is started without being awaited, so registration does not wait
                    // for the snippets to load.
                    _snippets.Initialize(_snippetAppConnector, JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);
                }
            }
        }

        public bool SnippetPanelVisible
        {
            get
            {
                // Reads false when no panel was registered, and setting it then has no effect.
                return snippetTaskPanel != null && snippetTaskPanel.Visible;
            }
            set
            {
                if (snippetTaskPanel != null)
                    snippetTaskPanel.Visible = value;
            }
        }

        private object IsSnippetPanelVisible(RibbonFactoryActionArgs arg)
        {
            return SnippetPanelVisible;
        }

        private object ToggleSnippetPane(RibbonFactoryActionArgs arg)
        {
            // The ribbon toggle's pressed state drives visibility. When the pane is shown, the
            // snippets are initialized again without awaiting and the pane gets focus.
            SnippetPanelVisible = arg.Parameter.Pressed;

            if (SnippetPanelVisible)
            {
                _snippets.Initialize(_snippetAppConnector, JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);

                snippetPane.Focus();
            }

            return null;
        }

        private void SnippetPanelVisibleChanged(object sender, EventArgs e)
        {
            // The toggle button is invalidated so Office queries GetPressed again and shows the
            // pane's current state.
            RibbonUi.InvalidateControl("SnippetsMinimal");

            if (!this.documentClosing)
            {
                // Each change is written and saved at once, and RegisterTaskPanes reads this value
                // when the next pane is set up.
                JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordSnippetsPaneActivated = SnippetPanelVisible;
                JalneTroSettingsProvider<JalneTroAddInSettings>.SaveSettings();
            }
        }

        public void RegisterCallback(Invoker invoker)
        {
            // The minimal ribbon shows its own tab and split button and hides the full tabs and
            // the DeFinalizer.
            invoker().AddCallback("OpenJalneTroSplitMinimal", "GetVisible", (arg) => true);
            invoker().AddCallback("OpenJalneTroSplitMinimal", "GetEnabled", (arg) => true);

            invoker().AddCallback("DeFinalizer", "GetVisible", (arg) => false);

            invoker().AddCallback("tabJalneTroMinimalWord", "GetVisible", (arg) => true);

            invoker().AddCallback("tabJalneTroWord", "GetVisible", (arg) => false);
            invoker().AddCallback("tabJalneTroWordDesign", "GetVisible", (arg) => false);


            invoker().AddCallback("FileSaveMinimal", "OnAction", args =>
            {
                // Save goes through the key bound to Word's FileSave command where one exists, so
                // Word's own save command runs.
                var success = WordSendKeys.TryExecuteActionViaKeyBinding(JalneTroWordAddIn.Singleton.WordApplication, WdKeyCategory.wdKeyCategoryCommand, "FileSave");
                if (!success) // fallback if no key binding was found
                {
                    document.WordDocument.Save();
                }
                return true;
            });

            invoker().AddCallback("StandardMinimal", "OnAction", args =>
            {
                var selection = ((Document)document.WordDocument).Application.Selection;
                // Formatting is cleared from the selection while its language is kept.
                selection.ClearFormattingWithoutLanguage();
                return true;
            });

            invoker().AddCallback("PrintDocumentMinimal", "OnAction", args =>
            {
                // Printing likewise uses the key binding of Word's PrintPreviewAndPrint command
                // before falling back to a print preview.
                var success = WordSendKeys.TryExecuteActionViaKeyBinding(JalneTroWordAddIn.Singleton.WordApplication, WdKeyCategory.wdKeyCategoryCommand, "PrintPreviewAndPrint");
                if (!success) // fallback if no key binding was found
                {
                    document.WordDocument.PrintPreview();
                }
                return true;
            });

            invoker().AddCallback("SendDocumentMinimal", "OnAction", args =>
            {
                document.WordDocument.SendMail();
                return true;
            });

            invoker().AddCallback("SpellingAndGrammarMinimal", "OnAction", args =>
            {
                document.WordDocument.CheckSpelling();
                return true;
            });

            invoker().AddCallback("SnippetsMinimal", "PressedOnAction", ToggleSnippetPane);
            invoker().AddCallback("SnippetsMinimal", "GetPressed", IsSnippetPanelVisible);

            // The whole ribbon is invalidated after the callbacks are registered, so Office reads
            // all of them again.
            JalneTroWordAddIn.Singleton.Ribbon.Invalidate();

            // Hotkeys are bound on the UI dispatcher for OpusApp, and the bindings are kept in
            // HotkeyBindings.
            HotkeyBindings = new HotkeyBindings(GetUiDispatcher(), "OpusApp");
            var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;

            // A hotkey is bound only when the configured snippet hotkey parses for the current UI
            // language; otherwise no hotkey is added.
            var hotkey = HotkeyStringParser.TryGetSelectedHotKey(settings.SnippetHotKeyConfig, settings.CurrentUiLanguageId);
            if (hotkey != null)
            {
                var (modifierKeys, key) = hotkey.Value;
                HotkeyBindings.Add(key, modifierKeys, ExpandSelectionToSnippet);
            }

        }
        #endregion

        private void Close()
        {
            // Expanded snippet group ids are written to settings before the closing flag is set.
            _snippets.WriteExpandedSnippetGroupIdsIntoSettings();
            documentClosing = true;
        }

        public override Dispatcher GetUiDispatcher()
        {
            return JalneTroWordAddIn.Singleton.UiDispatcher;
        }
}
}
