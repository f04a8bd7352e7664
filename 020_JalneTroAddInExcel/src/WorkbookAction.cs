/*
 * Per-workbook controller that ties an Excel workbook to the add-in's design binding task pane and
 * ribbon buttons. The constructor hands itself and its window to the add-in's task pane
 * registration. RegisterTaskPanes builds the pane, RegisterCallback maps ribbon control ids to
 * handlers, and Destruct invalidates the ribbon and unregisters the panes. The ribbon handlers
 * read the active workbook's document part to decide visibility, toggle or report the pane's
 * visibility, export a preview, or open the main window. Before-save handling can replace Excel's
 * Save As dialog for new documents.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using NetOffice;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using JalneTro.AddIn.Excel.RibbonFactory;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core;
using JalneTro.Core.Diagnostics;
using JalneTro.Core.Interfaces;
using JalneTro.Core.IPC;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using Workbook = NetOffice.ExcelApi.Workbook;
using CustomXMLPart = NetOffice.OfficeApi.CustomXMLPart;
using Resource = JalneTro.AddIn.Excel.RibbonFactory.Resource;

namespace JalneTro.AddIn.Excel
{
    /// <summary>
    /// Connects a document with custom jalnetro xml parts.
    /// </summary>
    internal class WorkbookAction : WorkbookWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Holds the WPF content of the design pane, bound to this wrapper's workbook.
        /// </summary>
        private DataBindingPane desingBindingPane;
        /// <summary>
        /// Null until RegisterTaskPanes gets a pane back, and it stays null on Office versions
        /// before 2007.
        /// </summary>
        private ICustomTaskPane designBindingTaskPanel;

        /// <summary>
        /// Creates a new instance of the <see cref="WorkbookAction"/> class.
        /// </summary>
        /// <param name="workbook">Excel workbook</param>
        /// <param name="view">window</param>
        public WorkbookAction(Workbook workbook, COMObject view) : base(workbook)
        {
            JalneTroExcelAddIn.Singleton.RegisterCustomTaskPanes(this, view);
        }

        /// <summary>
        /// Removes all custom task panes.
        /// </summary>
        public override void Destruct()
        {
            JalneTroExcelAddIn.Singleton.Ribbon.Invalidate();

            JalneTroExcelAddIn.Singleton.UnregisterCustomTaskPanes(this);
        }

        public override void WorkbookOpen()
        {
        }

        public IRibbonUI RibbonUi { get; set; }


        /// <summary>
        /// Adds a new custom task pane.
        /// </summary>
        /// <param name="register">message handler</param>
        public void RegisterTaskPanes(Register register)
        {
            // Returning early leaves both pane fields null, so DesignBindingPanelVisible reads
            // false and setting it does nothing.
            if (AddInBase.OfficeVersion.IsOffice2007OrHigher == false)
            {
                return;
            }

            desingBindingPane = new DataBindingPane
            {
                Workbook = Workbook
            };

            // The pane is created through a factory, hosted in ExcelPanelHost, docked right, and
            // given 400 for both size arguments.
            designBindingTaskPanel = register(() => desingBindingPane, Resource.DesignBindingTaskPanelLabel, typeof(ExcelPanelHost), MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);

            if (designBindingTaskPanel != null)
            {
                designBindingTaskPanel.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                // Each visibility change invalidates the toggle button, so its pressed state is
                // requested again.
                designBindingTaskPanel.VisibleChanged += DesginBindingTaskPanelVisibleChanged;
            }
        }

        private void DesginBindingTaskPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("DesignBindingPane");
        }

        /// <summary>
        /// Handles Ribbon callback
        /// </summary>
        /// <param name="invoker">Provides all callbacks</param>
        public void RegisterCallback(Invoker invoker)
        {
            // connection between callback id and callback method
            invoker().AddCallback("SaveDocumentPreview", "GetVisible", IsInEditorMode);
            // Both the preview button and the design toggle are visible only in template edit
            // mode, through IsInEditorMode.
            invoker().AddCallback("SaveDocumentPreview", "OnAction", SaveDocumentPreview);
            invoker().AddCallback("OpenJalneTroHome", "OnAction", OpenJalneTroAction);

            // design pane
            invoker().AddCallback("DesignBindingPane", "GetVisible", IsInEditorMode);
            // The toggle writes visibility through PressedOnAction and reads it back through
            // GetPressed, so the button follows the pane's actual state.
            invoker().AddCallback("DesignBindingPane", "PressedOnAction", DesignToggleBindingPane);
            invoker().AddCallback("DesignBindingPane", "GetPressed", IsDesignBindingPanelVisible);
        }

        private object OpenJalneTroAction(RibbonFactoryActionArgs arg)
        {
            new JalneTroClientServiceProxy(this).OpenMainWindow();

            return null;
        }

        private object SaveDocumentPreview(RibbonFactoryActionArgs arg)
        {
            var customPart = JalneTroExcelAddIn.GetJalneTroCustomXml();

            if (customPart == null)
                return null;

            // The preview goes to the temporary templating folder as an XPS file named by the
            // part's template id; for example, a template id abc gives abc.xps.
            var previewFile = Path.Combine(JalneTroEnvironment.CreateAndGetPathOfTemporaryTemplatingFolder(), customPart.InternalTemplateId + ".xps");

            try
            {
                // Export errors are dumped and not rethrown, so this ribbon callback always
                // returns null.
                JalneTroExcelAddIn.Singleton.ExcelApplication.ActiveWorkbook.ExportAsFixedFormat(XlFixedFormatType.xlTypeXPS, previewFile);
            }
            catch (Exception ex)
            {
                ExceptionDumper.DumpException(ex, false);
            }

            return null;
        }

        private object IsInEditorMode(RibbonFactoryActionArgs arg)
        {
            var customPart = JalneTroExcelAddIn.GetJalneTroCustomXml();

            if (customPart == null)
                return false;

            // True only when a part exists and its mode is template editing; any other mode hides
            // the buttons.
            return customPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate;
        }

        private object IsDesignBindingPanelVisible(RibbonFactoryActionArgs arg)
        {
            return DesignBindingPanelVisible;
        }

        private object DesignToggleBindingPane(RibbonFactoryActionArgs arg)
        {
            // The pressed value from the ribbon is cast to bool and written straight to the pane.
            DesignBindingPanelVisible = (bool)arg.Parameter.Pressed;
            return null;
        }

        /// <summary>
        /// Gets or sets whether the DesignBindingTaskPanel is visible
        /// </summary>
        public bool DesignBindingPanelVisible
        {
            get { return (designBindingTaskPanel != null && designBindingTaskPanel.Visible); }
            set
            {
                if (designBindingTaskPanel != null)
                    designBindingTaskPanel.Visible = value;
            }
        }

        /// <summary>
        /// Gets ui culture from current thread
        /// </summary>
        public CultureInfo UICulture
        {
            get
            {
                // HACK: needed to update current thread if culture is changing - drops if thread properties are changed
                AddInBase.SetThreadUILanguage();
                // The property always returns null; reading it only refreshes the thread UI
                // language.
                return null;
            }
        }

        public override void WorkbookBeforeSave(bool saveAsUI, ref bool cancel)
        {
            // Only a Save As that shows a dialog and that nothing has cancelled yet is handled.
            if (saveAsUI == false || cancel)
            {
                return;
            }

            try
            {
                var mode = Workbook.GetJalneTroDocumentPart();

                // if a document mode has changed normal file save dialog is shown
                if (mode == null || mode.BindingMode != JalneTroDocumentModeEnum.NewDocument)
                {
                    return;
                }

                // if bookmark is null file save dialog is shown
                var part = Workbook.GetJalneTroCustomXmlPart<DocumentFunctionSavePart>();
                if (part == null)
                {
                    return;
                }

                // With a new-document part and a save part present, cancel takes SaveFileHelper's
                // result, so when that returns true Excel's own save is cancelled. Any exception
                // is traced and leaves cancel unchanged.
                cancel = SaveFileHelper.SaveWorkbook(Workbook, part);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error saving workbook: {0}", ex);
            }
        }
    }
}
