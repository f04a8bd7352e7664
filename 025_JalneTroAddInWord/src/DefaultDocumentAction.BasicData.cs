/*
 * Loads a document's basic data from the JalneTro client service and handles the ribbon actions
 * for printing, sending, PDF export, signer changes, spelling, footnotes and the two task panes.
 * LoadDocumentBasicData reads the document on the calling thread and queues a worker that calls
 * the service. The worker stores the reply in shared fields (profiles, assignedSubTemplates,
 * documentFunctionsEnabled, documentProtectionSettings, trackingRevisions). It then posts the
 * visible UI work back through GetUiDispatcher. The action handlers follow a common order:
 * InitDocumentProtectionSettings, then PrepareAction, then Unprotect. Each path ends in
 * RestoreProtectionAndResumeTracking, either directly or through the finally block of
 * SetDocumentFunctionArgs.
 */
namespace JalneTro.AddIn.Word
{
    using NetOffice.OfficeApi;
    using NetOffice.WordApi;
    using NetOffice.WordApi.Enums;
    using JalneTro.AddIn.Shared.Binding;
    using JalneTro.AddIn.Shared.Helper;
    using JalneTro.AddIn.Shared.InputFields;
    using JalneTro.AddIn.Shared.RibbonFactory;
    using JalneTro.AddIn.Shared.Settings;
    using JalneTro.AddIn.Shared.SubDocuments.ViewModel;
    using JalneTro.AddIn.Shared.Word;
    using JalneTro.AddIn.Word.DocumentActions;
    using JalneTro.AddIn.Word.Misc;
    using JalneTro.AddIn.Word.MultiLetter;
    using JalneTro.Core.Extensions;
    using JalneTro.Core.Helper;
    using JalneTro.Core.Interfaces;
    using JalneTro.Core.IPC;
    using JalneTro.Core.Settings;
    using JalneTro.DocumentEngine.Documents;
    using JalneTro.DocumentEngine.Documents.Word;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Helper;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Returns right away: the service call and the field updates run later on a thread-pool
        /// worker, and the visible changes run later still on the UI dispatcher. Exceptions thrown
        /// while preparing the request, and exceptions thrown inside the worker, are traced rather
        /// than passed to the caller.
        /// </summary>
        private void LoadDocumentBasicData()
        {
            try
            {
                // The document part, template ids, contacts part and the serialized document bytes
                // are all captured here, before queueing, and the worker closure uses these
                // captured values.
                var documentPart = Document.GetJalneTroDocumentPart();
                var templateId = TemplateIds.Create(documentPart.TemplateId, documentPart.InternalTemplateId);
                var contactsPart = Document.GetJalneTroCustomXmlPart<JalneTroContactsPart>();

                var hasXPathBindings = documentPart.HasNodeOfType<XPathNode>();
                var documentHasFileName = !string.IsNullOrEmpty(Document.WordDocument.Path);

                // Context is requested only when the part has XPath bindings and Word reports a
                // non-empty Path. A document that has never been saved gives false here even if it
                // contains bindings.
                var emitDocumentContext = hasXPathBindings && documentHasFileName;

                // The UI language comes from the current thread's UI culture here, whereas
                // SetDocumentFunctionArgs takes it from the CurrentUiLanguageId setting.
                IDocumentFunctionArgs args = new DocumentFunctionArgs
                {
                    TemplateId = templateId,
                    Sender = SenderType.Client,
                    DocumentData = Document.WordDocument.WordOpenXMLAsByteArray(),
                    MetaTemplateId = documentPart.MetaTemplateId,
                    FileName = Document.WordDocument.FullName,
                    IsFileSaved = documentHasFileName,
                    EmitDocumentContext  = emitDocumentContext,
                    DocumentLanguageId = GetLcid(),
                    UILanguageId = Thread.CurrentThread.CurrentUICulture.LCID
                };
                
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        // The proxy is disposed when this block ends. The UI callback posted below
                        // uses only captured values, not the client.
                        using (var client = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()))
                        {
                            var basicData = client.Service.GetDocumentBasicData(args);

                            // A null reply ends the worker before any field is touched, so the
                            // profiles, functions and protection settings from an earlier load
                            // stay as they were.
                            if (basicData == null)
                            {
                                return;
                            }

                            // Stays null when the reply has no profile list, and in that case the
                            // UI callback leaves SelectedProfileIndex unchanged.
                            int? currentProfileIndex = null;
                            assignedSubTemplates = basicData.AssignedSubTemplates;

                            if (basicData.ProfileList != null)
                            {
                                profiles = basicData.ProfileList.Profiles;
                                var currentProfileId = basicData.ProfileList.CurrentProfileId;

                                // Profile precedence: a non-empty ProfileId on the document part
                                // wins. Otherwise the text of a "Profile.Id" TextNode in the
                                // "Profile" section is used. Otherwise the service's
                                // CurrentProfileId is kept.
                                if (documentPart.ProfileId != Guid.Empty)
                                {
                                    currentProfileId = documentPart.ProfileId;
                                }
                                else
                                {
                                    // The sections are built here, before Sections is queried.
                                    documentPart.CreateSections();
                                    var profileCustomContent = documentPart
                                        .Sections
                                        .FirstOrDefault(x => x.Name == "Profile");
                                    if (profileCustomContent != null)
                                    {
                                        var profileIdNode = profileCustomContent.DataNodes.FirstOrDefault(x =>
                                            x is TextNode && x.Id == "Profile.Id");

                                        // A missing node leaves the service's id in place. A node
                                        // whose text does not parse as a Guid (for example "abc")
                                        // results in Guid.Empty.
                                        if (profileIdNode != null
                                            && !Guid.TryParse(((TextNode) profileIdNode).Text, out currentProfileId))
                                        {
                                            currentProfileId = Guid.Empty;
                                        }
                                    }
                                }

                                // FindIndex gives -1 when no profile has that id. That -1 later
                                // reaches SelectedProfileIndex, which SetDocumentFunctionArgs and
                                // the setter treat as "no profile", sending Guid.Empty.
                                currentProfileIndex = profiles.FindIndex(x => x.Id == currentProfileId);
                                // The "(selected)" mark follows the service's CurrentProfileId,
                                // not the id chosen above from the document.
                                Trace.TraceInformation("Got profile list from client: {0}", profiles.Aggregate("",
                                    (current, profile) => current + (profile.Name + (profile.Id == basicData.ProfileList.CurrentProfileId ? " (selected)" : "") + (profile == profiles.Last() ? "" : ", "))));
                            }

                            // The list is cleared before the null check, so a reply without
                            // document functions leaves it empty instead of keeping entries from
                            // an earlier load.
                            documentFunctionsEnabled.Clear();
                            if (basicData.AssignedTemplateDocumentFunctions != null)
                            {
                                var documentFunctions = basicData.AssignedTemplateDocumentFunctions;
                                if (documentFunctions != null && documentFunctions.Any())
                                {
                                    documentFunctionsEnabled.AddRange(documentFunctions);
                                }
                                Trace.TraceInformation("Available document functions for template '{0}': {1}", templateId,
                                    documentFunctionsEnabled.Aggregate("",
                                        (current, x) => current + (", " + x.Id)));
                            }

                            // trackingRevisions changes only on a transition. "WdNoProtection"
                            // while tracking switches it off, and "WdTrackRevisions" while not
                            // tracking switches it on and also stores the markup mode. Any other
                            // protection type leaves the flag and the custom properties as they
                            // are.
                            if (basicData.ProtectionSettings != null)
                            {
                                if (trackingRevisions
                                    && basicData.ProtectionSettings.ProtectionType == "WdNoProtection")
                                {
                                    trackingRevisions = false;
                                    Document.SetCustomProperty("OOTrackRevision", false);

                                }
                                else if (!trackingRevisions&&
                                        basicData.ProtectionSettings.ProtectionType == "WdTrackRevisions")
                                {
                                    trackingRevisions = true;
                                    Document.SetCustomProperty("OOTrackRevision", true);
                                    Document.SetCustomProperty("OORevisionsMarkup", basicData.ProtectionSettings.RevisionsMarkup);
                                }
                                documentProtectionSettings = basicData.ProtectionSettings;
                                // Comments-only protection is applied only when the settings ask
                                // for it and Word reports the document as currently unprotected,
                                // so existing protection is not replaced.
                                if(GetWdProtectionType()==WdProtectionType.wdAllowOnlyComments && Document.WordDocument.ProtectionType == WdProtectionType.wdNoProtection)
                                {
                                    Document.WordDocument.Protect(WdProtectionType.wdAllowOnlyComments);
                                }
                            }

                            if (!string.IsNullOrEmpty(basicData.Context))
                            {
                                Document.SetCustomProperty("OODocumentContext", basicData.Context);
                            }

                            // Only saved documents are checked for staleness, and only when the
                            // service reports a stale date. Invoke at Send priority runs the
                            // view-model update on the pane's dispatcher and blocks this worker
                            // until it finishes.
                            if (documentPart.BindingMode == JalneTroDocumentModeEnum.SavedDocument
                                && basicData.DocumentStaleDateConfigured)
                            {
                                Trace.TraceWarning($"Document seems stale - Stale Date was set to: {basicData.DocumentStaleDate} and your document was generated on {documentPart.Created}.");
                                InputFieldsPanelVisible = true;
                                inputFieldsPane.Dispatcher.Invoke(() =>
                                {
                                    inputFieldsPane.ViewViewModel.DocumentIsStale = true;
                                    inputFieldsPane.ViewViewModel.DocumentStaleInformation =
                                        basicData.DocumentStaleInformation;
                                    inputFieldsPane.ViewViewModel.TemplateId = templateId.TemplateId;
                                }, System.Windows.Threading.DispatcherPriority.Send);
                            }

                            if (IsDocumentFunctionAssigned("RecipientAddresses"))
                            {
                                UpdateRecipientButtons(contactsPart);
                            }

                            // The address cover is offered only when the function is assigned, the
                            // document is not itself built from the address cover template, and
                            // the document is not in template-editing mode.
                            isAddressCoverEnabled =
                                IsDocumentFunctionAssigned("AddressCover") &&
                                documentPart.MetaTemplateId != WordAddressCoverTemplate.ID &&
                                (documentPart.BindingMode != JalneTroDocumentModeEnum.EditTemplate);
                            UpdateDocumentParameterButton(documentPart);

                            // The save is flagged here but performed at the end of the UI
                            // callback. It requires the Save function, the SaveNewDocumentOnOpen
                            // flag read from the Save part stored in args, and a document opened
                            // in NewDocument mode.
                            var savePending = IsDocumentFunctionAssigned("Save") && (args as ICxmlPartStorage).GetCxml<DocumentFunctionSavePart>().SaveNewDocumentOnOpen && documentPart.BindingMode == JalneTroDocumentModeEnum.NewDocument;

                            _fileSaveAction.OnDocumentBasicData(basicData);

                            // BeginInvoke queues this without waiting. By the time it runs, the
                            // document may already be closing, which is why the null check comes
                            // first.
                            GetUiDispatcher().BeginInvoke(new Action(() =>
                            {
                                if (Document == null || Document.WordDocument == null)
                                {
                                    Trace.TraceInformation("LoadDocumentBasicData: Document or Document.WordDocument is null (maybe Word document is closing right now?). The Addin is not be able to use the loaded data and will just end the current action.");
                                    return;
                                }

                                if (currentProfileIndex != null)
                                {
                                    // Assigning through the property invalidates the signer
                                    // controls and updates the sub-document controller when the
                                    // index actually changes.
                                    SelectedProfileIndex = currentProfileIndex.Value;
                                }

                                // When Word is not visible, the gallery, language, activation,
                                // ribbon invalidation and pending save are all skipped.
                                if (JalneTroWordAddIn.Singleton.WordApplication.Visible)
                                {
                                    BuildDocumentFunctionGallery();

                                    // Finalized documents are left untouched. For the others, the
                                    // language is set unless the document is a saved one, tracked
                                    // revisions are discarded, and Saved is then set to true so
                                    // these edits by the add-in do not mark the document as
                                    // modified.
                                    if (!documentPart.IsFinalized)
                                    {
                                        if (documentPart.BindingMode != JalneTroDocumentModeEnum.SavedDocument)
                                        {
                                            SetDocumentLanguage();
                                        }

                                        DiscardTrackRevisions();

                                        Document.WordDocument.Saved = true;
                                    }
                                    
                                    Trace.TraceInformation("WND Activate");
                                    view.Activate();

                                    Trace.TraceInformation("DOC Activate");
                                    view.Document.Activate();

                                    Trace.TraceInformation("Invalidate Ribbon");
                                    RibbonUi.Invalidate();

                                    // Any exception from Save is caught and ignored, so a failed
                                    // save does not end the callback with an error.
                                    if (savePending)
                                    {
                                        try
                                        {
                                            Trace.TraceInformation("Save new document on open");
                                            Document.WordDocument.Save();
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                }
                            }));
                        }
                    }
                    catch (HostNotAvailableException e)
                    {
                        // JalneTro client closed or crashed:
                        GetUiDispatcher().BeginInvoke(new Action(() =>
                        {
                            // Rethrowing inside BeginInvoke raises the exception on the UI thread.
                            // The worker itself carries on and traces the error.
                            throw e;
                        }));
                        Trace.TraceError("LoadDocumentInitialData: {0}\n{1}", e.ToMessageStack(), e.ToFullStackTrace());
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("LoadDocumentInitialData: {0}\n{1}", e.ToMessageStack(),
                        e.ToFullStackTrace());
                    }
                });
            }
            catch (Exception e)
            {
                // This catch covers only the synchronous preparation above, such as reading the
                // parts or serializing the document.
                Trace.TraceError("LoadDocumentInitialData error: {0}", e);
            }
        }

        /// <summary>
        /// Word fields are refreshed first on both paths. The client print module is used only when
        /// the "Print" function is assigned and UsePrintModule is enabled. Otherwise Word's
        /// PrintPreviewAndPrint command is run through its key binding, with PrintPreview as the
        /// fallback. Returns false only when preparation or unprotecting fails.
        /// </summary>
        private new object PrintDocumentAction(RibbonFactoryActionArgs arg)
        {
            Trace.TraceInformation($"ADDIN::PrintDocumentAction refresh all word fields");
            RefreshWordFields(Document.WordDocument);

            if (IsDocumentFunctionAssigned("Print") &&
                JalneTroSettingsProvider<JalneTroSettings>.Settings.UsePrintModule)
            {
                InitDocumentProtectionSettings();

                // Unprotect runs only when PrepareAction succeeds, because || short-circuits.
                if (!PrepareAction() || !Unprotect(true, true, true))
                {
                    return false;
                }

                var args = new DocumentFunctionArgs();
                // SetDocumentFunctionArgs restores protection in its finally block, so the
                // document is protected again before the command is sent.
                SetDocumentFunctionArgs(args);
                args.Commands = new[] {"Print"};

                // This instance is passed as the proxy's callback.
                var client = new JalneTroClientServiceProxy(this);
                client.CommandDelegate(args);
            }
            else
            {
                
                if (!WordSendKeys.TryExecuteActionViaKeyBinding(JalneTroWordAddIn.Singleton.WordApplication
                    , WdKeyCategory.wdKeyCategoryCommand, "PrintPreviewAndPrint"))
                {
                    Document.WordDocument.PrintPreview();
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike printing, protection is removed before the fields are refreshed. Protection comes
        /// back through SetDocumentFunctionArgs on the client path, or through the finally block
        /// below on the Word SendMail path. Returns false without sending when PrepareAction or
        /// Unprotect fails.
        /// </summary>
        private new object SendDocumentAction(RibbonFactoryActionArgs arg)
        { 
            InitDocumentProtectionSettings();
            if (!PrepareAction() || !Unprotect(true, true, true))
            {
                return false;
            }
            Trace.TraceInformation($"ADDIN::SendDocumentAction refresh all word fields");
            RefreshWordFields(Document.WordDocument);

            if (IsDocumentFunctionAssigned("SendEmail"))
            {
               var args = new DocumentFunctionArgs();
                SetDocumentFunctionArgs(args);
                
                args.Commands = new[] { "SendEmail" };

                var client = new JalneTroClientServiceProxy(this);
                client.CommandDelegate(args);
            }
            else
            {
                try
                {
                    // Errors from SendMail are traced only, and the method still returns true.
                    Document.WordDocument.SendMail();
                }
                catch (Exception exception)
                {
                    Trace.TraceError("SendMail Exception:{0} {1}", exception.ToMessageStack(),
                        exception.ToFullStackTrace());
                }
                finally
                {
                    RestoreProtectionAndResumeTracking();
                }
            }

            return true;
        }

        /// <summary>
        /// Fills args from the document and the selected profile. Its finally block always calls
        /// RestoreProtectionAndResumeTracking, so a caller that unprotected the document gets
        /// protection back here. No document edits should follow this call if they need the
        /// document unprotected.
        /// </summary>
        private void SetDocumentFunctionArgs(IDocumentFunctionArgs args, bool useTemporaryFile = false)
        {
            try
            {
                // The profile id is Guid.Empty when profiles is null or the index is negative. For
                // example, index -1 gives Guid.Empty, and index 0 gives profiles[0].Id.
                var profileId = profiles != null && SelectedProfileIndex >= 0
                    ? profiles[SelectedProfileIndex].Id
                    : Guid.Empty;

                // Non-JalneTro documents keep DocumentId as Guid.Empty, and their template,
                // meta-template and language fields keep whatever the caller set.
                args.DocumentId = Guid.Empty;

                if (IsJalneTroDocument)
                {
                    var documentPart = Document.GetJalneTroDocumentPart();
                    args.TemplateId = TemplateIds.Create(documentPart.TemplateId, documentPart.InternalTemplateId);
                    args.DocumentId = documentPart.Id;
                    args.MetaTemplateId = documentPart.MetaTemplateId;
                    // Unlike LoadDocumentBasicData, the document language here comes from the
                    // part's LCID rather than from GetLcid.
                    args.DocumentLanguageId = documentPart.LCID;
                    args.UILanguageId = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId;
                }

                if (Document != null)
                {
                    // With the default useTemporaryFile false, the Open XML is taken with
                    // WordOpenXMLAsByteArray. When true, WordOpenXMLAsByteArrayFromFile is used
                    // instead.
                    args.DocumentData= useTemporaryFile ? Document.WordDocument.WordOpenXMLAsByteArrayFromFile() : Document.WordDocument.WordOpenXMLAsByteArray();
                    args.FileName = Document.WordDocument.FullName;
                    args.IsFileSaved = !string.IsNullOrEmpty(Document.WordDocument.Path);
                }

                if (shapeStateHolder != null)
                {
                    args.ShapeStates = shapeStateHolder.ShapeStates;
                }

                args.Profile = new Profile(profileId);
                args.Sender = SenderType.Client;
                // The handle stays IntPtr.Zero when there is no document or when
                // GetActiveOfficeWindow throws. That exception is only traced as a warning.
                args.WindowHandle = IntPtr.Zero;

                if (Document != null)
                {
                    try
                    {
                        args.WindowHandle = GetActiveOfficeWindow();
                    }
                    catch (Exception findWndException)
                    {
                        Trace.TraceWarning("GetWindowHandle exception: {0}", findWndException);
                    }
                }

                Trace.TraceInformation("Arguments:");
                Trace.TraceInformation("  Sender:       {0}", args.Sender);
                Trace.TraceInformation("  ProfileId:    {0}", args.Profile.ProfileId);
                Trace.TraceInformation("  TemplateId:   {0}", args.TemplateId);
                Trace.TraceInformation("  DocumentId:   {0}", args.DocumentId);
                Trace.TraceInformation("  WHnd:         {0}", args.WindowHandle);
                // The document size is logged as 0 when no data was set.
                Trace.TraceInformation("  Document Size:{0}", args.DocumentData != null ? args.DocumentData.Length : 0);

            }
            finally
            {
                RestoreProtectionAndResumeTracking();
            }
        }

        /// <summary>
        /// Enabled only when "ProfileData" is assigned, a profile index of 0 or more is selected,
        /// and the part's content has a "Signer_0" element. A null Document, part or content makes
        /// exists false through the null-conditional operators.
        /// </summary>
        private new object ChangeSignerEnabled(RibbonFactoryActionArgs arg)
        {
            var documentPart = Document?.GetJalneTroDocumentPart();
            var exists = documentPart?.Content?.Element("Signer_0") != null;

            return IsDocumentFunctionAssigned("ProfileData")
                   && !(selectedProfileIndex < 0) && (exists);
        }

        /// <summary>
        /// Unlike the other actions, PrepareAction runs before InitDocumentProtectionSettings here.
        /// Returns false when preparation fails and null otherwise.
        /// </summary>
        private new object ChangeSignerAction(RibbonFactoryActionArgs arg)
        {
            if(!PrepareAction())
            {
                return false;
            }
        
            InitDocumentProtectionSettings();
            ChangeSigner();
            return null;
        }

        public override bool SupportJalneTroSave()
        {
            return true;
        }

        /// <summary>
        /// Selection changes run no code here, and the base implementation is not called.
        /// </summary>
        protected override void ApplicationOnWindowSelectionChange(Selection sel)
        {
        }

        #region Task pane toggle buttons

        /// <summary>
        /// Invalidating the control makes the ribbon query IsDesignBindingPanelVisible again, so
        /// the toggle follows the pane's real visibility.
        /// </summary>
        private void DesginBindingTaskPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("DesignBindingPane");
        }

        private new object IsDesignBindingPanelVisible(RibbonFactoryActionArgs arg)
        {
            return DesignBindingPanelVisible;
        }

        /// <summary>
        /// If Pressed cannot be read, the pane is hidden instead of being left in an unknown state.
        /// </summary>
        private new object DesignToggleBindingPane(RibbonFactoryActionArgs arg)
        {
            try
            {
                DesignBindingPanelVisible = arg.Parameter.Pressed;
            }
            catch
            {
                DesignBindingPanelVisible = false;
            }
            return null;
        }

        /// <summary>
        /// Has no backing field; reads and writes go straight to the task panel.
        /// </summary>
        public bool DesignBindingPanelVisible
        {
            get { return designBindingTaskPanel.Visible; }
            set { designBindingTaskPanel.Visible = value; }
        }

        /// <summary>
        /// The visibility is saved as a setting only when updateInputFieldsPaneSettings is set and
        /// the document is not closing, so a pane hidden because its document closes is not saved.
        /// </summary>
        private void InputFieldsTaskPanelVisibleChanged(object sender, EventArgs e)
        {
            RibbonUi.InvalidateControl("InputFieldsPane");
            if (updateInputFieldsPaneSettings && !documentClosing)
            {
                JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.InputFieldsPaneActivated = InputFieldsPanelVisible;
                JalneTroSettingsProvider<JalneTroAddInSettings>.SaveSettings();
            }
        }

        private new object IsInputFieldsPanelVisible(RibbonFactoryActionArgs arg)
        {
            return InputFieldsPanelVisible;
        }

        /// <summary>
        /// If Pressed cannot be read, the input fields pane is hidden, as with the design binding
        /// pane.
        /// </summary>
        private new object ToggleInputFieldsPane(RibbonFactoryActionArgs arg)
        {
            try
            {
                InputFieldsPanelVisible = arg.Parameter.Pressed;
            }
            catch
            {
                InputFieldsPanelVisible = false;
            }
            return null;
        }

        public bool InputFieldsPanelVisible
        {
            get { return inputFieldsTaskPanel.Visible; }
            set { inputFieldsTaskPanel.Visible = value; }
        }

        #endregion

        /// <summary>
        /// Refreshes the fields and opens Word's print preview without changing protection.
        /// </summary>
        private new object FilePrintPreview(RibbonFactoryActionArgs arg)
        {
            Trace.TraceInformation($"ADDIN::FilePrintPreview refresh all word fields");
            RefreshWordFields(Document.WordDocument);
            Document.WordDocument.PrintPreview();

            return null;
        }

        /// <summary>
        /// When Unprotect fails, it returns false and no check is run. A grammar check failure is
        /// traced and shown to the user, and protection is restored in every case.
        /// </summary>
        private new object SpellingAndGrammar(RibbonFactoryActionArgs arg)
        {
            if(!Unprotect(true, true, true))
            {
                return false;
            }
            try
            {
                Document.WordDocument.CheckGrammar();
            }
            catch (Exception e)
            {
                Trace.TraceError("Could not check grammar. Exception: {0}", e.ToMessageStack());
                MessageBox.Show(JalneTro.AddIn.Shared.Resource.GrammarCheckFailed, JalneTro.AddIn.Shared.Resource.GrammarCheckFailedCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                RestoreProtectionAndResumeTracking();
            }

            return null;
        }

        /// <summary>
        /// A footnote is added only when the selection's range is not inside a content control.
        /// Both that case and any exception show the same message box.
        /// </summary>
        private new object FootnoteInsert(RibbonFactoryActionArgs arg)
        {
            try
            {
                var range = Document.WordDocument.Application.Selection.Range;
                if (range.ParentContentControl == null)
                {
                    Document.WordDocument.Footnotes.Add(Range: range);
                }
                else
                {
                    MessageBox.Show(JalneTro.AddIn.Shared.Resource.FootnoteNotInsertableIntoContentControl, JalneTro.AddIn.Shared.Resource.FootnoteInsertError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Could not insert footnote. Exception: {0}", e.ToMessageStack());
                MessageBox.Show(JalneTro.AddIn.Shared.Resource.FootnoteNotInsertableIntoContentControl, JalneTro.AddIn.Shared.Resource.FootnoteInsertError, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return null;
        }

        /// <summary>
        /// Multi-letter documents, meaning ones with RecipientAddresses assigned, IsMultiLetter set
        /// and more than one contact, get a dialog with three outcomes. Cancelled restores
        /// protection and stops. A true result sends "SaveAsMultiLetter" to the client. Any other
        /// result falls through to the single PDF save below.
        /// </summary>
        private new object PdfSaveAction(RibbonFactoryActionArgs arg)
        {
            if (!PrepareAction() || !Unprotect(true,true,true))
            {
                return false;
            }
            Trace.TraceInformation($"ADDIN::PdfSaveAction refresh all word fields");
            RefreshWordFields(Document.WordDocument);

            if (IsDocumentFunctionAssigned("RecipientAddresses"))
            {
                var contactsPart = Document.GetJalneTroCustomXmlPart<JalneTroContactsPart>();

                if (contactsPart != null && contactsPart.IsMultiLetter && contactsPart.Contacts.Count > 1)
                {
                    var dlg = new SaveAsMultiLetterView { ViewViewModel = new SaveAsMultiLetterViewModel() };

                    var dlgResult = dlg.ShowDialog(GetActiveOfficeWindow());
                    if (dlg.Cancelled)
                    {
                        // Cancelling restores protection here; the client path below relies on
                        // SetDocumentFunctionArgs for that.
                        RestoreProtectionAndResumeTracking();
                        return null;
                    }

                    if (dlgResult.HasValue && dlgResult.Value)
                    {
                        IDocumentFunctionArgs args = new DocumentFunctionArgs();
                        SetDocumentFunctionArgs(args);

                        var client = new JalneTroClientServiceProxy(this);
                        args.Commands = new[] { "SaveAsMultiLetter" };
                        // Settings are passed as strings: the type is cast to int and then
                        // formatted, and the booleans become "True" or "False".
                        args.Settings =
                            new Dictionary<string, string>
                            {
                            { "SaveMultiLetterType", ((int)dlg.ViewViewModel.Type).ToString() },
                            {"SaveMultiLetterCombine", dlg.ViewViewModel.Combine.ToString()},
                            {"SaveMultiLetterOpen", dlg.ViewViewModel.Open.ToString()}
                                };

                        client.CommandDelegate(args);
                        return null;
                    }
                }
            }
            // Covers documents that are not multi-letter, documents with one contact, and dialogs
            // closed without a true result; protection is restored even if the save throws.
            try
            {
                SaveFileHelper.SavePdfFile(Document);
            }
            finally
            {
                RestoreProtectionAndResumeTracking();
            }

            return null;
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged, so the ribbon is invalidated only
        /// on real changes. The controller receives Guid.Empty for out-of-range indexes. For
        /// example, with three profiles, value 3 gives Guid.Empty and value 1 gives profiles[1].Id.
        /// </summary>
        private int SelectedProfileIndex
        {
            get { return selectedProfileIndex; }
            set
            {
                if (selectedProfileIndex == value)
                {
                    return;
                }

                selectedProfileIndex = value;
                RibbonUi.InvalidateControl("ChangeSigner");
                RibbonUi.InvalidateControl("VectorSignature");

                if (subDocumentController != null)
                {
                    subDocumentController.CurrentProfileId = selectedProfileIndex < 0 ||
                                                             profiles == null ||
                                                             selectedProfileIndex >= profiles.Count
                                                                ? Guid.Empty
                                                                : profiles[selectedProfileIndex].Id;
                }
            }
        }

    }
}
