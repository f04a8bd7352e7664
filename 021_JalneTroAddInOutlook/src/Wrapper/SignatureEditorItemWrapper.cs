/*
 * Backs an Outlook inspector in which a mail signature template is designed, linking a Word editor
 * document, three custom task panes (designer, rich-text editor and plain-text editor), ribbon
 * callbacks and the mail item's Write and Close events. Loading fetches a zipped signature package
 * from the client service. On the UI dispatcher it fills the plain-text and RTF editors and copies
 * Subject, To, Cc and Bcc from a config entry onto the mail item. Saving, from the Write event or
 * the FileSaveDesign button, reverses this: it zips text, RTF, config XML and an HTML export of
 * the Word document, uploads the zip as the MailSignature blob and uploads the Word content as a
 * Document blob. The template id is resolved lazily and cached in templateId, and the binding
 * Document is created lazily from the inspector's Word editor.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;
using Ionic.Crc;
using Ionic.Zip;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.Mail;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Core.IPC;
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Document;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Utilities;
using Document = JalneTro.AddIn.Shared.Binding.Document;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Implements IMailWrapper and IRegisterRibbonViewModel so the add-in can hand it task-pane
    /// registration and ribbon callbacks; AppConnector declares the dispatcher hook overridden
    /// below.
    /// </summary>
    internal class SignatureEditorItemWrapper : AppConnector, IMailWrapper, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Cache behind TemplateId; null means not resolved yet, and either the setter or a
        /// successful lookup fills it.
        /// </summary>
        private Guid? templateId;

        protected DataBindingPane DesignBindingPane;
        internal RichTextEditorPane RichTextEditorPane;
        internal TextEditorPane TextEditorPane;

        private ICustomTaskPane designBindingTaskPanel;
        internal ICustomTaskPane RichTextEditorTaskPanel;
        internal ICustomTaskPane TextEditorTaskPanel;

        /// <summary>
        /// Makes RemoveLastParagraphs run only on the first save that has a Word document; later
        /// saves leave the document body untouched.
        /// </summary>
        private bool removeLastParagraph;

        /// <summary>
        /// Holds the downloaded zip bytes in a field because the dispatched lambda reads them after
        /// LoadSignaturePackage has returned.
        /// </summary>
        private byte[] signaturePackage;

        public NetOffice.OfficeApi.IRibbonUI RibbonUi { get; set; }

        public CultureInfo UICulture { get; private set; }

        /// <summary>
        /// Releases the mail item wrapper first, then the view held by the context.
        /// </summary>
        public void Dispose()
        {
            Context.MailItem.Dispose();
            Context.DisposeView();
        }

        public IMailItemContext Context { get; private set; }

        protected Guid TemplateId
        {
            // Lookup order is the cache, then the last dot-separated segment of MessageClass, then
            // the document part. For "IPM.Note.Sig.11111111-2222-3333-4444-555555555555" the last
            // segment parses as a Guid, while for plain "IPM.Note" it is "Note" and fails.
            get
            {
                if (templateId != null)
                {
                    return (Guid)templateId;
                }

                if (Guid.TryParse(Context.MailItem.MessageClass.Split('.').LastOrDefault(), out var guidTemplateId))
                {
                    templateId = guidTemplateId;
                    return guidTemplateId;
                }

                // Without a document, Guid.Empty is returned but not cached, so a later call can
                // still find the id once the document exists.
                if (Document == null)
                {
                    return Guid.Empty;
                }

                var documentPart = Document.GetJalneTroDocumentPart();
                // Unlike the branch above, this caches Guid.Empty when the part or its id is
                // missing, so later calls stop consulting the document.
                templateId = documentPart?.TemplateId ?? Guid.Empty;
                return (Guid)templateId;
            }

            set => templateId = value;
        }

        protected Document Document { get; private set; }

        /// <summary>
        /// Panes are registered with the view before Context is set and Initialize runs the load
        /// and event subscriptions.
        /// </summary>
        public SignatureEditorItemWrapper(IMailItemContext context)
        {
            JalneTroOutlookAddIn.Singleton.RegisterCustomTaskPanes(this, context.View);

            Context = context;

            Initialize();
        }

        public void LoadSignaturePackage()
        {
            var proxy = new JalneTroClientServiceProxy(this);
            
            // A null result skips all loading, leaving the editors and the mail item's fields as
            // they are.
            signaturePackage = proxy.GetTemplateData(TemplateId, BlobTypeEnum.MailSignature);

            if (signaturePackage != null)
            {
                // WPF editor controls must be touched on their owning thread, so the unpacking is
                // queued with BeginInvoke and runs asynchronously, after this method and possibly
                // the constructor have returned.
                GetUiDispatcher()
                    .BeginInvoke(new Action(
                            () =>
                            {
                                using (var outputStream = new MemoryStream(signaturePackage))
                                using (var zip = ZipFile.Read(outputStream))
                                {
                                    // First with a predicate throws when no entry ends in .txt,
                                    // and the same holds for .rtf; the .config entry below uses
                                    // FirstOrDefault and is optional.
                                    using (var txtStream =
                                        zip.First(x => x.FileName.EndsWith(".txt")).OpenReader())
                                    using (var txtReader = new StreamReader(txtStream))
                                    {
                                        TextEditorPane.TextEditor.Text = txtReader.ReadToEnd();
                                    }

                                    using (var rtfStream =
                                        zip.First(x => x.FileName.EndsWith(".rtf")).OpenReader())
                                    {
                                        // The range spans the whole FlowDocument, so loading RTF
                                        // into it replaces any existing content.
                                        var range = new TextRange(RichTextEditorPane.RichTextEditor.Document
                                                .ContentStart,
                                            RichTextEditorPane.RichTextEditor.Document.ContentEnd);
                                        range.Load(rtfStream, DataFormats.Rtf);
                                    }

                                    var signatureSettings = zip.Entries.FirstOrDefault(x =>
                                        x.FileName.EndsWith(".config"));

                                    if (signatureSettings != null)
                                    {
                                        using (var configStream = new MemoryStream())
                                        {
                                            // Extract leaves the stream positioned at its end, so
                                            // it is rewound before XDocument.Load reads it.
                                            signatureSettings.Extract(configStream);
                                            configStream.Position = 0;
                                            try
                                            {
                                                var root = XDocument.Load(configStream).Element("Root");

                                                if (root != null)
                                                {
                                                    // Casting an XElement to string gives null for a
                                                    // missing element, and only non-empty values
                                                    // overwrite the mail item, so an empty To element
                                                    // keeps the current recipients.
                                                    if (!string.IsNullOrEmpty((string)root.Element("Subject")))
                                                    {
                                                        // override existing value
                                                        Context.MailItem.Subject = (string)root.Element("Subject");
                                                    }

                                                    if (!string.IsNullOrEmpty((string)root.Element("To")))
                                                    {
                                                        Context.MailItem.To = (string)root.Element("To");
                                                    }

                                                    if (!string.IsNullOrEmpty((string)root.Element("Cc")))
                                                    {
                                                        Context.MailItem.CC = (string)root.Element("Cc");
                                                    }

                                                    if (!string.IsNullOrEmpty((string)root.Element("Bcc")))
                                                    {
                                                        Context.MailItem.BCC = (string)root.Element("Bcc");
                                                    }
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                // On a parse failure the stream is rewound and the
                                                // raw config text is logged with the error; fields
                                                // already assigned before the failure stay set.
                                                configStream.Position = 0;
                                                var sr = new StreamReader(configStream);
                                                
                                                Trace.TraceError(
                                                    $"OnGetSignaturePackage: error extracting configuration:\n{err.ToMessageStack()}\n{sr.ReadToEnd()}");
                                            }
                                        }
                                    }
                                }
                            }));
            }
        }

        /// <summary>
        /// Ensures a document exists, strips two bookmarks and, once, a trailing empty paragraph,
        /// then uploads the signature zip and the Word content under the template id from the
        /// document part.
        /// </summary>
        public void SaveSignaturePackage()
        {
            Trace.TraceInformation("ItemWrite start");

            try
            {
                // Document can still be null when no Word editor was available during Initialize,
                // so creation is retried here; a failure is only logged, and with no document the
                // uploads are skipped and the proxy is just closed.
                if (Document == null)
                {
                    Trace.WriteLine("OnItemWrite: Trying to create document");

                    TryCreatingDocument();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("OnItemWrite error: {0}", ex);
            }
            

            var proxy = new JalneTroClientServiceProxy(this);
            var oofficeDocumentPart = Document?.GetJalneTroDocumentPart();

            if ((Document != null) && (Document.WordDocument != null))
            {
                // The bookmarks are deleted before packaging, so neither the HTML export in the
                // zip nor the stored template carries them.
                if (Document.WordDocument.Bookmarks.Exists("_MailAutoDisc"))
                {
                    Document.WordDocument.Bookmarks["_MailAutoDisc"].Delete();
                }

                if (Document.WordDocument.Bookmarks.Exists("_MailAutoCamp"))
                {
                    Document.WordDocument.Bookmarks["_MailAutoCamp"].Delete();
                }

                if (!removeLastParagraph)
                {
                    removeLastParagraph = true;

                    RemoveLastParagraphs(Document.WordDocument.Range());
                }

                // GetSignaturePackage rethrows its failures, so an exception while building the
                // zip propagates to the caller, either the Write event or the ribbon button.
                using (var signaturPackageStream = GetSignaturePackage())
                {
                    if (signaturPackageStream != null)
                    {
                        signaturPackageStream.Position = 0;

                        proxy.SaveTemplateData(oofficeDocumentPart.TemplateId, BlobTypeEnum.MailSignature,
                            "application/zip", signaturPackageStream);

                        // Marks the Word document as unchanged once the signature zip has been
                        // uploaded.
                        Document.WordDocument.Saved = true;
                    }
                }

                var templateId = oofficeDocumentPart.TemplateId;
                // WordOpenXMLSafe yields flat OPC XML, which FlatToOpc turns into a package stream
                // stored as a Word template blob; this upload also runs when no signature stream
                // was produced.
                using (var stream1 = OpcHelper.FlatToOpc(XDocument.Parse(Document.WordDocument.WordOpenXMLSafe())))
                {
                    stream1.Position = 0;
                    proxy.SaveTemplateData(templateId, BlobTypeEnum.Document,
                        "application/vnd.openxmlformats-officedocument.wordprocessingml.template", stream1);
                }
            }

	        proxy.Close();
        }

        /// <summary>
        /// The load is started before the events are wired and the document is created, so
        /// TemplateId at that point can only come from MessageClass, and the queued editor filling
        /// may run after TryCreatingDocument.
        /// </summary>
        protected void Initialize()
        {
            Trace.TraceInformation("Initialize");
            
            LoadSignaturePackage();

            Context.MailItem.WriteEvent += OnWriteEventHandler;
            Context.MailItem.CloseEvent += OnCloseEventHandler;
            
            TryCreatingDocument();
        }

        /// <summary>
        /// Each pane is created inside the factory passed to register. The rich-text and plain-text
        /// panes are shown at once, while the designer pane stays hidden until toggled, and the
        /// designer pane receives both editor panes so it can work with them.
        /// </summary>
        public void RegisterTaskPanes(Register register)
        {
            DesignBindingPane = new DataBindingPane();
            DesignBindingPane.AfterToolboxInserted += DesingBindingPaneAfterToolboxInserted;
            designBindingTaskPanel = register(() => DesignBindingPane, "Designer", typeof(OutlookPanelHost),
                MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
            designBindingTaskPanel.VisibleChanged += DesginBindingTaskPanelVisibleChanged;

            RichTextEditorPane = new RichTextEditorPane { SetAutoVisible = true };
            RichTextEditorTaskPanel =
                register(() => RichTextEditorPane, "RichTextEditor", typeof(OutlookPanelHost),
                    MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
            RichTextEditorTaskPanel.VisibleChanged += RichTextEditorTaskPanel_VisibleChanged;
            RichTextEditorTaskPanel.Visible = true;

            DesignBindingPane.RichTextEditor = RichTextEditorPane;

            TextEditorPane = new TextEditorPane { SetAutoVisible = true };
            TextEditorTaskPanel = register(() => TextEditorPane, "TextEditor", typeof(OutlookPanelHost),
                MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);
            TextEditorTaskPanel.VisibleChanged += TextEditorTaskPanel_VisibleChanged;
            TextEditorTaskPanel.Visible = true;

            DesignBindingPane.TextEditor = TextEditorPane;
        }

        /// <summary>
        /// Invalidating the ribbon control makes Office query its GetPressed callback again, so the
        /// toggle button follows the pane's visibility.
        /// </summary>
        private void TextEditorTaskPanel_VisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("TextOnlyDesignPane");
        }

        private void RichTextEditorTaskPanel_VisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("RichTextDesignPane");
        }

        /// <summary>
        /// Only a last paragraph whose text is whitespace is removed; for example a final paragraph
        /// whose text is just the paragraph mark trims to an empty string and is deleted. Hidden
        /// formatting is cleared on it before the deletion.
        /// </summary>
        protected static void RemoveLastParagraphs(Range range)
        {
            var paragraph = range.Paragraphs.LastOrDefault();
            if ((paragraph != null) && (paragraph.Range.Text.Trim() == ""))
            {
                paragraph.Range.Font.Hidden = 0;
                paragraph.Range.Delete();
            }
        }

        public void RegisterCallback(Invoker invoker)
        {
            // The mail tab is hidden and the design tab shown, since this inspector edits a
            // signature rather than a mail.
            invoker()
                .AddCallback("tabJalneTroMail", "GetVisible",
                    (RibbonFactoryActionArgs args) => false);

            invoker()
                .AddCallback("tabJalneTroDesign", "GetVisible",
                    (RibbonFactoryActionArgs args) => true);

            invoker()
                .AddCallback("DesignBindingPane", "PressedOnAction", DesignToggleBindingPane);

            invoker()
                .AddCallback("DesignBindingPane", "GetPressed",
                    (RibbonFactoryActionArgs args) => DesignBindingPanelVisible);

            invoker()
                .AddCallback("SaveDocumentPreview", "OnAction",
                    (RibbonFactoryActionArgs args) =>
                    {
                        // Exports only page one (From 1 To 1) as XPS into a temporary repo folder
                        // named after the template id, converts it to JPEG, uploads it as the
                        // Preview blob and deletes the file; if Word wrote no file, nothing is
                        // uploaded.
                        var proxy = new JalneTroClientServiceProxy(this);
                        var templateId = TemplateId;
                        string filePath = JalneTroEnvironment.CreateAndGetPathOfTemporaryRepoFolder();

                        filePath = System.IO.Path.Combine(filePath, templateId + ".xps");

                        Document.WordDocument.ExportAsFixedFormat(filePath, WdExportFormat.wdExportFormatXPS, false,
                            WdExportOptimizeFor.wdExportOptimizeForOnScreen, WdExportRange.wdExportFromTo, 1, 1,
                            WdExportItem.wdExportDocumentContent, false, true,
                            WdExportCreateBookmarks.wdExportCreateNoBookmarks, false, true, false, Type.Missing);

                        if (System.IO.File.Exists(filePath))
                        {
                            byte[] renderedDocument = FileConversions.ConvertXpsToJpeg(filePath);

                            using (var streamTemplatePreview = new MemoryStream(renderedDocument))
                            {
                                proxy.SaveTemplateData(templateId, BlobTypeEnum.Preview, "image/jpeg",
                                    streamTemplatePreview);
                            }

                            System.IO.File.Delete(filePath);
                        }

                        return null;
                    });

            invoker()
                .AddCallback("FileSaveDesign", "OnAction", (RibbonFactoryActionArgs args) =>
                {
                    SaveSignaturePackage();

                    return null;
                });

            invoker()
                .AddCallback("TextOnlyDesignPane", "GetPressed",
                    (RibbonFactoryActionArgs args) => TextEditorTaskPanel.Visible);

            invoker()
                .AddCallback("RichTextDesignPane", "GetPressed", IsRichTextDesignPanelVisible);

            invoker()
                .AddCallback("TextOnlyDesignPane", "PressedOnAction", TextOnlyDesignPanelPressedOnAction);
            invoker()
                .AddCallback("RichTextDesignPane", "PressedOnAction", RichTextDesignPanelPressedOnAction);

            // Invalidating the whole ribbon makes Office re-query every callback registered above.
            JalneTroOutlookAddIn.Singleton.Ribbon.Invalidate();
        }

        /// <summary>
        /// Each pane is null-checked because the panes exist only after RegisterTaskPanes has run.
        /// </summary>
        protected void Close()
        {
            if (designBindingTaskPanel != null)
            {
                designBindingTaskPanel.Visible = false;
            }

            if (RichTextEditorTaskPanel != null)
            {
                RichTextEditorTaskPanel.Visible = false;
            }

            if (TextEditorTaskPanel != null)
            {
                TextEditorTaskPanel.Visible = false;
            }
        }

        /// <summary>
        /// Flips the current visibility; the pane's VisibleChanged handler then refreshes the
        /// ribbon button.
        /// </summary>
        private object TextOnlyDesignPanelPressedOnAction(RibbonFactoryActionArgs arg)
        {
            TextEditorTaskPanel.Visible = !TextEditorTaskPanel.Visible;
            return null;
        }

        private object RichTextDesignPanelPressedOnAction(RibbonFactoryActionArgs arg)
        {
            RichTextEditorTaskPanel.Visible = !RichTextEditorTaskPanel.Visible;
            return null;
        }

        private object IsRichTextDesignPanelVisible(RibbonFactoryActionArgs arg)
        {
            return RichTextEditorTaskPanel.Visible;
        }

        private void DesginBindingTaskPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("DesignBindingPane");
        }

        /// <summary>
        /// All wrappers share the add-in's single UI dispatcher, which LoadSignaturePackage uses to
        /// reach the WPF editors.
        /// </summary>
        public override Dispatcher GetUiDispatcher()
        {
            return JalneTroOutlookAddIn.Singleton.UiDispatcher;
        }

        /// <summary>
        /// Does nothing if a document already exists or the inspector has no Word editor. An editor
        /// that is not a Word Document yields null from the as-cast and is passed on as is; any
        /// exception is logged as a warning and leaves Document null.
        /// </summary>
        protected void TryCreatingDocument()
        {
            try
            {
                if (Document == null && Context.WordEditor != null)
                {
                    var wordDocumentObject = Context.WordEditor as NetOffice.WordApi.Document;

                    Document = Document.CreateDocument(wordDocumentObject);
                }
            }
            catch (Exception ex)
            {
                // speichern kann auch ohne Dokument passieren, dann ist Document aber auch nicht mehr notwendig
                Trace.TraceWarning($"TryCreatingDocument failed: {ex.ToMessageStack()}");
            }
        }

        /// <summary>
        /// The binding document is handed to the designer pane once, creating it on demand. The
        /// pane's visibility is then set to the toggle button's Pressed state, read dynamically
        /// from the ribbon argument, rather than flipped.
        /// </summary>
        private object DesignToggleBindingPane(RibbonFactoryActionArgs arg)
        {
            if (DesignBindingPane.Document == null)
            {
                if (Document == null)
                {
                    Trace.WriteLine("DesignToggleBindingPane: Trying to create document");

                    TryCreatingDocument();
                }

                DesignBindingPane.Document = Document;
            }

            DesignBindingPanelVisible = ((dynamic)arg.Parameter).Pressed;
            
            return null;
        }

        /// <summary>
        /// Reads and writes the designer task pane's visibility directly, so the panes must be
        /// registered before it is used.
        /// </summary>
        public bool DesignBindingPanelVisible
        {
            get => designBindingTaskPanel.Visible;

            set => designBindingTaskPanel.Visible = value;
        }

        public HotkeyBindings HotkeyBindings { get; set; }

        private void DesingBindingPaneAfterToolboxInserted(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("SetSignature");
        }

        /// <summary>
        /// Builds the zip that LoadSignaturePackage reads back, using the document part's name for
        /// every entry after each invalid file-name and path character is replaced by '-'; for
        /// example "Sales/EU: 2" becomes "Sales-EU- 2".
        /// </summary>
        private MemoryStream GetSignaturePackage()
        {
            var jalneTroDocumentPart = Document.GetJalneTroDocumentPart();
            var name = jalneTroDocumentPart.Name;

            name = Path.GetInvalidFileNameChars().Aggregate(name,
                (current, singleChar) => current.Replace(singleChar, '-'));

            name = Path.GetInvalidPathChars().Aggregate(name,
                (current, singleChar) => current.Replace(singleChar, '-'));

            // The binding mode is switched to EditTemplate before the HTML export here and before
            // the caller's Word template upload.
            jalneTroDocumentPart.BindingMode = JalneTroDocumentModeEnum.EditTemplate;

            var outputStream = new MemoryStream();
            // A fresh GUID-named temp folder per call keeps the HTML export and the supporting
            // files Word writes beside it apart from other saves.
            var tempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Directory.CreateDirectory(tempDirectory);

            try
            {
                using (var zip = new ZipFile())
                {
                    // Plain text is stored as UTF-16 (Encoding.Unicode). The RTF is read back
                    // through a StreamReader and written as Windows-1252.
                    zip.AddEntry(name + ".txt", TextEditorPane.TextEditor.Text, Encoding.Unicode);

                    var tempStream = new MemoryStream();
                    var range = new TextRange(RichTextEditorPane.RichTextEditor.Document.ContentStart,
                        RichTextEditorPane.RichTextEditor.Document.ContentEnd);
                    range.Save(tempStream, DataFormats.Rtf);
                    tempStream.Position = 0;
                    zip.AddEntry(name + ".rtf", new StreamReader(tempStream).ReadToEnd(), Encoding.GetEncoding(1252));

                    using (var sw = new Utf8StringWriter())
                    {
                        // Missing mail fields are written as empty elements, which the loader
                        // treats as absent and does not apply.
                        var doc = new XDocument(
                            new XDeclaration("1.0", "utf-8", null),
                            new XComment(
                                "This content was generated by JalneTro. Changes to this file may cause incorrect behavior."),
                            new XElement("Root",
                                new XElement(
                                    "Subject",
                                    Context.MailItem.Subject ?? ""),
                                new XElement(
                                    "To",
                                    Context.MailItem.To ?? ""),
                                new XElement(
                                    "Cc",
                                    Context.MailItem.CC ?? ""),
                                new XElement(
                                    "Bcc",
                                    Context.MailItem.BCC ?? "")));

                        doc.Save(sw);
                        zip.AddEntry(name + ".config", sw.ToString(), Encoding.UTF8);
                    }

                    var filePath = Path.Combine(tempDirectory, name + ".htm");

                    Document.WordDocument.SaveAs(filePath, WdSaveFormat.wdFormatHTML);
                    // An empty entry path puts the .htm file and its supporting folder at the zip
                    // root beside the other entries.
                    zip.AddDirectory(tempDirectory, string.Empty);

                    zip.Save(outputStream);
                }

            }
            catch (Exception error)
            {
                Trace.TraceError("GetSignaturePackage error: {0}", error);
                throw;
            }
            finally
            {
                // Runs on success and failure alike; the folder is deleted only after zip.Save,
                // which is when the files added from it are read.
                Directory.Delete(tempDirectory, true);
            }

            // Rewound for the caller, which disposes the stream.
            outputStream.Position = 0;
            return outputStream;
        }

        /// <summary>
        /// Every Outlook write of the item also uploads the package; cancel is left unchanged, so
        /// the write itself goes ahead.
        /// </summary>
        private void OnWriteEventHandler(ref bool cancel)
        {
            SaveSignaturePackage();
        }

        private void OnCloseEventHandler(ref bool cancel)
        {
            // Closes the item with olDiscard, dropping unsaved changes to the mail item itself;
            // the signature content persists only through the service uploads.
            Context.MailItem.Close(OlInspectorClose.olDiscard);
        }
    }
}
