/*
 * Connects one PowerPoint presentation to the add-in's ribbon, custom task pane and save/close
 * hooks. PresentationAction registers ribbon callbacks by control id, and these callbacks read the
 * JalneTro custom XML part to decide visibility and enabled state. RegisterTaskPanes builds the
 * data-binding pane and then applies the document language from that part. The before-save hook
 * hands NewDocument-mode files to SaveFileHelper and can cancel PowerPoint's own save.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.Enums;
using JalneTro.AddIn.PowerPoint.RibbonFactory;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.IPC;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using Resource = JalneTro.AddIn.PowerPoint.RibbonFactory.Resource;

namespace JalneTro.AddIn.PowerPoint
{
    /// <summary>
    /// Acts as the ribbon view model and task pane owner for a single presentation, on top of the
    /// open, save and close hooks it inherits.
    /// </summary>
    internal class PresentationAction : PresentationWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {

        /// <summary>
        /// Assigned from outside; it must be set before the pane's visibility changes, because the
        /// VisibleChanged handler uses it.
        /// </summary>
        public IRibbonUI RibbonUi { get; set; }

        /// <summary>
        /// Created only on Office 2007 or higher and otherwise stays null.
        /// </summary>
        private DataBindingPane desingBindingPane;

        /// <summary>
        /// Also null below Office 2007, so DesignBindingPanelVisible only works once
        /// RegisterTaskPanes has created it.
        /// </summary>
        private ICustomTaskPane designBindingTaskPanel;

        /// <summary>
        /// The base constructor runs first, so Presentation is already wrapped when this instance
        /// is passed to the singleton.
        /// </summary>
        public PresentationAction(NetOffice.PowerPointApi.Presentation presentation, COMObject view) : base(presentation)
        {
            DrabeVanAddIn.Singleton.RegisterCustomTaskPanes(this, view);
        }

        /// <summary>
        /// Applies the document language stored in the JalneTro part; does nothing without a
        /// presentation, without the part, or when the binding mode is Locked.
        /// </summary>
        private void PrepareDocument()
        {
            if (Presentation == null) return;
            var customXml = Presentation.GetJalneTroDocumentPart();
            if (customXml == null) return;

            if (customXml.BindingMode == JalneTroDocumentModeEnum.SavedDocument) return;

            // The LCID is turned into invariant text and parsed into MsoLanguageID; a numeric
            // string such as "1031" parses to the enum value 1031.
            try
            {
                // Set the LCID / Document language if definied in document.
                if (Enum.TryParse(customXml.LCID.ToString(CultureInfo.InvariantCulture), out MsoLanguageID lcid))
                    Presentation.PowerPointPresentation.DefaultLanguageID = lcid;
            }
            catch (Exception ex)
            {
                // The failure is only traced, so RegisterTaskPanes still finishes when the
                // language cannot be applied.
                Trace.TraceError("SetDocumentLanguage: Setting Document Language for grammarcheck and spellingcheck failed: {0}",
                    ex.ToMessageStack());
            }
        }

        /// <summary>
        /// Invalidates the whole ribbon so that every callback is evaluated again, then detaches
        /// this instance's task panes.
        /// </summary>
        public override void Destruct()
        {
            DrabeVanAddIn.Singleton.Ribbon.Invalidate();
            DrabeVanAddIn.Singleton.UnregisterCustomTaskPanes(this);
        }

        /// <summary>
        /// The register delegate gets a factory for the pane, its label, a host type, the right
        /// dock position and two sizes of 400.
        /// </summary>
        public void RegisterTaskPanes(Register register)
        {
            if (AddInBase.OfficeVersion.IsOffice2007OrHigher)
            {
                desingBindingPane = new DataBindingPane { Presentation = Presentation };
                designBindingTaskPanel = register(() => desingBindingPane, Resource.DesignBindingTaskPanelLabel,
                    typeof(PowerPointPanelHost), MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
                designBindingTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                // Keeps the ribbon toggle in step when the pane is shown or hidden other than
                // through the toggle, for example with its close button.
                designBindingTaskPanel.VisibleChanged += DesginBindingTaskPanelVisibleChanged;
            }

            // Runs whatever the Office version is, so the language is applied even when no pane is
            // created.
            PrepareDocument();
        }

        /// <summary>
        /// Each normal control and its SlideMaster twin are bound to the same handlers, so both
        /// ribbons behave the same way.
        /// </summary>
        public void RegisterCallback(Invoker invoker)
        {
            invoker().AddCallback("SaveDocumentPreview", "GetVisible", IsInEditorMode);
            invoker().AddCallback("SaveDocumentPreview", "OnAction", SaveDocumentPreview);
            invoker().AddCallback("SaveDocumentPreview", "GetEnabled", OpenJalneTroEnabled);
            invoker().AddCallback("OpenJalneTroHome", "OnAction", OpenJalneTroAction);
            invoker().AddCallback("OpenJalneTroHome", "GetEnabled", OpenJalneTroEnabled);
            invoker().AddCallback("DesignBindingPane", "GetVisible", IsInEditorMode);
            invoker().AddCallback("DesignBindingPane", "PressedOnAction", DesignToggleBindingPane);
            invoker().AddCallback("DesignBindingPane", "GetPressed", IsDesignBindingPanelVisible);
            invoker().AddCallback("SaveDocumentPreviewSlideMaster", "GetVisible", IsInEditorMode);
            invoker().AddCallback("SaveDocumentPreviewSlideMaster", "OnAction", SaveDocumentPreview);
            invoker().AddCallback("SaveDocumentPreviewSlideMaster", "GetEnabled", OpenJalneTroEnabled);
            invoker().AddCallback("OpenJalneTroHomeSlideMaster", "OnAction", OpenJalneTroAction);
            invoker().AddCallback("OpenJalneTroHomeSlideMaster", "GetEnabled", OpenJalneTroEnabled);
            invoker().AddCallback("DesignBindingPaneSlideMaster", "GetVisible", IsInEditorMode);
            invoker().AddCallback("DesignBindingPaneSlideMaster", "PressedOnAction", DesignToggleBindingPane);
            invoker().AddCallback("DesignBindingPaneSlideMaster", "GetPressed", IsDesignBindingPanelVisible);
        }

        /// <summary>
        /// Buttons are enabled only if the JalneTro client is installed; the document state plays
        /// no part.
        /// </summary>
        private object OpenJalneTroEnabled(RibbonFactoryActionArgs arg)
        {
            return ClientHostLauncher.IsJalneTroClientInstalled();
        }

        private object OpenJalneTroAction(RibbonFactoryActionArgs arg)
        {
            var jalneTroClientService = new JalneTroClientServiceProxy(this);
            jalneTroClientService.OpenMainWindow();

            return null;
        }

        /// <summary>
        /// Writes the application's active presentation as an XPS file into the temporary
        /// templating folder, named after the template id, for example
        /// "&lt;InternalTemplateId&gt;.xps".
        /// </summary>
        private object SaveDocumentPreview(RibbonFactoryActionArgs arg)
        {
            var customXmlPart = DrabeVanAddIn.GetJalneTroCustomXml();

            if (customXmlPart == null) return null;

            var path = Path.Combine(
                JalneTroEnvironment.CreateAndGetPathOfTemporaryTemplatingFolder(),
                customXmlPart.InternalTemplateId + ".xps");

            try
            {
                DrabeVanAddIn.Singleton.PowerPointApplication.ActivePresentation.SaveAs(
                    path, PpSaveAsFileType.ppSaveAsXPS);
            }
            catch (Exception ex)
            {
                // The error is dumped and not rethrown, so the ribbon action returns normally.
                ExceptionDumper.DumpException(ex, false);
            }

            return null;
        }

        /// <summary>
        /// Shows a control only in EditTemplate mode; without the custom XML part the control stays
        /// hidden.
        /// </summary>
        private object IsInEditorMode(RibbonFactoryActionArgs arg)
        {
            var customXmlPart = DrabeVanAddIn.GetJalneTroCustomXml();

            if (customXmlPart == null) return false;

            return customXmlPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate;
        }

        private void DesginBindingTaskPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("DesignBindingPane");
        }

        private object IsDesignBindingPanelVisible(RibbonFactoryActionArgs arg)
        {
            return DesignBindingPanelVisible;
        }

        private object DesignToggleBindingPane(RibbonFactoryActionArgs arg)
        {
            // Takes the toggle's pressed state as the new visibility, which then raises
            // VisibleChanged.
            DesignBindingPanelVisible = arg.Parameter.Pressed;
            return null;
        }

    public bool DesignBindingPanelVisible
        {
            get { return designBindingTaskPanel.Visible; }
            set { designBindingTaskPanel.Visible = value; }
        }

        /// <summary>
        /// Sets the thread UI language as a side effect and returns null, so no culture object is
        /// handed back.
        /// </summary>
        public CultureInfo UICulture
        {
            get
            {
                AddInBase.SetThreadUILanguage();
                return null;
            }
        }

        public override void PresentationBeforeSave(ref bool cancel)
        {
            // Skips when another handler already cancelled, when a save is already running, or for
            // non-JalneTro files.
            if (cancel || Presentation.IsSaving || !Presentation.IsJalneTroDocument()) return; // already prcessed

            // Only documents in NewDocument mode go on to the custom save.
            var jalneTroDocumentPart = Presentation.GetJalneTroDocumentPart();
            if (jalneTroDocumentPart == null || jalneTroDocumentPart.BindingMode != JalneTroDocumentModeEnum.NewDocument) return;

            var customXml = Presentation.GetJalneTroCustomXmlPart<DocumentFunctionSavePart>();
            if (customXml == null) return;

            // When SavePresentation returns true, PowerPoint's own save is cancelled.
            cancel = SaveFileHelper.SavePresentation(Presentation, customXml);
        }

        public override void PresentationBeforeClose(ref bool cancel)
        {
            //Beim erwischte Event == BeforeClose flag setzen .. cancel ignorieren
            Presentation.IsClosing = true;
        }

        public override void PresentationClose()
        {

        }

        public override void PresentationCloseFinal()
        {

        }

    }
}
