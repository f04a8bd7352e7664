/*
 * Wraps a mail item that is used to design a document template, adding designer, rich-text and
 * text editor task panes and the ribbon buttons that show or hide them. Task panes are only
 * created when IsEditorMode is true, and the ribbon handlers that touch them need
 * RegisterTaskPanes to have run first. Each pane's VisibleChanged handler invalidates its ribbon
 * control, so the ribbon calls the matching GetPressed callback again and the button state follows
 * the pane. In editor mode, saving the item uploads the Word document as template data and cancels
 * Outlook's own save. The preview action exports page one as XPS, converts it to JPEG and uploads
 * it as the template preview.
 */
using System;
using System.IO;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Mail;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Core.IPC;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Designmail item wrapper.
    /// </summary>
    internal class DesignMailItemWrapper : BaseMailItemWrapper
    {
        /// <summary>
        /// Created only in editor mode; it is given references to both editor panes so it can work
        /// with them.
        /// </summary>
        protected DataBindingPane DesignBindingPane;

        internal RichTextEditorPane RichTextEditorPane;
        internal TextEditorPane TextEditorPane;

        /// <summary>
        /// Stays null when the panes were registered outside editor mode, which is why Close checks
        /// it before hiding it.
        /// </summary>
        private ICustomTaskPane designBindingTaskPanel;

        internal ICustomTaskPane RichTextEditorTaskPanel;
        internal ICustomTaskPane TextEditorTaskPanel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignMailItemWrapper"/> class.
        /// </summary>
        /// <param name="context">Outlook mail context</param>
        public DesignMailItemWrapper(IMailItemContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Register add in task panes.
        /// </summary>
        /// <param name="register">Register</param>
        public override void RegisterTaskPanes(Register register)
        {
            // Outside editor mode, none of the pane fields are set and only the base registration
            // runs.
            if (IsEditorMode)
            {
                // create data binding task pane
                this.DesignBindingPane = new DataBindingPane();
                // Inserting a toolbox invalidates the "SetSignature" ribbon control so the ribbon
                // reads that control's state again.
                this.DesignBindingPane.AfterToolboxInserted += DesingBindingPaneAfterToolboxInserted;
                // register receives a factory lambda rather than a pane instance and returns the
                // custom task pane that hosts it.
                this.designBindingTaskPanel = register(() => this.DesignBindingPane, "Designer", typeof(OutlookPanelHost), MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
                // Visibility changes invalidate the "DesignBindingPane" button so
                // IsDesignBindingPanelVisible is asked again.
                this.designBindingTaskPanel.VisibleChanged += DesginBindingTaskPanelVisibleChanged;

                // create rich text editor pane
                this.RichTextEditorPane = new RichTextEditorPane { SetAutoVisible = true };
                this.RichTextEditorTaskPanel = register(() => this.RichTextEditorPane, "RichTextEditor", typeof(OutlookPanelHost), MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
                this.RichTextEditorTaskPanel.VisibleChanged += RichTextEditorTaskPanel_VisibleChanged;
                // The designer pane needs the rich text editor pane, so this assignment must come
                // after the pane is created.
                this.DesignBindingPane.RichTextEditor = this.RichTextEditorPane;

                // create text editor pane
                this.TextEditorPane = new TextEditorPane { SetAutoVisible = true };
                this.TextEditorTaskPanel = register(() => this.TextEditorPane, "TextEditor", typeof(OutlookPanelHost), MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
                this.TextEditorTaskPanel.VisibleChanged += TextEditorTaskPanel_VisibleChanged;
                this.DesignBindingPane.TextEditor = this.TextEditorPane;
            }

            // Base registration runs in both modes, after the design panes have been registered.
            base.RegisterTaskPanes(register);
        }

        private void TextEditorTaskPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Makes the ribbon call IsTextOnlyDesignPanelVisible again, so the toggle matches the
            // pane.
            this.RibbonUi.InvalidateControl("TextOnlyDesignPane");
        }

        private void RichTextEditorTaskPanel_VisibleChanged(object sender, EventArgs e)
        {
            this.RibbonUi.InvalidateControl("RichTextDesignPane");
        }

        /// <summary>
        /// Register all required callbacks.
        /// </summary>
        /// <param name="invoker">Invoker</param>
        public override void RegisterCallback(Invoker invoker)
        {
            // register callback for design pane
            invoker.Invoke()
                .AddCallback("DesignBindingPane", "PressedOnAction", DesignToggleBindingPane)
                .AddCallback("DesignBindingPane", "GetPressed", IsDesignBindingPanelVisible);

            // register callback for Save document Preview Action
            invoker.Invoke()
                .AddCallback("SaveDocumentPreview", "OnAction", this.SaveDocumentPreview);

            // The control ids here must match the ids passed to InvalidateControl in the
            // VisibleChanged handlers, or the buttons stop refreshing.
            invoker.Invoke()
                .AddCallback("TextOnlyDesignPane", "GetPressed", IsTextOnlyDesignPanelVisible);

            invoker.Invoke()
                .AddCallback("RichTextDesignPane", "GetPressed", IsRichTextDesignPanelVisible);

            invoker.Invoke()
                .AddCallback("TextOnlyDesignPane", "PressedOnAction", TextOnlyDesignPanelPressedOnAction);

            invoker.Invoke()
                .AddCallback("RichTextDesignPane", "PressedOnAction", RichTextDesignPanelPressedOnAction);

            // call base function
            base.RegisterCallback(invoker);
        }

        /// <summary>
        /// Invoked when about to close.
        /// Do additional cleanup, no dispose method available for sth.
        /// </summary>
        protected override void Close()
        {
            // Panes are hidden before the base close; the null checks cover non-editor mode, where
            // they were never created.
            if (this.designBindingTaskPanel != null)
            {
                this.designBindingTaskPanel.Visible = false;
            }

            if (this.RichTextEditorTaskPanel != null)
            {
                this.RichTextEditorTaskPanel.Visible = false;
            }

            if (this.TextEditorTaskPanel != null)
            {
                this.TextEditorTaskPanel.Visible = false;
            }

            base.Close();
        }

        /// <summary>
        /// Toggles by inverting the pane's current visibility instead of reading the pressed state
        /// from arg; the resulting VisibleChanged then refreshes the button.
        /// </summary>
        private object TextOnlyDesignPanelPressedOnAction(RibbonFactoryActionArgs arg)
        {
            this.TextEditorTaskPanel.Visible = !this.TextEditorTaskPanel.Visible;
            return null;
        }

        private object RichTextDesignPanelPressedOnAction(RibbonFactoryActionArgs arg)
        {
            this.RichTextEditorTaskPanel.Visible = !this.RichTextEditorTaskPanel.Visible;
            return null;
        }

        private object IsTextOnlyDesignPanelVisible(RibbonFactoryActionArgs arg)
        {
            // Returned as a boxed bool that the ribbon uses as the button's pressed state.
            return this.TextEditorTaskPanel.Visible;
        }

        private object IsRichTextDesignPanelVisible(RibbonFactoryActionArgs arg)
        {
            return this.RichTextEditorTaskPanel.Visible;
        }

        /// <summary>
        /// Invoked when the item is about to be saved.
        /// </summary>
        /// <param name="cancel">Indication if the saving process should be canceled</param>
        protected override void OnItemWrite(ref bool cancel)
        {
            // handle template saving
            if (this.IsEditorMode)
            {
                JalneTroClientServiceProxy jalneTroClientService = new JalneTroClientServiceProxy(this);
                // Word's flat WordprocessingML XML is parsed and repackaged into an OPC package in
                // memory.
                using (MemoryStream documentStream = OpcHelper.FlatToOpc(XDocument.Parse(Document.WordDocument.WordOpenXMLSafe())))
                {
                    // Rewinding means the upload reads from the first byte, whatever position the
                    // conversion left the stream at.
                    documentStream.Position = 0;

                    // save the document and avoid that jump labels are added
                    jalneTroClientService.SaveTemplateData(GetTemplateId().InternalTemplateId ?? GetTemplateId().TemplateId.Value, BlobTypeEnum.Document, "application/vnd.openxmlformats-officedocument.wordprocessingml.template", documentStream);
                }

                // cancel item saving
                cancel = true;
            }

            // The base handler runs only when neither editor mode nor an earlier handler has set
            // cancel.
            if (!cancel)
            {
                base.OnItemWrite(ref cancel);
            }
        }

        /// <summary>
        /// Save document preview.
        /// </summary>
        /// <param name="arg">Params</param>
        /// <returns>Result</returns>
        private object SaveDocumentPreview(RibbonFactoryActionArgs arg)
        {
            JalneTroClientServiceProxy jalneTroClientService = new JalneTroClientServiceProxy(this);

            // we have to use a file to invoke the export as fixed format function as we otherwise get an out of memory exception
            Guid templateId = this.GetTemplateId().InternalTemplateId ?? this.GetTemplateId().TemplateId.Value;
            string pathOfTemporaryFile = JalneTroEnvironment.CreateAndGetPathOfTemporaryRepoFolder();
            // The file is named after the template id, for example "<guid>.xps" inside the
            // temporary folder.
            string fileName = Path.Combine(pathOfTemporaryFile, templateId + ".xps");
            // Exports only page 1 (from 1 to 1) as XPS, optimized for on-screen viewing, with
            // document content only and no bookmarks.
            this.Document.WordDocument.ExportAsFixedFormat(fileName, WdExportFormat.wdExportFormatXPS, false, WdExportOptimizeFor.wdExportOptimizeForOnScreen, WdExportRange.wdExportFromTo, 1, 1, WdExportItem.wdExportDocumentContent, false, true, WdExportCreateBookmarks.wdExportCreateNoBookmarks, false, true, false);

            // read XPS Document from file
            if (File.Exists(fileName))
            {
                // The XPS file is converted to JPEG bytes, which are wrapped in a stream and
                // uploaded as the Preview blob.
                var jpegBytes = FileConversions.ConvertXpsToJpeg(fileName);
                using (var ms = new MemoryStream(jpegBytes))
                {
                    // Save Template Preview
                    jalneTroClientService.SaveTemplateData(templateId, BlobTypeEnum.Preview, "image/jpeg", ms);
                }

                // The export file is removed once the preview has been uploaded.
                File.Delete(fileName);
            }

            return null;
        }
        #region DesignBindingPane

        private void DesginBindingTaskPanelVisibleChanged(object sender, EventArgs e)
        {
            this.RibbonUi.InvalidateControl("DesignBindingPane");
        }

        private object IsDesignBindingPanelVisible(RibbonFactoryActionArgs arg)
        {
            return this.DesignBindingPanelVisible;
        }

        private object DesignToggleBindingPane(RibbonFactoryActionArgs arg)
        {
            // The designer pane receives its document lazily on the first toggle, and
            // TryCreatingDocument is tried if the wrapper has none yet; if Document is still null,
            // the pane gets null and the next toggle tries again.
            if (this.DesignBindingPane.Document == null)
            {
                if (Document == null)
                {
                    System.Diagnostics.Trace.WriteLine("DesignToggleBindingPane: Trying to create document");
                    TryCreatingDocument();
                }

                this.DesignBindingPane.Document = Document;
            }
            
            // Visibility follows the ribbon's pressed state here, unlike the editor toggles, which
            // invert the pane's current visibility.
            this.DesignBindingPanelVisible = arg.Parameter.Pressed;
            return null;
        }

        /// <summary>
        /// Gets or sets design binding panel visible.
        /// </summary>
        public bool DesignBindingPanelVisible
        {
            // The getter serves the "DesignBindingPane" GetPressed callback, and the setter is
            // used by the toggle action.
            get
            {
                return this.designBindingTaskPanel.Visible;
            }

            set
            {
                this.designBindingTaskPanel.Visible = value;
            }
        }

        private void DesingBindingPaneAfterToolboxInserted(object sender, EventArgs e)
        {
            this.RibbonUi.InvalidateControl("SetSignature");
        }

        #endregion
    }
}
