/*
 * Runs the add-in's side of a Word document's lifecycle: opening, generating content through the
 * client proxy, detaching on mail merge, keeping language and hyperlinks in step, and a
 * multi-stage save. A save goes through DocumentBeforeSave and SaveWordFile, which unprotect the
 * document, suspend revision tracking, let the extended binding pane veto the save and prepare
 * protection. DocumentAfterSave then promotes a new document to SavedDocument mode, runs
 * OnSaveAction on a worker thread and re-protects; DocumentAfterSecondSave finishes any extra save
 * it asked for. The isGeneratingDocument flag keeps the open handlers idle while a document is
 * generated. The DataRefreshFinished event is what lets OnSaveAction stop waiting for the client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using static JalneTro.AddIn.Shared.AddInBase;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.ExtendedBinding.View;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.SubDocuments.View;
using JalneTro.AddIn.Shared.SubDocuments.ViewModel;
using JalneTro.AddIn.Shared.Word;
using JalneTro.AddIn.Word.DocumentActions;
using JalneTro.Core.Helper;
using JalneTro.Shared.Document;

using JalneTro.Core.IPC;
using JalneTro.Core.WaitDialog;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.DocumentEngine.Documents;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using static JalneTro.Core.Interfaces.ProfileListChangeArgs;
using Document = NetOffice.WordApi.Document;
using Window = NetOffice.WordApi.Window;
using static JalneTro.AddIn.Shared.Resource;
using DataBindingPane = JalneTro.AddIn.Shared.Binding.DataBindingPane;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    ///   Ribbon ViewModel and implementation for the word ribbon
    /// </summary>
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Name of the custom document property that holds a template id as GUID text;
        /// TryGetTemplateIdFromDocumentProperties reads it and
        /// RemoveTemplateIdFromDocumentProperties deletes it.
        /// </summary>
        private const string DocumentPropertiesTemplateIdKey = "JalneTro-TemplateId";

        /// <summary>
        /// Custom properties tested with CustomPropertyIsSetTrue: when true, Word fields are
        /// refreshed on open (in JalneTroDocumentOpen and PrepareDocument) or before save (in
        /// DocumentBeforeSave).
        /// </summary>
        private const string DocumentPropertiyRefreshFieldsOnOpenName = "OORefreshFieldsOnOpen";
        private const string DocumentPropertiyRefreshFieldsOnSaveName = "OORefreshFieldsOnSave";


        private ICustomTaskPane designBindingTaskPanel;
        private DataBindingPane desingBindingPane;
        private ICustomTaskPane inputFieldsTaskPanel;
        /// <summary>
        /// RefreshInputFieldsPane does nothing while this is null, so a pane that was never
        /// assigned is simply skipped.
        /// </summary>
        private JalneTro.AddIn.Shared.InputFields.InputFieldsPane inputFieldsPane;
        private List<ProfileItem> profiles;

        private MainSnippetViewModel _snippets;
        private readonly ISnippetAppConnector _snippetAppConnector;
        private UIElement snippetPane;
        private ICustomTaskPane snippetTaskPanel;
        private UIElement subDocumentsPane;
        private ICustomTaskPane subDocumentsTaskPanel;
        private SubDocumentsControl subDocuments;
        /// <summary>
        /// CheckExtendedBindingPane casts this to ExtendedBindingControl; null or any other element
        /// type never cancels a save.
        /// </summary>
        private UIElement extendedBindingPane;
        private ICustomTaskPane extendedBindingTaskPanel;
        private SubDocumentController subDocumentController;

        private readonly List<DocumentFunctionMetaData> documentFunctionsEnabled = new List<DocumentFunctionMetaData>();
        private readonly List<DocumentFunctionUserCommand> documentFunctionsUserCommands = new List<DocumentFunctionUserCommand>();
        private readonly Dictionary<DocumentFunctionUserCommand, System.Drawing.Image> documentFunctionsUserCommandsImageCache =
            new Dictionary<DocumentFunctionUserCommand, System.Drawing.Image>();
        private DocumentProtectionSettings documentProtectionSettings;

        /// <summary>
        /// Init is called on both open paths, for new documents in PrepareDocument and for saved
        /// ones in JalneTroDocumentOpen.
        /// </summary>
        private readonly ShapeStateHolder shapeStateHolder;

        private bool isDocumentParameterEnabled;
        private bool isAddressCoverEnabled;
        private bool isNextRecipientEnabled;
        private bool isPrevRecipientEnabled;
        private readonly FormattingController formatCtrl;
        private bool isDestroyed;
        /// <summary>
        /// Set by TryGenerateJalneTroDocument; while true, OpenDocument and JalneTroDocumentOpen
        /// return at once. The failed-unprotect branch of TryGenerateJalneTroDocument is the only
        /// place here that clears it.
        /// </summary>
        private bool isGeneratingDocument;
        private readonly Window view;
        private DateTime lastAction = DateTime.Now;
        private bool documentClosing;
        private bool updateInputFieldsPaneSettings;

        private readonly AddInThemeHelper _addinColorHelper = new AddInThemeHelper();
        private int selectedNumberingStyleIndex;
        private int selectedNumberingBehaviorIndex;
        private int selectedProfileIndex;
        private bool trackingRevisions;
        private WdRevisionsView wdRevisionsViewOriginal;

        private int suspendCountTrackRevision;
        private readonly object lockTrackRevision = new object();

        private Dictionary<Guid, string> assignedSubTemplates;

        /// <summary>
        /// DocumentAfterSave calls OnDocumentAfterSave on this when it is not null, before any of
        /// its other checks.
        /// </summary>
        private FileSaveAction _fileSaveAction;

        /// <summary>
        /// OnSaveAction attaches a handler that releases its wait; raising this event ends the
        /// up-to-30-second wait for the client.
        /// </summary>
        private event EventHandler DataRefreshFinished;

        public override void Close()
        {
            // Snippet group state is persisted before the closing flag is set.
            _snippets.WriteExpandedSnippetGroupIdsIntoSettings();
            documentClosing = true;
        }

        /// <summary>
        /// Stores a fresh document part in NewDocument mode, so EvalBindingMode reports NewDocument
        /// and the first DocumentAfterSave switches it to SavedDocument.
        /// </summary>
        private void CreateTempJalneTroDocumentParts(Guid templateId, Guid internalTemplateId)
        {
            var jalneTroDocumentPart = new JalneTroDocumentPart()
            { BindingMode = JalneTroDocumentModeEnum.NewDocument, TemplateId = templateId, InternalTemplateId = internalTemplateId };
            Document.SetJalneTroDocumentPart(jalneTroDocumentPart);
        }

        /// <summary>
        /// Returns true only when the property exists, has a non-null value, and that value parses
        /// as a GUID; on false, id is Guid.Empty. Any exception from reading the properties is
        /// swallowed by the empty catch and gives false. Example: a value of "abc" logs a warning
        /// and returns false.
        /// </summary>
        public static bool TryGetTemplateIdFromDocumentProperties(Document document, out Guid id)
        {
            id = Guid.Empty;
            try
            {
                // A properties object that is not DocumentProperties becomes null and falls
                // through to false.
                DocumentProperties customProperties = document.CustomDocumentProperties as DocumentProperties;
                if (customProperties != null && customProperties.Count > 0)
                {
                    var property = customProperties[DocumentPropertiesTemplateIdKey];
                    if (property.Value != null)
                    {
                        // A non-string value yields null text, which Guid.TryParse rejects, so the
                        // result is false.
                        var templateIdText = property.Value as string;
                        var parsed = Guid.TryParse(templateIdText, out id);
                        if (parsed)
                        {
                            Trace.TraceInformation("Found valid JalneTro-TemplateID: '{0}'", id);
                        }
                        else
                        {
                            Trace.TraceWarning("Invalid JalneTro-TemplateID: '{0}'", templateIdText);
                        }
                        return parsed;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Failures, such as a missing property, are only traced and never reach the caller.
        /// </summary>
        private void RemoveTemplateIdFromDocumentProperties(Document document)
        {
            try
            {
                var customProperties = document.CustomDocumentProperties as DocumentProperties;
                if (customProperties != null)
                {
                    customProperties[DocumentPropertiesTemplateIdKey].Delete();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("RemoveTemplateIdFromDocumentProperties {0}", ex.ToMessageStack());
            }
        }


        /// <summary>
        /// Shows the wait dialog, then either gives up when the document cannot be unprotected or
        /// sends a "GenerateDocument" command for the published form of the template id through the
        /// client proxy. On the success path neither the flag nor the wait dialog is reset in this
        /// method.
        /// </summary>
        public void TryGenerateJalneTroDocument(Document document, Guid templateId)
        {
            Trace.TraceInformation("ADDIN::TryGenerateJalneTroDocument start");

           
            // Set before the generation starts so OpenDocument and JalneTroDocumentOpen return
            // early while the document is being rebuilt.
            isGeneratingDocument = true;
            WaitDialogController.Start(AddIn.Shared.Resource.PleaseWaitCobra, GetActiveOfficeWindow());

            // Generation is only requested when the document can be unprotected; otherwise nothing
            // is sent to the client and the flag is cleared again.
            if (!Unprotect())
            {
                isGeneratingDocument = false;
                WaitDialogController.Stop(true, true);
                RestoreProtectionAndResumeTracking();
            }
            else
            {
                var client = new JalneTroClientServiceProxy(this);

                // SetDocumentFunctionArgs fills the common values first, so the Commands and
                // TemplateId set afterwards replace whatever it put there.
                IDocumentFunctionArgs args = new JalneTro.DocumentEngine.Documents.DocumentFunctionArgs();
                SetDocumentFunctionArgs(args);

                args.Commands = new[] { "GenerateDocument" };
                args.TemplateId = TemplateIds.Published(templateId);

                client.CommandDelegate(args);

            }

            Trace.TraceInformation("ADDIN::TryGenerateJalneTroDocument end");
        }

        /// <summary>
        /// A document that is not an add-in document counts as NewDocument; otherwise the mode
        /// comes from the stored document part.
        /// </summary>
        private JalneTroDocumentModeEnum EvalBindingMode()
        {
            return !IsJalneTroDocument ? JalneTroDocumentModeEnum.NewDocument : Document.GetJalneTroDocumentPart().BindingMode;
        }

        /// <summary>
        /// Only add-in documents are dispatched to JalneTroDocumentOpen, using the mode stored in
        /// their part.
        /// </summary>
        public override void OpenDocument()
        {
            //Document refresh is in progress. OnOpen will be called again after refresh
            if (isGeneratingDocument)
                return;

            if (IsJalneTroDocument)
            {
                JalneTroDocumentOpen(EvalBindingMode());
            }
        }

        /// <summary>
        /// Also called by MailMergeBeforeMerge after the document has been detached.
        /// </summary>
        public override void Destruct()
        {
            isDestroyed = true;
            SnippetPanelVisible = false;
            JalneTroWordAddIn.Singleton.UnregisterCustomTaskPanes(this);
        }

        /// <summary>
        /// Any mode other than SavedDocument goes through full preparation. A saved document only
        /// reinitialises shape state, optionally refreshes fields, marks itself saved and
        /// invalidates the ribbon; errors on that path are logged as warnings.
        /// </summary>
        public override void JalneTroDocumentOpen(JalneTroDocumentModeEnum documentMode)
        {
            if (isGeneratingDocument)
                return;

            Trace.TraceInformation("ADDIN::JalneTroDocumentOpen start {0}", documentMode);

            if (documentMode != JalneTroDocumentModeEnum.SavedDocument)
            {
                PrepareDocument();
            }
            else
            {
                try
                {
                    shapeStateHolder.Init();

                    if (CustomPropertyIsSetTrue(DocumentPropertiyRefreshFieldsOnOpenName, Document.WordDocument))
                    {
                        Trace.TraceInformation("ADDIN::JalneTroDocumentOpen refresh all word fields because custom property '{0}' is true", DocumentPropertiyRefreshFieldsOnOpenName);
                        RefreshWordFields(Document.WordDocument);
                    }

                    // Clearing the changed state here keeps the field refresh and initialisation
                    // from showing up as user edits.
                    Document.WordDocument.Saved = true;
                    
                    JalneTroWordAddIn.Singleton.Ribbon.Invalidate();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("JalneTroDocumentOpen error: {0}", ex);
                }
            }

            Trace.TraceInformation("ADDIN::JalneTroDocumentOpen end");
        }

        /// <summary>
        /// Screen updating is switched off only when Word is visible, and it is switched back on
        /// through the UI dispatcher.
        /// </summary>
        private void PrepareDocument()
        {
            if (JalneTroWordAddIn.Singleton.WordApplication.Visible)
                ScreenUpdating = false;

            SetDocumentLanguage();
            UpdateHyperlinks();
            RefreshInputFieldsPane();
            shapeStateHolder.Init();

            if (CustomPropertyIsSetTrue(DocumentPropertiyRefreshFieldsOnOpenName, Document.WordDocument))
            {
                Trace.TraceInformation("ADDIN::PrepareDocument refresh all word fields because custom property '{0}' is true and first repaginate document because it's a document that has not been saved yet", DocumentPropertiyRefreshFieldsOnOpenName);
                // Repagination has to come before the field refresh, per the existing note,
                // because a new template document stays empty until then.
                Document.WordDocument.Repaginate(); //required because the new template document will be empty until it is repaginate
                RefreshWordFields(Document.WordDocument);
            }

            Document.WordDocument.Saved = true;

            // BeginInvoke queues the work, so screen updating is restored and the open-at bookmark
            // is reached only after the current dispatcher work. Visibility is checked again at
            // that point.
            GetUiDispatcher().BeginInvoke(() =>
            {
                if (JalneTroWordAddIn.Singleton.WordApplication.Visible)
                {
                    ScreenUpdating = true;
                    GotoOpenAtBookmark();
                }
            });
        }

        /// <summary>
        /// With reloadNodes true (UpdatePanes, PrepareDocument) the nodes are always reloaded. With
        /// false (ContentControlOnExit) they are reloaded only when the pane already has fields.
        /// Errors are traced, not rethrown.
        /// </summary>
        private void RefreshInputFieldsPane(bool reloadNodes = true)
        {
            try
            {
                if (inputFieldsPane != null)
                {
                    if (reloadNodes || inputFieldsPane.ViewViewModel.HasFields)
                    {
                        inputFieldsPane.ViewViewModel.RefreshNodes();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error updating input fields pane: {0}", ex);
            }
        }

        /// <summary>
        /// Switches to print view and unprotects the document. When tracking is on or protection
        /// allows only revisions, it rejects revisions against a minute-truncated timestamp. It
        /// then restores TrackRevisions and the markup filter from custom properties, re-protects
        /// and restores the view in finally.
        /// </summary>
        private void DiscardTrackRevisions()
        {
            var workingMode = JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type;
            try
            {
                // Set view to print layout, this is required
                // so that changed fields will we displayed.
                if (workingMode != WdViewType.wdPrintView)
                    JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type = WdViewType.wdPrintView;

                InitDocumentProtectionSettings();

                var oldProtectionType = Document.WordDocument.ProtectionType;
                var wasProtected = IsProtected();
                try
                {
                    if (wasProtected)
                        if (!Unprotect(false, true, false) && oldProtectionType != WdProtectionType.wdAllowOnlyRevisions)
                            return;

                    var trackRev = Document.WordDocument.TrackRevisions;
                    if (trackRev || oldProtectionType == WdProtectionType.wdAllowOnlyRevisions)
                    {
                        // The timestamp is the file's last write time, or the current time for a
                        // file not on disk. Seconds are dropped: a last write at 14:37:52 becomes
                        // 14:37:00 before it is passed to RejectRevisions.
                        var fi = DateTime.Now;
                        if (File.Exists(Document.WordDocument.FullName))
                        {
                            fi = File.GetLastWriteTime(Document.WordDocument.FullName);
                        }
                        var accept = new DateTime(fi.Year, fi.Month, fi.Day, fi.Hour, fi.Minute, 0);
                        try
                        {
                            Document.WordDocument.RejectRevisions(accept);
                        }
                        catch (Exception exReject)
                        {
                            Trace.TraceError("FixRevisions Reject:{0}", exReject.ToString());
                        }
                    }

                    Trace.TraceInformation("Set OOTrackingRevision");
                    // The "OOTrackRevision" property wins; when it is absent, the value read
                    // before rejecting revisions is used.
                    Document.WordDocument.TrackRevisions = Document.GetCustomProperty<bool>("OOTrackRevision", trackRev);
                    if (OfficeVersion.IsOffice2013OrHigher)
                    {
                        // The markup filter changes only when the property is non-empty and parses
                        // as a WdRevisionsMarkup value; otherwise the current filter stays.
                        var markup = Document.GetCustomProperty<string>("OORevisionsMarkup");
                        WdRevisionsMarkup markupEnumValue;
                        if (!string.IsNullOrEmpty(markup) &&
                            Enum.TryParse(markup, out markupEnumValue))
                            Document.WordDocument.Application.ActiveWindow.View.RevisionsFilter.Markup = markupEnumValue;
                    }
                }
                catch (Exception exInner)
                {
                    Trace.TraceError("FixRevisions Inner:\n{0}", exInner.ToString());
                }

                finally
                {
                    if (wasProtected)
                        Protect();
                    if (workingMode != WdViewType.wdPrintView)
                        JalneTroWordAddIn.Singleton.WordApplication.ActiveWindow.View.Type = workingMode;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("FixRevisions Outer:\n{0}", ex.ToString());
            }
        }


        /// <summary>
        /// Non-add-in documents merge normally. For add-in documents the user must confirm; any
        /// answer other than Yes cancels the merge. On Yes, all content controls are deleted, the
        /// add-in's document part is replaced with null and the wrapper is torn down before the
        /// merge runs.
        /// </summary>
        protected override void MailMergeBeforeMerge(int startRecord, int endRecord, ref bool cancel)
        {
            try
            {
                if (!IsJalneTroDocument)
                {
                    return;
                }

                if (MessageBox.Show(MergeDocument, OpenJalneTroLabel, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
                {
                    cancel = true;
                    return;
                }

                var contentControls = Document.WordDocument.GetContentControls().ToList();
                // Every Word control is deleted in one pass before any wrapper is disposed in a
                // second pass.
                contentControls.ForEach(delegate (JalneTro.AddIn.Shared.Binding.ContentControl ctrl)
                {
                    ctrl.WordContentControl.Delete();
                });
                contentControls.ForEach(delegate (JalneTro.AddIn.Shared.Binding.ContentControl ctrl) { ctrl.Dispose(); });
                Document.SetCustomXmlPart(null, "http://schema.jalnetro.com/JalneTroDocumentPart/1");
                Destruct();
                RibbonUi.Invalidate();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToMessageStack());
            }
        }

        protected override void MailMergeAfterMerge(Document result)
        {
        }

        /// <summary>
        /// Parses the LCID's numeric text as a WdLanguageID. If that fails, it uses the LCID of the
        /// neutral culture for the same two-letter language. If both fail, the result is the enum's
        /// default value.
        /// </summary>
        private WdLanguageID Convert(int lcid)
        {
            WdLanguageID result;
            if (!Enum.TryParse(lcid.ToString(CultureInfo.InvariantCulture), out result))
            {
                Enum.TryParse(CultureInfo.GetCultureInfo(CultureInfo.GetCultureInfo(lcid).TwoLetterISOLanguageName).LCID.ToString(CultureInfo.InvariantCulture), out result);
            }
            return result;
        }

        /// <summary>
        /// Sets the language of the whole content from GetLcid for spelling and grammar checks. Any
        /// failure falls back to Word's automatic detection, and a failure there is only logged.
        /// </summary>
        private void SetDocumentLanguage()
        {
            try
            {
                var lcid = GetLcid();
                Document.WordDocument.Content.LanguageID = Convert(lcid);
            }
            catch (Exception ex)
            {
                Trace.TraceError("SetDocumentLanguage: Setting Document Language for grammarcheck and spellingcheck failed. Detecting language automatically {0}", ex.ToMessageStack());
                try
                {
                    Document.WordDocument.Content.DetectLanguage();
                }
                catch (Exception exdetect)
                {
                    Trace.TraceError("SetDocumentLanguage: Detecting language automatically {0}", exdetect.ToMessageStack());
                }
            }
        }

        protected override void ContentControlOnExit(NetOffice.WordApi.ContentControl contentcontrol, ref bool cancel)
        {
            // False means nodes are reloaded only if the pane already shows fields.
            RefreshInputFieldsPane(false);
        }

        protected override void ContentControlsUpdated()
        {
            // Hyperlinks whose range is a content control follow its updated text.
            UpdateHyperlinks();
        }

        public override void UpdatePanes()
        {
            RefreshInputFieldsPane();
        }

        public override void UpdateImages()
        {
            Trace.TraceInformation("Start updating images");

            // ChangeProfile is only queued, so it runs on the UI thread after this method has
            // returned.
            GetUiDispatcher().BeginInvoke(ChangeProfile);
        }

        /// <summary>
        /// For range hyperlinks that sit on a content control, the address is rebuilt from the
        /// control's displayed text. A current address containing "@" gets a "mailto:" prefix, and
        /// the result is trimmed. Errors are traced and stop the loop.
        /// </summary>
        private void UpdateHyperlinks()
        {
            try
            {
                if (Document == null || !IsJalneTroDocument)
                {
                    return;
                }

                foreach (Hyperlink hyperlink in Document.WordDocument.Hyperlinks)
                {
                    if (hyperlink.Type == MsoHyperlinkType.msoHyperlinkRange)
                    {
                        var range = hyperlink.Range;

                        if (range.ContentControls.Any())  //Range is a content control
                        {
                            string address = hyperlink.Address.Contains("@") ? "mailto:" + range.Text : range.Text;
                            hyperlink.Address = address.Trim();
                        }
                    }
                    // Each hyperlink wrapper is disposed whether or not it was rewritten.
                    hyperlink.Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error updating hyperlinks: {0}", ex);
            }
        }

        /// <summary>
        /// Does nothing while Word is invisible. Otherwise it optionally refreshes fields and then
        /// runs SaveWordFile with the save-as flag. Exceptions are logged and do not cancel the
        /// save by themselves.
        /// </summary>
        public override void DocumentBeforeSave(ref bool saveAsUi, ref bool cancel)
        {
            if (!JalneTroWordAddIn.Singleton.WordApplication.Visible)
                return;

            if (CustomPropertyIsSetTrue(DocumentPropertiyRefreshFieldsOnSaveName, Document.WordDocument))
            {
                Trace.TraceInformation("ADDIN::DocumentBeforeSave refresh all word fields because custom property '{0}' is true", DocumentPropertiyRefreshFieldsOnSaveName);
                RefreshWordFields(Document.WordDocument);
            }

            Trace.TraceInformation("ADDIN::DocumentBeforeSave saveAsUi={0} cancel={1} IsSaving={2}", saveAsUi, cancel, Document.IsSaving);

            try
            {
                SaveWordFile(ref cancel, saveAsUi);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error saving file: {0}", ex);
            }
        }

        public override void DocumentBeforeSecondSave(ref bool cancel)
        {
            if (!JalneTroWordAddIn.Singleton.WordApplication.Visible)
                return;

            Trace.TraceInformation("ADDIN::DocumentBeforeSecondSave");
            try
            {
                // With no save-as flag, SaveWordFile never takes its save-part branch, because
                // that needs saveAsUi to be true.
                SaveWordFile(ref cancel);
            }
            catch (Exception ex)
            {
                Trace.TraceError("DocumentBeforeSecondSave error: {0}", ex);
            }
        }

        /// <summary>
        /// Runs only for add-in documents that Word reports as saved, are not in a nested save, are
        /// not finalized and can be unprotected. A NewDocument part is promoted to SavedDocument.
        /// The SharePoint panel is shown if requested, OnSaveAction runs on a worker thread,
        /// tracking resumes, and the document is re-protected and marked saved.
        /// </summary>
        public override void DocumentAfterSave(ref bool requiresSecondSave)
        {
            if (!JalneTroWordAddIn.Singleton.WordApplication.Visible)
                return;

            Trace.TraceInformation("ADDIN::DocumentAfterSave");
            try
            {
                _fileSaveAction?.OnDocumentAfterSave();

                // An unsaved state here means Word's save did not complete, so nothing after the
                // save is done.
                if (Document == null || Document.IsSaving || !IsJalneTroDocument || !Document.WordDocument.Saved)
                {
                    return;
                }

                var jalneTroDocumentPart = Document.GetJalneTroDocumentPart();

                if (jalneTroDocumentPart != null && jalneTroDocumentPart.IsFinalized)
                {
                    return;
                }

                if (!Unprotect(false, false, false))
                {
                    return;
                }

                // Writing the promoted mode changes the document after it was written to disk, so
                // a second save is requested to store it.
                if (jalneTroDocumentPart != null && jalneTroDocumentPart.BindingMode == JalneTroDocumentModeEnum.NewDocument)
                {
                    jalneTroDocumentPart.BindingMode = JalneTroDocumentModeEnum.SavedDocument;
                    Document.SetJalneTroDocumentPart(jalneTroDocumentPart);
                    requiresSecondSave = true;
                }

                // CustomXMLParts is 1-based, so the loop runs from Count down to 1.
                for (int pos = Document.WordDocument.CustomXMLParts.Count; pos > 0; pos--)
                {
                    var part = Document.WordDocument.CustomXMLParts[pos];
                    // The namespace and the XML are both lower-cased before comparing, so letter
                    // case in the SharePoint metadata does not matter.
                    if (part.NamespaceURI != null && part.NamespaceURI.ToLowerInvariant() == "http://schemas.microsoft.com/office/2006/metadata/customxsn")
                    {
                        Trace.TraceInformation("Saved into SharePoint Lib - check for Display DocumentInformationPanel");
                        if (part.XML.ToLowerInvariant().Contains("<openbydefault>true</openbydefault>") && Document.WordDocument.Application != null)
                        {
                            Trace.TraceInformation("SharePoint Lib is set to DisplayDocumentInformationPanel - force Word to display the Panel.");
                            Document.WordDocument.Application.DisplayDocumentInformationPanel = true;
                        }
                    }
                }

                // Written by the worker and read only after Join.
                bool secondSave = false;

                //OnSaveAction must not run blocking in Word
                Thread workerThread = new Thread(() =>
                {
                    try
                    {
                        //Must pass FullName, because after native save the filename is changand no longer equals original filename
                        secondSave = OnSaveAction(Document.WordDocument.FullName, jalneTroDocumentPart != null && jalneTroDocumentPart.HasNodeOfType<XPathNode>());
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("OnSaveAction error: {0}", ex);
                    }
                });

                workerThread.Start();
                // Waits at most 30 seconds. If the worker has not finished by then, the thread is
                // not stopped, and secondSave is read as it is at that moment.
                workerThread.Join(30000); //Complete save handler in 30 seconds
                // OR-ing keeps a second save that was already requested by the mode promotion.
                requiresSecondSave = secondSave || requiresSecondSave;

                // Pairs with the suspension done in SaveWordFile during DocumentBeforeSave.
                ResumeTrackRevisions();

                if (ProtectionRequired())
                {
                    Protect();
                }

                Document.WordDocument.Saved = true; //add-in sets the saved property to false when saving case protection is required. 
                                                    //We have to set the saved back to true, because otherwise the document is #saved after the add-in saved it                             
            }
            catch (Exception ex)
            {
                Trace.TraceError("DocumentAfterSave error: {0}", ex);
            }
        }

        /// <summary>
        /// Finishes a second save: for an add-in document that is saved and not in a nested save,
        /// tracking resumes only if unprotecting succeeds, then protection is re-applied if
        /// required and the saved flag is set again.
        /// </summary>
        public override void DocumentAfterSecondSave()
        {
            if (!JalneTroWordAddIn.Singleton.WordApplication.Visible)
                return;

            Trace.TraceInformation("ADDIN::DocumentAfterSecondSave");
            try
            {
                if (Document == null || Document.IsSaving || !IsJalneTroDocument || !Document.WordDocument.Saved)
                {
                    return;
                }

                //Only unprotect, when the document was protected before. 
                //Otherwise the document is already unprotected from first save or we don't want to unprotected a non-protected document.
                if (Unprotect(false, false, false))
                {
                    ResumeTrackRevisions();
                }

                if (ProtectionRequired())
                {
                    Protect();
                }

                Document.WordDocument.Saved = true; //add-in sets the saved property to false when saving case protection is required. 
                                                    //We have to set the saved back to true, because otherwise the document is #saved after the add-in saved it                             
            }
            catch (Exception ex)
            {
                Trace.TraceError("DocumentAfterSecondSave error: {0}", ex);
            }
        }

        /// <summary>
        /// User saves document
        /// </summary>
        /// 
        private void SaveWordFile()
        {
            // Clearing Saved first marks the document as changed before BackgroundSave runs.
            Document.WordDocument.Saved = false;

            SaveFileHelper.BackgroundSave(Document);
        }

        /// <summary>
        /// Returns early when there are no unsaved changes, a save is already running, the document
        /// is finalized or it is not an add-in document. Otherwise it unprotects, suspends
        /// tracking, lets the extended binding pane cancel, refreshes contents and prepares
        /// protection, either directly or through the save helper.
        /// </summary>
        private void SaveWordFile(ref bool cancel, bool? saveAsUi = null)
        {
            if (Document == null || Document.IsSaving || Document.WordDocument.Saved || !IsJalneTroDocument)
            {
                return;
            }

            JalneTroDocumentPart part = Document.GetJalneTroDocumentPart();
            if (part != null && part.IsFinalized)
            {
                return;
            }

            InitDocumentProtectionSettings();

            // On a protected document, tracking is suspended only if unprotecting succeeds;
            // otherwise only a warning is logged and the save goes on with tracking unchanged.
            if (IsProtected())
            {
                if (Unprotect(false, true))
                {
                    SuspendTrackRevisions();
                }
                else
                {
                    Trace.TraceWarning("Suspending of track revisions not possible on protected document");
                }
            }
            else
            {
                SuspendTrackRevisions();
            }

            // True aborts Word's save entirely; nothing later in this method runs.
            cancel = CheckExtendedBindingPane(); // if true, cancel saving process completetly
            if (cancel)
            {
                return; 
            }

            Document.WordDocument.RefreshContents();

            var savePart = Document.GetJalneTroCustomXmlPart<DocumentFunctionSavePart>();
            // When the user asked for save-as and a save part exists, the helper performs the save
            // and runs protection preparation through its callback. Word's own save is cancelled.
            if (savePart != null && saveAsUi == true)
            {
                SaveFileHelper.SaveWordFile(Document, savePart, delegate (string filename)
                {
                    ProtectionPrepareDocumentBeforeSave();
                });
                cancel = true;
                return;
            }

            ProtectionPrepareDocumentBeforeSave();
        }

        /// <summary>
        /// Returns true, so the save is cancelled, only when the pane is an ExtendedBindingControl,
        /// the call is on its dispatcher thread and SavePart fails. SavePart is told whether the
        /// document is already in SavedDocument mode.
        /// </summary>
        private bool CheckExtendedBindingPane()
        {
            ExtendedBindingControl extendedBindingControl = extendedBindingPane as ExtendedBindingControl;
            return extendedBindingControl != null
                && extendedBindingControl.CheckAccess()
                && !extendedBindingControl.SavePart(EvalBindingMode() == JalneTroDocumentModeEnum.SavedDocument);
        }

        /// <summary>
        /// Acts only on Word files that have ToolboxData or Extractor assigned or that need XPath
        /// updates, and only if unprotecting succeeds. It sends a "DocumentSaved" command and waits
        /// up to 30 seconds for DataRefreshFinished. It returns true only when that signal arrives
        /// and ToolboxData is assigned, and DocumentAfterSave uses that to request a second save.
        /// </summary>
        private bool OnSaveAction(string filename, bool updateXPathNodes = false)
        {
            if (SaveFileHelper.IsWordDocument(filename) && (IsDocumentFunctionAssigned("ToolboxData") ||
                IsDocumentFunctionAssigned("Extractor") || updateXPathNodes))
            {
                if (Unprotect(true, true))
                {
                    bool refreshed = false;

                    JalneTroClientServiceProxy client = new JalneTroClientServiceProxy(this);

                    IDocumentFunctionArgs args = new JalneTro.DocumentEngine.Documents.DocumentFunctionArgs();
                    args.Commands = new[] { "DocumentSaved" };
                    SetDocumentFunctionArgs(args);
                    args.FileName = filename;
                    args.IsFileSaved = false;

                    if (args.Settings == null)
                    {
                        args.Settings = new Dictionary<string, string>();
                    }

                    // The save time is converted to UTC in XML round-trip format.
                    args.Settings[JalneTroDocumentPart.NodeIdSaveTimestamp] = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Utc);
                    // bool.ToString sends "True" or "False".
                    args.Settings["UpdateXPathNodes"] = updateXPathNodes.ToString();

                    AutoResetEvent resetEvent = new AutoResetEvent(false);

                    EventHandler onReceivedCommand = delegate (object sender, EventArgs e)
                    {
                        resetEvent.Set();
                    };

                    // The handler is attached before the command is sent, so a reply that comes
                    // back quickly still releases the wait; it is detached again whichever way the
                    // wait ends.
                    DataRefreshFinished += onReceivedCommand;

                    client.CommandDelegate(args);

                    // On timeout the method returns false, so no second save is requested on the
                    // client's behalf.
                    if (resetEvent.WaitOne(30000))
                    {
                        refreshed = IsDocumentFunctionAssigned("ToolboxData");
                    }
                    else
                    {
                        Trace.TraceWarning("SaveFile: Timeout waiting for client -> save without refresh");
                    }

                    DataRefreshFinished -= onReceivedCommand;

                    return refreshed;
                }
            }
            return false;
        }
    }
}
