/*
 * Wires the Word add-in's ribbon controls to this document wrapper by registering, for each
 * control id and callback name, a handler whose return value answers that ribbon callback. Tab
 * visibility is decided from the JalneTro document part, its finalized flag, the isDestroyed field
 * and the binding mode. Most controls map to handler methods of the class, and a FileSaveAction
 * instance registers its own callbacks in the middle of the sequence. Finalizer and DeFinalizer
 * check and unprotect the document, ask for confirmation, then send a single command through an
 * IPC proxy. Basic document data is loaded only at the very end, after every registration.
 */
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Word;
using JalneTro.AddIn.Word.DocumentActions;
using JalneTro.Core;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace JalneTro.AddIn.Word
{
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        
        /// <summary>
        /// Hands in the invoker so that you can add your own callback to the invoker. 
        /// </summary>
        public void RegisterCallback(Invoker invoker)
        {
            // Each group starts with a fresh invoker.Invoke() call and chains AddCallback on its
            // result. The callback name in the second argument decides how the ribbon reads the
            // handler's return value: a bool for GetVisible and GetEnabled, and null for most
            // actions.
            invoker.Invoke()
                 .AddCallback("tabJalneTroWord", "GetVisible", args =>
                 {
                     // The main tab shows only for a JalneTro document that is not destroyed and
                     // not finalized. A missing document part means the document is not a
                     // JalneTro one, so that check comes first.
                     var documentPart = this.Document.GetJalneTroDocumentPart();
                     if (documentPart == null)
                         return false;

                     // The document part is read before the isDestroyed check, so the lookup also
                     // runs for destroyed documents. Only the combination of a present part, no
                     // destruction and no finalization reaches the final true.
                     if (isDestroyed)
                         return false;

                     if (documentPart.IsFinalized)
                         return false;

                     return true;
                 });

            invoker.Invoke()
                .AddCallback("tabJalneTroWordDesign", "GetVisible", args =>
                {
                    // Design tab visibility does not look at the document part or its finalized
                    // state. It rests only on isDestroyed and on EvalBindingMode returning
                    // EditTemplate, and a destroyed document returns before the mode is evaluated.
                    if (isDestroyed)
                        return false;

                    return EvalBindingMode() == JalneTroDocumentModeEnum.EditTemplate;
                });

            invoker.Invoke()
                .AddCallback("tabJalneTroMinimalWord", "GetVisible", args =>
                {
                    // The minimal tab is the counterpart of the main tab: it shows for documents
                    // without a JalneTro part and for finalized ones. It does not check
                    // isDestroyed, so a destroyed but unfinalized JalneTro document shows neither
                    // tab.
                    var documentPart = this.Document.GetJalneTroDocumentPart();
                    if (documentPart == null || documentPart.IsFinalized)
                        return true;

                    return false;
                });


            invoker.Invoke()
                   .AddCallback("OpenJalneTroSplit", "GetVisible", args =>
                   {
                       // The split view button is always shown and enabled, including on finalized
                       // and non-JalneTro documents.
                       return true; // no visibliy control
                   })
                   .AddCallback("OpenJalneTroSplit", "GetEnabled", args =>
                   {
                       return true;
                   });

            // Controls with a Minimal variant (StandardMinimal, SnippetsMinimal,
            // PrintDocumentMinimal, SendDocumentMinimal) reuse the same handler as their full-tab
            // counterpart. A change to one of those handlers therefore affects both tabs at once.
            invoker.Invoke()
               .AddCallback("GetAddress", "OnAction", GetAddressAction)
               .AddCallback("GetAddress", "GetEnabled", IsAddressEnabled)
               .AddCallback("DocumentParameter", "OnAction", DocumentParameterAction)
               .AddCallback("DocumentParameter", "GetEnabled", DocumentParameterEnabled)
               .AddCallback("ProfileSelectionMenu", "GetContent", ProfileSelectionMenuContent)
               .AddCallback("ProfileSelectionMenu", "GetEnabled", IsProfileSelectionMenuEnabled)
               .AddCallback("ProfileSelectionMenu", "GetItemLabel", ProfileSelectionMenuGetItemLabel)
               .AddCallback("ProfileSelectionMenu", "GetSelectedItemIndex", ProfileSelectionMenuSelectedItemIndex)
               .AddCallback("ProfileSelection", "OnAction", ProfileSelectionAction)
               .AddCallback("ProfileSelection", "GetControlImage", ProfileSelectionImage)
               .AddCallback("ChangeSigner", "OnAction", ChangeSignerAction)
               .AddCallback("ChangeSigner", "GetEnabled", ChangeSignerEnabled)
               .AddCallback("VectorSignature", "PressedOnAction", ToggleVectorSignature)
               .AddCallback("VectorSignature", "GetPressed", IsVectorSignatureVisible)
               .AddCallback("VectorSignature", "GetEnabled", IsVectorSignatureEnabled)
               .AddCallback("Logo", "PressedOnAction", ToggleLogo)
               .AddCallback("Logo", "GetPressed", IsLogoVisible)
               .AddCallback("Logo", "GetEnabled", IsLogoEnabled)
               .AddCallback("Stamper", "PressedOnAction", ToggleStamper)
               .AddCallback("Stamper", "GetPressed", IsStamperVisible)
               .AddCallback("Stamper", "GetEnabled", IsStamperEnabled)
               .AddCallback("DraftMode", "PressedOnAction", ToggleDraftMode)
               .AddCallback("DraftMode", "GetPressed", IsDraftModeVisible)
               .AddCallback("DraftMode", "GetEnabled", IsDraftModeEnabled)
               .AddCallback("ColorMode", "OnAction", ToggleColorMode)
               .AddCallback("ColorMode", "GetEnabled", IsColorModeEnabled)
               .AddCallback("ColorMode", "GetColorModeLabel", GetColorModeLabel)
               .AddCallback("SetCampaign", "PressedOnAction", ToggleCampaign)
               .AddCallback("SetCampaign", "GetPressed", IsCampaignVisible)
               .AddCallback("SetCampaign", "GetEnabled", IsCampaignEnabled)
               .AddCallback("SubTemplateMenu", "GalleryOnAction", SubTemplateAction)
               .AddCallback("SubTemplateMenu", "GetEnabled", IsSubTemplateMenuEnabled)
               .AddCallback("SubTemplateMenu", "GetItemCount", SubTemplateItemCount)
               .AddCallback("SubTemplateMenu", "GetItemImage", SubTemplateItemImage)
               .AddCallback("SubTemplateMenu", "GetItemLabel", SubTemplateItemLabel)
               .AddCallback("DocumentFunctionsGallery", "GalleryOnAction", DocumentFunctionsGalleryAction)
               .AddCallback("DocumentFunctionsGallery", "GetEnabled", args =>
               {
                   // The gallery is enabled only while documentFunctionsUserCommands holds at
                   // least one entry. The count and label callbacks below index into the same
                   // collection, so an index matches a label only while that collection is
                   // unchanged between the ribbon's requests.
                   return documentFunctionsUserCommands.Any();
               })
               .AddCallback("DocumentFunctionsGallery", "GetVisible", args =>
               {
                   return true;
               })
               .AddCallback("DocumentFunctionsGallery", "GetItemCount", args =>
               {
                   // The count returned here bounds the indexes the ribbon later passes to
                   // GetItemLabel. For example, three commands give items 0, 1 and 2.
                   return this.documentFunctionsUserCommands.Count;
               })
               .AddCallback("DocumentFunctionsGallery", "GetItemImage", DocumentFunctionsGalleryItemImage)
               .AddCallback("DocumentFunctionsGallery", "GetItemLabel", args =>
               {
                   // args.Parameter is read dynamically, and its Index property is cast to int and
                   // used directly as the list index. An index at or beyond Count would throw from
                   // the indexer.
                   return this.documentFunctionsUserCommands[(int)((dynamic)args.Parameter).Index].Label;
               })
               .AddCallback("Standard", "OnAction", StandardAction)
               .AddCallback("Standard", "GetEnabled", IsStandardEnabled)
               .AddCallback("StandardMinimal", "OnAction", StandardAction)
               .AddCallback("StandardMinimal", "GetEnabled", IsStandardEnabled)
               .AddCallback("Headline1", "OnAction", Headline1Action)
               .AddCallback("Headline1", "GetPressed", IsHeadline1Selected)
               .AddCallback("Headline1", "GetEnabled", IsHeadline1Enabled)
               .AddCallback("Headline2", "OnAction", Headline2Action)
               .AddCallback("Headline2", "GetPressed", IsHeadline2Selected)
               .AddCallback("Headline2", "GetEnabled", IsHeadline2Enabled)
               .AddCallback("Headline3", "OnAction", Headline3Action)
               .AddCallback("Headline3", "GetPressed", IsHeadline3Selected)
               .AddCallback("Headline3", "GetEnabled", IsHeadline3Enabled)
               .AddCallback("Headline4", "OnAction", Headline4Action)
               .AddCallback("Headline4", "GetPressed", IsHeadline4Selected)
               .AddCallback("Headline4", "GetEnabled", IsHeadline4Enabled)
               .AddCallback("IncrementIndentation", "OnAction", IncrementIndentationAction)
               .AddCallback("IncrementIndentation", "GetEnabled", IsIncrementIndentationEnabled)
               .AddCallback("DecrementIndentation", "OnAction", DecrementIndentationAction)
               .AddCallback("DecrementIndentation", "GetEnabled", IsDecrementIndentationEnabled)
               .AddCallback("NumberingStyle", "GalleryOnAction", NumberingStyleAction)
               .AddCallback("NumberingStyle", "GetEnabled", IsNumberingStyleEnabled)
               .AddCallback("NumberingStyle", "GetItemCount", NumberingStyleItemCount)
               .AddCallback("NumberingStyle", "GetItemImage", NumberingStyleItemImage)
               .AddCallback("NumberingStyle", "GetItemLabel", NumberingStyleItemLabel)
               .AddCallback("NumberingStyle", "GetSelectedItemIndex", NumberingStyleSelectedItemIndex)
               .AddCallback("NumberingBehavior", "GalleryOnAction", NumberingBehaviorAction)
               .AddCallback("NumberingBehavior", "GetEnabled", IsNumberingBehaviorEnabled)
               .AddCallback("NumberingBehavior", "GetItemCount", NumberingBehaviorItemCount)
               .AddCallback("NumberingBehavior", "GetItemImage", NumberingBehaviorItemImage)
               .AddCallback("NumberingBehavior", "GetItemLabel", NumberingBehaviorItemLabel)
               .AddCallback("NumberingBehavior", "GetSelectedItemIndex", NumberingBehaviorSelectedItemIndex)
               .AddCallback("BoldText", "OnAction", BoldTextAction)
               .AddCallback("BoldText", "GetEnabled", IsBoldTextEnabled)
               .AddCallback("ItalicText", "OnAction", ItalicTextAction)
               .AddCallback("ItalicText", "GetEnabled", IsItalicTextEnabled)
               .AddCallback("UnderlineText", "OnAction", UnderlineTextAction)
               .AddCallback("UnderlineText", "GetEnabled", IsUnderlineTextEnabled)
               .AddCallback("CustomStylesMenu", "GetContent", CustomStylesMenuContent)
               .AddCallback("CustomStylesMenu", "GetEnabled", IsCustomStylesEnabled)
               .AddCallback("CustomStyles", "OnAction", CustomStylesAction)
               .AddCallback("CustomStyles", "GetControlImage", CustomStylesImage)
               .AddCallback("ThemeColorMenu", "GetItemCount", ThemeColorMenu_GetItemCount)
               .AddCallback("ThemeColorMenu", "GetItemImage", ThemeColorMenu_GetItemImage)
               .AddCallback("ThemeColorMenu", "GalleryOnAction", ThemeColorMenu_GalleryOnAction)
               .AddCallback("ThemeColorMenu", "GetItemSupertip", ThemeColorMenu_GetItemSupertip)
               .AddCallback("ThemeColorMenu", "GetSelectedIndex", ThemeColorMenu_GetSelectedIndex)
               .AddCallback("ThemeColorMenu", "GetEnabled", ThemeColorMenu_GetEnabled)
               .AddCallback("PdfSave", "OnAction", PdfSaveAction)
               .AddCallback("DesignBindingPane", "PressedOnAction", DesignToggleBindingPane)
               .AddCallback("DesignBindingPane", "GetPressed", IsDesignBindingPanelVisible)
               .AddCallback("InputFieldsPane", "PressedOnAction", ToggleInputFieldsPane)
               .AddCallback("InputFieldsPane", "GetPressed", IsInputFieldsPanelVisible)
               .AddCallback("InputFieldsPane", "GetVisible", args =>
               {
                   // The input fields button is shown only once inputFieldsTaskPanel exists. Its
                   // toggle and pressed-state callbacks are registered regardless, so they may be
                   // wired before the panel is created.
                   return inputFieldsTaskPanel != null;
               })
               .AddCallback("CreateDocumentPreview", "OnAction", SaveDocumentPreview)
               .AddCallback("CreateDocumentPreview", "GetVisible", args =>
               {
                   // The setting is read each time the ribbon asks for visibility, not captured at
                   // registration. A later TemplateAdminMode value is therefore picked up whenever
                   // the control is re-queried.
                   return JalneTro.Core.Settings.JalneTroSettingsProvider<JalneTroSettings>.Settings.TemplateAdminMode;
               })
               .AddCallback("ExtendedBinding", "PressedOnAction", ToggleExtendedBindingPane)
               .AddCallback("ExtendedBinding", "GetPressed", IsExtendedBindingPanelVisible)
               .AddCallback("ExtendedBinding", "GetEnabled", ExtendedBindingEnabled)
               .AddCallback("InsertGotoAt", "OnAction", args =>
               {
                   // A failure to create the bookmark is only traced. Execution continues to the
                   // HasGotoAt invalidation either way.
                   try
                   {
                       this.CreateOpenAtBookmark();
                   }
                   catch (Exception ex)
                   {
                       Trace.TraceError($@"InsertGotoAt Failed with: {ex.Message}");
                   }
                   // Invalidating HasGotoAt makes the ribbon call its GetPressed callback again,
                   // so the toggle reflects whether _JalneTroOpenAt now exists.
                   this.RibbonUi.InvalidateControl("HasGotoAt");
                   return null;
               })
               .AddCallback("GoGotoAt", "OnAction", args =>
               {
                   // Unlike InsertGotoAt and HasGotoAt, this handler has no try/catch, so an
                   // exception from GotoOpenAtBookmark leaves the handler.
                   this.GotoOpenAtBookmark();
                   return null;
               })
               .AddCallback("HasGotoAt", "PressedOnAction", args =>
               {
                   try
                   {
                       // This works as a toggle: an existing _JalneTroOpenAt bookmark is deleted,
                       // otherwise one is created through CreateOpenAtBookmark, the same method
                       // InsertGotoAt uses. Errors on either branch are only traced.
                       if (this.Document.WordDocument.Bookmarks.Exists("_JalneTroOpenAt"))
                       {
                           this.Document.WordDocument.Bookmarks["_JalneTroOpenAt"].Delete();
                       }
                       else
                       {
                           this.CreateOpenAtBookmark();
                       }
                   }
                   catch (Exception ex)
                   {
                       Trace.TraceError($@"HasGotoAt Failed with: {ex.Message}");
                   }
                   return null;
               })
               .AddCallback("HasGotoAt", "GetPressed", args =>
               {
                   // The pressed state is nothing more than whether the bookmark exists. It
                   // therefore also follows bookmarks added or removed outside these buttons, as
                   // soon as the ribbon re-queries.
                   return this.Document.WordDocument.Bookmarks.Exists("_JalneTroOpenAt");
               })
               .AddCallback("Snippets", "PressedOnAction", ToggleSnippetPane)
               .AddCallback("Snippets", "GetPressed", IsSnippetPanelVisible)
               .AddCallback("Snippets", "GetEnabled", SnippetControlEnabled)
               .AddCallback("SnippetsMinimal", "PressedOnAction", ToggleSnippetPane)
               .AddCallback("SnippetsMinimal", "GetPressed", IsSnippetPanelVisible)
               .AddCallback("SnippetsMinimal", "GetEnabled", SnippetControlEnabled)
               .AddCallback("SubDocuments", "PressedOnAction", ToggleSubDocumentsPane)
               .AddCallback("SubDocuments", "GetPressed", IsSubDocumentsPanelVisible)
               .AddCallback("PrintDocument", "OnAction", PrintDocumentAction)
               .AddCallback("PrintDocument", "GetEnabled", args =>
               {
                   // can be enabled even when the document is finalized
                   return true;
               })
               .AddCallback("PrintDocumentMinimal", "OnAction", PrintDocumentAction)
               .AddCallback("PrintDocumentMinimal", "GetEnabled", args =>
               {
                   // Like PrintDocument, the minimal print button is enabled unconditionally, so
                   // printing stays available on finalized and non-JalneTro documents.
                   return true;
               })
               .AddCallback("SendDocument", "OnAction", SendDocumentAction)
               .AddCallback("SendDocument", "GetEnabled", args =>
               {
                   // can be enabled even when the document is finalized
                   return true;
               })
               .AddCallback("SendDocumentMinimal", "OnAction", SendDocumentAction)
               .AddCallback("SendDocumentMinimal", "GetEnabled", args =>
               {
                   // can be enabled even when the document is finalized
                   return true;
               })
               .AddCallback("NextRecipientAddress", "OnAction", NextRecipientAddressAction)
               .AddCallback("NextRecipientAddress", "GetEnabled", IsNextRecipientAddressEnabled)
               .AddCallback("PreviousRecipientAddress", "OnAction", PreviousRecipientAddressAction)
               .AddCallback("PreviousRecipientAddress", "GetEnabled", IsPreviousRecipientAddressEnabled)
               ;

            // The save handler gets the Word document and this wrapper's RibbonUi, and is stored
            // in _fileSaveAction. Each call to RegisterCallback replaces it with a new instance.
            this._fileSaveAction = new JalneTro.AddIn.Word.DocumentActions.FileSaveAction(this.Document.WordDocument, this.RibbonUi);

            // FileSaveAction adds its callbacks through its own invoker.Invoke() chain, between
            // the main group above and the dialog group below.
            this._fileSaveAction.RegisterCallbacks(invoker.Invoke());

            // SaveDocumentPreview serves both this control and CreateDocumentPreview above. Only
            // the latter has its visibility tied to TemplateAdminMode.
            invoker.Invoke()
                .AddCallback("FilePrintPreview", "OnAction", FilePrintPreview)
                .AddCallback("SpellingAndGrammar", "OnAction", SpellingAndGrammar)
                .AddCallback("SpellingAndGrammarMinimal", "OnAction", SpellingAndGrammar)
                .AddCallback("FootnoteInsert", "OnAction", FootnoteInsert)
                .AddCallback("FootnoteInsert", "GetEnabled", ControlEnabled)
                .AddCallback("SaveDocumentPreview", "OnAction", SaveDocumentPreview)
                .AddCallback("LabelsDialog", "OnAction", GetEditLabelsAction)
                .AddCallback("LabelsDialog", "GetEnabled", IsEditLabelsEnabled)
                .AddCallback("EnvelopesAndLabelsDialog", "OnAction", GetEditAddressCoverAction)
                .AddCallback("EnvelopesAndLabelsDialog", "GetEnabled", IsEditAddressCoverEnabled)
                .AddCallback("Finalizer", "OnAction", args =>
                {

                    // PrepareAction runs first and Unprotect(true, true, true) second, both before
                    // any dialog, so a failure in either never reaches the user prompt. These
                    // early exits return false, while a cancelled prompt and a sent command return
                    // null.
                    if (!PrepareAction())
                        return false;
                    if (!Unprotect(true, true, true))
                        return false;

                    // Any result other than OK, including closing the dialog, stops before the IPC
                    // request is built.
                    var result = System.Windows.MessageBox.Show(JalneTro.AddIn.Shared.Resource.FinalizerWarningText, JalneTro.AddIn.Shared.Resource.FinalizerWarningTitle, System.Windows.MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    if (result != MessageBoxResult.OK)
                        return null;

                    // A new proxy is created for this document on every click.
                    // SetDocumentFunctionArgs fills the args with false as its second argument,
                    // and the later Commands assignment overwrites any commands it set, so exactly
                    // one command, Finalize, is sent.
                    var ipc = new JalneTroClientServiceProxy(this);
                    IDocumentFunctionArgs functionArgs = new DocumentFunctionArgs();
                    this.SetDocumentFunctionArgs(functionArgs, false);
                    functionArgs.Commands = new string[] { "Finalize" };
                    // The handler returns null right after CommandDelegate and does not inspect
                    // the outcome here.
                    ipc.CommandDelegate(functionArgs);

                    return null;
                })
                .AddCallback("Finalizer", "GetEnabled", args =>
                {
                    // Enabled only for JalneTro documents that are not yet finalized. This is the
                    // exact opposite of DeFinalizer's GetEnabled.
                    var documentPart = this.Document.GetJalneTroDocumentPart();
                    return documentPart != null && !documentPart.IsFinalized;
                });

            invoker.Invoke()
                .AddCallback("DeFinalizer", "GetVisible", args =>
                {
                    // DeFinalizer is always visible. Whether it can be used is decided only by its
                    // GetEnabled callback below.
                    return true;
                })
                .AddCallback("DeFinalizer", "OnAction", args =>
                {

                    // The steps match Finalizer: prepare, unprotect, then confirm with OK/Cancel.
                    // Only the warning resources and the single DeFinalize command differ.
                    if (!PrepareAction())
                        return false;
                    if (!Unprotect(true, true, true))
                        return false;

                    var result = System.Windows.MessageBox.Show(JalneTro.AddIn.Shared.Resource.DeFinalizerWarningText, JalneTro.AddIn.Shared.Resource.DeFinalizerWarningTitle, System.Windows.MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    if (result != MessageBoxResult.OK)
                        return null;

                    var ipc = new JalneTroClientServiceProxy(this);
                    IDocumentFunctionArgs functionArgs = new DocumentFunctionArgs();
                    this.SetDocumentFunctionArgs(functionArgs, false);
                    functionArgs.Commands = new string[] { "DeFinalize" };
                    ipc.CommandDelegate(functionArgs);

                    return null;

                })
                .AddCallback("DeFinalizer", "GetEnabled", args =>
                {
                    // Enabled only for finalized JalneTro documents.
                    var documentPart = this.Document.GetJalneTroDocumentPart();
                    // Truth table with Finalizer: with no document part, both are disabled; with
                    // an unfinalized part, only Finalizer is enabled; with a finalized part, only
                    // DeFinalizer is enabled.
                    return documentPart != null && documentPart.IsFinalized;
                });

            // Basic data is loaded only after all callbacks are registered, and only for JalneTro
            // documents. Other documents get the callbacks but no data.
            if (this.IsJalneTroDocument)
                LoadDocumentBasicData();
        }
    }
}
