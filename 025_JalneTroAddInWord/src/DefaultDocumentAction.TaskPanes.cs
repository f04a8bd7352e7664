/*
 * Registers the Word custom task panes for this document, picking the set by document mode. In
 * template-edit mode it builds the design binding, extended binding and subdocuments panes.
 * Otherwise it builds an input fields pane whose first visibility depends on the client host being
 * up, on missing fields and on a stored setting. On Office 2007 or higher a snippets pane is
 * always added, and may be shown and initialized from settings. Inserting a toolbox into the
 * design binding pane resets shape state and refreshes five ribbon controls, so RibbonUi must be
 * set before that happens.
 */
using System;
using System.Diagnostics;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.ExtendedBinding.View;
using JalneTro.AddIn.Shared.ExtendedBinding.ViewModel;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.InputFields;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.AddIn.Shared.SubDocuments.View;
using JalneTro.AddIn.Shared.SubDocuments.ViewModel;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core.Settings;
using JalneTro.Shared.Document;
using static JalneTro.AddIn.Shared.AddInBase;

namespace JalneTro.AddIn.Word
{
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        public void RegisterTaskPanes(Register register)
        {
            // On older Office versions nothing is registered and every pane field keeps its
            // previous value.
            if (OfficeVersion.IsOffice2007OrHigher)
            {
                // The controller is created before the mode check, and the subdocuments control
                // below is built on it.
                subDocumentController = new SubDocumentController(this);
                // The host check runs once, and its result gates both the input fields and the
                // snippets visibility decisions.
                bool hostUp = ClientHostLauncher.IsHostUpAndRunning();

                if (EvalBindingMode() == JalneTroDocumentModeEnum.EditTemplate)
                {
                    Trace.WriteLine("Register binding pane");
                    var extendedBindingControl = new ExtendedBindingControl(new ExtendedBindingController(this));
                    // One control instance serves as the extended binding pane, and its
                    // ViewViewModel is handed to the design pane, so both panes share the same
                    // view model.
                    extendedBindingPane = extendedBindingControl;

                    desingBindingPane = new DataBindingPane
                                        {
                                            // can change during lifetime of the control
                                            Document = Document,

                                            // after init the pane can't be changed withouth reloading the document
                                            ExtendedBindingViewViewModel = extendedBindingControl.ViewViewModel
                                        };

                    desingBindingPane.AfterToolboxInserted += desingBindingPane_AfterToolboxInserted;

                    // register gets a factory lambda rather than the pane itself, plus a title,
                    // host type, dock position and a 400 by 400 size; a null result skips the dock
                    // and event wiring.
                    designBindingTaskPanel = register(
                        () => desingBindingPane,
                        Resource.DesignBindingTaskPanelLabel,
                        typeof(WordPanelHost),
                        MsoCTPDockPosition.msoCTPDockPositionRight,
                        400,
                        400);

                    if (designBindingTaskPanel != null)
                    {
                        // The dock position is set again on the returned task pane after
                        // registration.
                        designBindingTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                        designBindingTaskPanel.VisibleChanged +=
                            DesginBindingTaskPanelVisibleChanged;
                    }

                    extendedBindingTaskPanel = register(
                        () => extendedBindingPane,
                        Resource.ExtendedBindingTitle,
                        typeof(WordPanelHost),
                        MsoCTPDockPosition.msoCTPDockPositionRight,
                        400,
                        400);

                    if (extendedBindingTaskPanel != null)
                    {
                        // This pane is registered with a right dock but is then moved to the
                        // bottom.
                        extendedBindingTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionBottom;
                        extendedBindingTaskPanel.VisibleChanged +=
                            ExtendedBindingPanelVisibleChanged;
                    }

                    // Refresh is suppressed while the pane is registered and wired, and released
                    // only after the VisibleChanged handler is attached.
                    subDocuments = new SubDocumentsControl(subDocumentController) { SuppressRefresh = true };

                    Trace.WriteLine("Register subdocuments pane");
                    subDocumentsPane = subDocuments;
                    subDocumentsTaskPanel = register(
                        () => subDocumentsPane,
                        Resource.SubDocumentsTitle,
                        typeof(WordPanelHost),
                        MsoCTPDockPosition.msoCTPDockPositionRight,
                        400,
                        400);

                    if (subDocumentsTaskPanel != null)
                    {
                        subDocumentsTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                        subDocumentsTaskPanel.VisibleChanged +=
                            SubDocumentsPanelVisibleChanged;
                    }

                    subDocuments.SuppressRefresh = false;
                }
                else
                {
                    Trace.WriteLine("Register input fields pane");
                    inputFieldsPane = new InputFieldsPane
                                      {
                                          // can change during lifetime of the control
                                          Document = Document
                                      };

                    inputFieldsTaskPanel = register(
                        () => inputFieldsPane,
                        Resource.InputFieldsTaskPanelLabel,
                        typeof(WordPanelHost),
                        MsoCTPDockPosition.msoCTPDockPositionRight,
                        400,
                        400);

                    if (inputFieldsTaskPanel != null)
                    {
                        inputFieldsTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                        inputFieldsTaskPanel.VisibleChanged += InputFieldsTaskPanelVisibleChanged;

                        // The flag is false only while visibility is set here in code, and it is
                        // restored right after.
                        updateInputFieldsPaneSettings = false;
                        // If the host is up and fields are missing, the pane is shown and the
                        // stored setting is ignored. If the host is down, this yields false and
                        // the check below also fails, so the pane stays hidden. If the host is up
                        // with no missing fields, the stored setting decides, and a null setting
                        // leaves it hidden.
                        InputFieldsPanelVisible = hostUp && inputFieldsPane.ViewViewModel.HasMissingFields;
                        if (!InputFieldsPanelVisible
                            && JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.InputFieldsPaneActivated
                                                                                .HasValue && hostUp)
                        {
                            InputFieldsPanelVisible = JalneTroSettingsProvider<JalneTroAddInSettings>.Settings
                                                                                                       .InputFieldsPaneActivated
                                                                                                       .Value;
                        }

                        updateInputFieldsPaneSettings = true;
                    }
                }

                // Snippets are set up in both modes, after the mode-specific panes.
                _snippets = new MainSnippetViewModel();
                snippetPane = new SnippetsControl { DataContext = _snippets };

                snippetTaskPanel = register(
                    () => snippetPane,
                    JalneTro.AddIn.Shared.Resource.SnippetTitle,
                    typeof(WordPanelHost),
                    MsoCTPDockPosition.msoCTPDockPositionRight,
                    400,
                    400);

                if (snippetTaskPanel != null)
                {
                    snippetTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                    snippetTaskPanel.VisibleChanged += SnippetPanelVisibleChanged;
                }

                // The stored choice applies only when the setting has a value and the host is
                // running; otherwise SnippetPanelVisible is not touched here.
                if (JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.WordSnippetsPaneActivated.HasValue &&
                    hostUp)
                {
                    SnippetPanelVisible = JalneTroSettingsProvider<JalneTroAddInSettings>.Settings
                                                                                           .WordSnippetsPaneActivated
                                                                                           .Value;
                    if (SnippetPanelVisible)
                    {
                        // The view model is initialized only when the pane starts visible, using
                        // the app connector and the current document language id.
                        _snippets.Initialize(
                            _snippetAppConnector,
                            JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);
                    }
                }
            }
        }

        private void desingBindingPane_AfterToolboxInserted(object sender, EventArgs e)
        {
            // Shape state is reinitialized first, then each listed ribbon control is invalidated
            // so Word queries its state again.
            shapeStateHolder.Init();
            RibbonUi.InvalidateControl("VectorSignature");
            RibbonUi.InvalidateControl("Logo");
            RibbonUi.InvalidateControl("Stamper");
            RibbonUi.InvalidateControl("DraftMode");
            RibbonUi.InvalidateControl("SetCampaign");
        }

        /// <summary>
        /// It is assigned from outside, and the toolbox handler above dereferences it without a
        /// null check.
        /// </summary>
        public IRibbonUI RibbonUi { get; set; }
    }
}
