/*
 * Wraps one Outlook mail item and connects its inspector, its Word editor document, the ribbon
 * callbacks and a snippet task pane to the JalneTro client service. The constructor stores the
 * context, registers task panes and context events, then calls Initialize. Initialize hooks the
 * mail item events and starts background loads of the profile and language lists while loading the
 * signature configuration in place. The two selection indexes are shared by those background
 * loads, the ribbon callbacks, OnItemWrite and every service request built by
 * SetDocumentFunctionArgs and CreateMsgSettings. The Word document wrapper is created lazily on
 * open, load or activation, SealDocument strips JalneTro markup when the mail is sent, and service
 * replies come back through OnCustomDocumentXmlPartChanged to update subject, recipients and
 * signature.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Outlook.Class;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.Extensions;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.AddIn.Shared.Snippets;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.Controls.Helper;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using static JalneTro.Core.Interfaces.ProfileListChangeArgs;
using JalneTro.Core.IPC;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Settings;
using JalneTro.Core.Utilities;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using Application = NetOffice.WordApi.Application;
using ContentControl = NetOffice.WordApi.ContentControl;
using CustomXmlPart = NetOffice.OfficeApi.CustomXMLPart;
using Document = NetOffice.WordApi.Document;
using DocumentSpace = JalneTro.AddIn.Shared.Binding.Document;
using Language = JalneTro.Core.JalneTroService.Language;
using Profile = JalneTro.Shared.DocumentFunction.Profile;
using Selection = NetOffice.WordApi.Selection;
using UserControl = System.Windows.Forms.UserControl;
using Window = System.Windows.Window;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Subclasses customise behaviour through the virtual hooks Initialize, Close, Loaded,
    /// OnLoaded, OnItemClose, OnItemWrite, OnItemPropertyChange, ContentControlsUpdated,
    /// SealDocument, RegisterCallback and RegisterTaskPanes. Some steps in this class also cast the
    /// instance to FormatMailItemWrapper, SignatureMailItemWrapper, DesignMailItemWrapper or
    /// MailItemWrapper and run extra work only for that subtype.
    /// </summary>
    internal abstract class BaseMailItemWrapper : AppConnector, IMailWrapper, IRibbonViewModel, IRegisterRibbonViewModel, IDisposable
    {
        /// <summary>
        /// Keys of the settings dictionary built by CreateMsgSettings and sent with service
        /// commands. showCampaign and preferredCampaign are added only when the matching argument
        /// has a value; the other four keys are always present.
        /// </summary>
        protected const string SShowCampaign = "showCampaign";
        protected const string SPreferredCampaign = "preferredCampaign";
        protected const string SDomain = "domains";
        protected const string SLcid = "lcid";
        protected const string SOrganization = "orgId";
        protected const string SNewMail = "newMail";
        /// <summary>
        /// Marks the quoted original text in replies and forwards. SealDocument keeps this bookmark
        /// while deleting all others, TrySealOrginalMail strips markup inside its range, and
        /// SetInternalMailLanguage limits the proofing language to the text before it.
        /// </summary>
        protected const string OriginalBookmarkName = "_MailOriginal";
        /// <summary>
        /// Set by MarkCursor over the current selection and selected again by RestoreCursor.
        /// </summary>
        protected const string GoBackCursorBookmarkName = "_GoBackCursor";
        protected const string TempBookmarkName = "_tempBookmark";

        /// <summary>
        /// Created in the constructor with a registry helper. It supplies the default signature
        /// names for new and for reply or forward mails, and Close calls Update(false, false) on
        /// it.
        /// </summary>
        protected InternalOutlookSignatureHandler EmailSignature { get; private set; }

        /// <summary>
        /// True only while OnItemWrite runs inside ItemWrite; the finally block resets it even when
        /// the write throws.
        /// </summary>
        protected bool IsSaving { get; set; }

        // Snippet
        private UserControl _snippetPane;

        /// <summary>
        /// Returned by the register delegate in RegisterTaskPanes and may be null.
        /// SnippetPanelVisible reads and writes its visibility, and its VisibleChanged event
        /// persists the pane state.
        /// </summary>
        private ICustomTaskPane _snippetTaskPanel;
        private UIElement _snippetsControl;
        /// <summary>
        /// Created in RegisterTaskPanes and bound as the snippets control's DataContext. It is
        /// initialised lazily when the pane is shown or the hotkey fires, and Close stores its
        /// expanded group ids before clearing the field.
        /// </summary>
        private MainSnippetViewModel _snippets;
        /// <summary>
        /// Created in RegisterCallback only when a snippet hotkey can be parsed from the settings;
        /// otherwise it stays null.
        /// </summary>
        public HotkeyBindings HotkeyBindings
        {
            get;
            set;
        }

        // ContactSelection
        protected List<ProfileItem> profiles = new List<ProfileItem>();
        /// <summary>
        /// Index into profiles; -1 until the background profile load finishes or when no profile
        /// matched and the list was empty.
        /// </summary>
        protected int selectedProfileIdx = -1;
        /// <summary>
        /// Replaced as a whole by InitDomainSignatureNameMapping whenever the language, profile or
        /// lists change.
        /// </summary>
        protected Dictionary<string, List<string>> domainSignatureNameMapping = new Dictionary<string, List<string>>();

        // Language
        protected List<Pair<Language, string>> languages = new List<Pair<Language, string>>();
        /// <summary>
        /// Index into languages; -1 until AcquireLanguages finishes. GetLcid falls back to the
        /// service while it is out of range.
        /// </summary>
        protected int selectedLanguageIdx = -1;

        /// <summary>
        /// Guards OnLoaded so it runs at most once, on the first successful document creation.
        /// </summary>
        private bool loaded;
        private readonly SnippetAppConnector _snippetAppConnector;

        /// <summary>
        /// Set first in Close so SnippetPanelVisibleChanged stops persisting the pane state while
        /// the panes are torn down.
        /// </summary>
        private bool isClosing;

        protected MailItem mailItem;
        protected IMailItemContext context;
        protected string messageClass;
        /// <summary>
        /// Cache for GetTemplateId; null means not resolved yet. SetTemplateId overwrites it
        /// directly.
        /// </summary>
        private TemplateIds? templateId;

        /// <summary>
        /// Snapshot of mailItem.Saved taken by SetSavedState; this class only writes it.
        /// </summary>
        protected bool SavedState;

        /// <summary>
        /// Order matters: the mail item and message class are captured before the signature handler
        /// and the snippet connector are built, panes are registered before events are hooked, and
        /// Initialize runs last. Initialize is virtual, so a subclass override runs before the
        /// subclass constructor body.
        /// </summary>
        public BaseMailItemWrapper(IMailItemContext context)
        {
            this.context = context;
            mailItem = context.MailItem;
            // Captured once; IsEditorMode, IsRegularMode and GetTemplateId keep reading this value
            // even after SealDocument rewrites the mail item's MessageClass.
            messageClass = mailItem.MessageClass;

            EmailSignature = new InternalOutlookSignatureHandler(context, new RegistryHelper());

            // SnippetConnector
            _snippetAppConnector = new SnippetAppConnector(this);

            JalneTroOutlookAddIn.Singleton.RegisterCustomTaskPanes(this, context.View);

            context.Activated += context_Activated;
            context.Loaded += context_Loaded;
            context.Close += context_Close;

            Initialize();
        }

        /// <summary>
        /// Close runs first, while the handlers are still attached, and only then are all three
        /// context handlers removed, so no later Activated or Loaded reaches a closed wrapper.
        /// </summary>
        private void context_Close(object sender, EventArgs e)
        {
            Close();

            context.Activated -= context_Activated;
            context.Loaded -= context_Loaded;
            context.Close -= context_Close;
        }

        private void context_Loaded(object sender, EventArgs e)
        {
            Loaded();
        }

        private void context_Activated(object sender, EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// Debounce timer. Every ContentControlBeforeContentUpdate event restarts it, and Loaded
        /// sets a 100 ms interval, so ContentControlsUpdated runs once, 100 ms after the last
        /// update in a burst.
        /// </summary>
        private readonly DispatcherTimer awaitContentControlsUpdated = new DispatcherTimer();

        /// <summary>
        /// The timer is stopped first so each burst produces a single tick. Failures in the
        /// subclass hook are logged and not rethrown into the dispatcher.
        /// </summary>
        private void AwaitContentControlsUpdatedOnTick(object sender, EventArgs eventArgs)
        {
            try
            {
                awaitContentControlsUpdated.Stop();
                ContentControlsUpdated();
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.TraceError("Could not update content controls. Exception: {0}", exception.ToMessageStack());
            }
        }

        /// <summary>
        /// Hook for subclasses, called on the UI dispatcher after content controls settle; it does
        /// nothing here.
        /// </summary>
        protected virtual void ContentControlsUpdated()
        {
        }

        #region - Common functions -

        /// <summary>
        /// Sent under the domains key by CreateMsgSettings; this class only reads it.
        /// </summary>
        protected string Domains { get; set; }

        /// <summary>
        /// The internal template id is preferred over the published one. The mail counts as a
        /// JalneTro document whenever either id is a non-empty GUID.
        /// </summary>
        protected bool IsJalneTroDocument
        {
            get
            {
                // Each GetTemplateId call may resolve and cache the ids. When Document is still
                // null and the message class holds no GUID, nothing is cached, so this check can
                // change later once the document exists.
                var templateId = GetTemplateId().InternalTemplateId ?? GetTemplateId().TemplateId ?? Guid.Empty;
                return templateId != Guid.Empty;
            }
        }

        /// <summary>
        /// Editor mode decides the design tab visibility, GetDesignMode, and whether UpdateSubject
        /// rewrites the subject and recipients.
        /// </summary>
        protected bool IsEditorMode => messageClass.StartsWith("IPM.Note.Editor");

        protected bool IsRegularMode => messageClass.StartsWith("IPM.Note.Regular");

        /// <summary>
        /// Set once by TryCreatingDocument when the Word editor is available; null before that.
        /// </summary>
        protected DocumentSpace Document { get; private set; }

        /// <summary>
        /// Resolution order: cached value, then GUID segments in the message class, then the
        /// signature configuration entry whose name equals the default signature name. The
        /// message-class and configuration paths cache their result; a null Document returns an
        /// empty published id without caching.
        /// </summary>
        protected TemplateIds GetTemplateId()
        {
            if (templateId.HasValue)
            {
                return templateId.Value;
            }

            // We try to extract the template id from the message class
            var templateIdsFromMailItemMessageClass = messageClass.Split('.')
                .Select(el =>
                {
                    Guid guid;
                    if (Guid.TryParse(el, out guid))
                    {
                        return new Guid?(guid);
                    }
                    return null;
                })
                .Where(v => v.HasValue)
                .Select(v => v.Value)
                .ToArray();

            // One GUID gives a published id; two give TemplateIds.Create with the first and second
            // GUID in that order. Zero or three or more GUIDs fall through to the configuration
            // lookup.
            if (templateIdsFromMailItemMessageClass.Length == 1 || templateIdsFromMailItemMessageClass.Length == 2)
            {
                templateId = templateIdsFromMailItemMessageClass.Length == 1
                    ? TemplateIds.Published(templateIdsFromMailItemMessageClass[0])
                    : TemplateIds.Create(templateIdsFromMailItemMessageClass[0],
                        templateIdsFromMailItemMessageClass[1]);

                return templateId.Value;
            }

            // Without the Word document the configuration lookup is skipped and Guid.Empty is
            // returned uncached, so a later call can still find the signature entry.
            if (Document == null)
            {
                return TemplateIds.Published(Guid.Empty);
            }

            // Loads the configuration only if it is still null.
            AcquireSignatureConfiguration();

            // The entry is matched by its Name against GetDefaultSignatureName, so replies and
            // forwards use the reply signature entry and new mails the new-message entry.
            OutlookSignatureConfiguredSignaturesFileEntry defaultSignatureFileEntry = null;
            if (SignatureConfiguration != null)
            {
                defaultSignatureFileEntry = SignatureConfiguration
                    .ConfiguredSignatureFiles
                    .FirstOrDefault(x => x.Name == GetDefaultSignatureName());
            }

            // A missing configuration or entry caches Guid.Empty; from then on the mail counts as
            // not a JalneTro document until SetTemplateId changes the cache.
            templateId = TemplateIds.Published(defaultSignatureFileEntry?.Id ?? Guid.Empty);
            System.Diagnostics.Trace.TraceInformation("BaseMailItem TemplateId is '{0}'", templateId);

            return templateId.Value;
        }

        /// <summary>
        /// Plain-text bodies require plain content.
        /// </summary>
        public override bool IsPlainTextContentRequired()
        {
            return mailItem.BodyFormat == OlBodyFormat.olFormatPlain;
        }

        /// <summary>
        /// The value is always stored in the cache, whether or not it carries a template id.
        /// </summary>
        protected void SetTemplateId(TemplateIds value)
        {
            templateId = value;
        }

        /// <summary>
        /// Hooks six mail item events and then starts the profile and language loads on the thread
        /// pool. Because those run in the background, profiles and languages may still be empty
        /// when the ribbon first queries them, while the signature configuration is loaded
        /// synchronously here.
        /// </summary>
        protected virtual void Initialize()
        {
            Trace("Initialize");

            mailItem.OpenEvent += ItemOpen;
            mailItem.CloseEvent += ItemClose;
            mailItem.WriteEvent += ItemWrite;
            mailItem.SendEvent += Item_Send;
            mailItem.PropertyChangeEvent += ItemPropertyChange;
            mailItem.BeforeAutoSaveEvent += ItemOnBeforeAutoSaveEvent;

            System.Diagnostics.Trace.TraceInformation("Loading Profiles, Languages and SignatureConfiguration...");
            AcquireProfileListAndTryToApplyThemeWhenRibbonIsReady();
            AcquireLanguages();
            AcquireSignatureConfiguration();
            System.Diagnostics.Trace.TraceInformation("... loading done.");
        }

        /// <summary>
        /// Loads the configuration file only while the property is null; if loading returns null,
        /// the next call tries again.
        /// </summary>
        public void AcquireSignatureConfiguration()
        {
            if (SignatureConfiguration == null)
            {
                System.Diagnostics.Trace.TraceInformation("SignatureConfiguration is null - try to load it.");
                SignatureConfiguration = OutlookSignatureConfigHandler.LoadConfigFile();
            }
        }

        public OutlookSignatureConfiguredSignatures SignatureConfiguration { get; private set; }

        /// <summary>
        /// isClosing is set before anything else so VisibleChanged events raised while the panes
        /// are unregistered do not overwrite the saved pane setting. Snippet groups are persisted
        /// before the fields are cleared, and mailItem is nulled last, which makes IsHtmlFormat and
        /// IsRtfFormat return false afterwards.
        /// </summary>
        protected virtual void Close()
        {
            isClosing = true;

            Trace("Close");
            awaitContentControlsUpdated.Stop();

            if (mailItem != null)
            {
                mailItem.WriteEvent -= ItemWrite;
                mailItem.OpenEvent -= ItemOpen;
                mailItem.CloseEvent -= ItemClose;
                mailItem.PropertyChangeEvent -= ItemPropertyChange;
            }

            if (EmailSignature != null)
            {
                EmailSignature.Update(false, false);
            }

            JalneTroOutlookAddIn.Singleton.UnregisterCustomTaskPanes(this);

            _snippets.WriteExpandedSnippetGroupIdsIntoSettings();

            mailItem = null;
            _snippetPane = null;
            _snippetTaskPanel = null;
            _snippetsControl = null;
            _snippets = null;
        }

        /// <summary>
        /// Only traces and forwards to the OnItemClose hook, which may set cancel.
        /// </summary>
        private void ItemClose(ref bool cancel)
        {
            Trace("ItemClose");
            OnItemClose(ref cancel);
        }

        private void ItemPropertyChange(string name)
        {
            OnItemPropertyChange(name);
        }

        /// <summary>
        /// Exceptions from the hook are logged and swallowed, so the write itself is not cancelled
        /// by a failure; cancel keeps whatever the hook set before throwing.
        /// </summary>
        private void ItemWrite(ref bool cancel)
        {
            Trace("ItemWrite start");
            IsSaving = true;
            try
            {
                OnItemWrite(ref cancel);
                Trace("MailItem successfully written");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("MailItemWrite exception: {0}", ex);
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>
        /// The quoted original is sealed before the document wrapper is created, so a freshly
        /// created wrapper never sees content controls or bookmarks inside the original.
        /// </summary>
        private void ItemOpen(ref bool cancel)
        {
            Trace("OnItemOpen");
            TrySealOrginalMail();
            TryCreatingDocument();
        }

        /// <summary>
        /// Strips markup through the virtual SealDocument before sending; cancel is left untouched,
        /// so sending always proceeds.
        /// </summary>
        private void Item_Send(ref bool cancel)
        {
            Trace("ItemSend");
            SealDocument();
        }

        private void ItemOnBeforeAutoSaveEvent(ref bool cancel)
        {
            // For a new JalneTro mail, Outlook's AutoSave is cancelled and replaced by an
            // explicit Save. The explicit Save raises WriteEvent, so OnItemWrite persists the
            // selected language and profile.
            if (IsJalneTroDocument && Context.MailType == KnownMailTypes.NewMail)
            {
                cancel = true;
                mailItem.Save();
            }
        }

        /// <summary>
        /// Removes every content control in the range and every bookmark in it except
        /// _MailOriginal. Failures on single content controls are logged and the loop continues; a
        /// failure in the bookmark loop ends the method through the outer catch.
        /// </summary>
        protected void SealDocument(Range range)
        {
            try
            {
                var ccList = range.ContentControls.ToList();
                // Walks the snapshot list from last to first, deleting and disposing each control
                // separately so one failure does not stop the rest.
                for (var i = ccList.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        var cc = ccList[i];
                        cc.Delete();
                        cc.Dispose();
                    }
                    catch (Exception cce)
                    {
                        System.Diagnostics.Trace.TraceError("SealDocumentRange; Could not delete content control. Exception {0}",
                            cce.ToMessageStack());
                    }
                }

                // Word bookmark collections are 1-based; counting down from Count means deleting
                // item j does not shift the items still to visit. With three bookmarks, j takes 3,
                // 2, 1.
                for (var j = range.Bookmarks.Count; j > 0; j--)
                {
                    var bm = range.Bookmarks[j];
                    if (bm.Name != OriginalBookmarkName)
                    {
                        bm.Delete();
                    }
                    bm.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("SealDocumentRange; Exception {0}", ex.ToMessageStack());
            }
        }

        /// <summary>
        /// This strips all JalneTro markup before sending: custom XML parts, content controls,
        /// bookmarks other than _MailOriginal, the signature separator field, the pattern and
        /// selection user properties, and the template ids in the message class. IsSealed is set
        /// first so that a later write no longer stores the selection properties. Each step runs
        /// inside one try, so a failure skips the steps that follow it.
        /// </summary>
        protected virtual void SealDocument()
        {
            try
            {
                IsSealed = true;

                Trace("SealDocument: Remove CustomXmlParts");
                // Built-in parts are filtered out before the namespace check, so document core
                // parts are never touched.
                foreach (
                    var cx in Document.WordDocument.CustomXMLParts.Where(cxp => !cxp.BuiltIn))
                {
                    try
                    {
                        // Only non-built-in parts whose namespace starts with the JalneTro schema
                        // URI are removed. Other custom XML parts stay in the mail.
                        if (cx.NamespaceURI.StartsWith("http://schema.jalnetro.com/"))
                        {
                            cx.Delete();
                        }
                    }
                    catch (Exception cxe)
                    {
                        System.Diagnostics.Trace.TraceError("Could not delete custom xml part {0}. Exception {1}", cx.NamespaceURI,
                            cxe.ToMessageStack());
                    }
                }

                // Snapshot of the document's content controls, deleted from last to first; each
                // failure is logged and the loop goes on.
                var contentControls = Document.WordDocument.GetContentControls().ToList();
                for (var i = contentControls.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        var cc = contentControls[i];
                        cc.WordContentControl.Delete();
                        cc.Dispose();
                    }
                    catch (Exception cce)
                    {
                        System.Diagnostics.Trace.TraceError("Could not delete content control. Exception {0}", cce.ToMessageStack());
                    }
                }
                // To avoid inconsistency state
                contentControls.ForEach(ctrl => ctrl.Dispose());

                // Same 1-based downward walk as in the range overload, here over the whole
                // document; _MailOriginal survives and every bookmark object is disposed.
                for (var j = Document.WordDocument.Bookmarks.Count; j > 0; j--)
                {
                    var bm = Document.WordDocument.Bookmarks[j];
                    if (bm.Name != OriginalBookmarkName)
                    {
                        bm.Delete();
                    }
                    bm.Dispose();
                }

                Trace("SealDocument: Remove Marker Fields");
                // Only the first add-in field whose data starts with the separator marker is
                // deleted.
                if (Document != null && Document.WordDocument != null && Document.WordDocument.Fields != null)
                {
                    var field = Document.WordDocument.Fields.FirstOrDefault(
                        x =>
                            x.Type == WdFieldType.wdFieldAddin && x.Data != null &&
                            x.Data.StartsWith("JalneTro Signature Separator"));
                    if (field != null)
                    {
                        field.Delete();
                    }
                }

                Trace("SealDocument: Remove UserProperties");

                // Removes the stored language, profile, signature toggle and the four subject and
                // recipient patterns, so a sent mail carries none of them.
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.SignatureSelectedLcid);
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.SignatureSelectedProfileId);
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.SignatureToggle);
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.SubjectPattern);
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.BCCPattern);
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.CCPattern);
                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                    MailItemKnownUserPropertyKeys.ToPattern);

                // Keeps the message class part before .Regular. For IPM.Note.Regular.<guid> the
                // result is IPM.Note, which drops the template ids that GetTemplateId would
                // otherwise parse.
                var regularFlag = ".Regular";
                if (mailItem.MessageClass.Contains(regularFlag))
                {
                    Trace("SealDocument: Remove JalneTro TemplateId information from MessageClass (" +
                          mailItem.MessageClass + ")");
                    mailItem.MessageClass = mailItem.MessageClass.Split(new string[] { regularFlag }, StringSplitOptions.None)[0];
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("SealDocument; Exception {0}", ex.ToMessageStack());
            }
        }

        /// <summary>
        /// Set at the start of SealDocument; while true, OnItemWrite no longer stores the language
        /// and profile properties.
        /// </summary>
        public bool IsSealed { get; set; }

        /// <summary>
        /// Runs its work only while Document is null and the Word editor exists, so repeated calls
        /// from ItemOpen, Loaded, Activate and TryToApplyThemeQuickStyle are cheap. Once Document
        /// is set, a failure in the inner steps is logged and is not retried by later calls.
        /// </summary>
        protected void TryCreatingDocument()
        {
            try
            {
                if (Document == null && context.WordEditor != null)
                {
                    var document = context.WordEditor as Document;
                    Document = DocumentSpace.CreateDocument(document);

                    try
                    {
                        // Seals the quoted original again now that the Word editor is available.
                        TrySealOrginalMail();

                        var wrapper = this as FormatMailItemWrapper;
                        // Init wrapper with FormattingPart
                        if (wrapper != null)
                        {
                            // Reads the formatting part stored with the default signature in the
                            // configuration, converts it through the document wrapper and hands it
                            // to the formatting wrapper; without a root element nothing is
                            // initialised.
                            var doc = OutlookSignatureConfigHelper.GetDocumentPartFromSignature(GetDefaultSignatureName(),
                                typeof(JalneTroFormattingPart).Name);

                            if (doc != null && doc.Root != null)
                            {
                                System.Diagnostics.Trace.TraceInformation("JalneTroFormattingPart CustomXml set for FormattingController.");

                                var part = Document.ConvertJalneTroCustomXmlPart<JalneTroFormattingPart>(
                                    doc.ToString());
                                wrapper.Init(part);
                            }
                        }

                        // OnLoaded fires only on the first successful creation.
                        if (!loaded)
                        {
                            loaded = true;
                            OnLoaded();
                        }
                    }
                    catch (Exception e)
                    {
                        Trace(string.Format("TryCreatingDocument (inner) error: {0}", e));
                    }
                }
            }
            catch (Exception e)
            {
                Trace(string.Format("TryCreatingDocument (outer) error: {0}", e));
            }
        }

        /// <summary>
        /// Only replies and forwards whose Word document has the _MailOriginal bookmark are sealed;
        /// new mails and mails without the bookmark are left as they are. Errors are logged and
        /// swallowed.
        /// </summary>
        private void TrySealOrginalMail()
        {
            try
            {
                if (Context.MailType == KnownMailTypes.ForwardMail || Context.MailType == KnownMailTypes.ReplyMail)
                {
                    if (context.WordEditor != null)
                    {
                        var document = context.WordEditor as Document;

                        if (document != null && document.Bookmarks.Exists(OriginalBookmarkName))
                        {
                            SealDocument(document.Bookmarks[OriginalBookmarkName].Range);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.TraceError("TrySealeOrginalMail EXCEPTION:{0}\n\n{1}", exc.ToFullStackTrace(),
                    exc.ToMessageStack());
            }
        }
        #endregion - Common functions -

        #region - Events -

        protected virtual void OnItemClose(ref bool cancel)
        {
        }

        protected virtual void OnItemPropertyChange(string name)
        {
        }

        /// <summary>
        /// While unsealed, every write stores the current language id. The profile id is stored
        /// only when an index is selected and its id is not empty; with selectedProfileIdx at -1 no
        /// profile property is written. AcquireLanguages and
        /// AcquireProfileListAndTryToApplyThemeWhenRibbonIsReady read these properties back when
        /// the mail is reopened.
        /// </summary>
        protected virtual void OnItemWrite(ref bool cancel)
        {
            if (!IsSealed)
            {
                MailItemPropertyExtension.AddOrUpdateProperty(mailItem,
                    MailItemKnownUserPropertyKeys.SignatureSelectedLcid, GetLcid().ToString());

                var profileId = selectedProfileIdx >= 0
                    ? profiles[selectedProfileIdx].Id
                    : Guid.Empty;

                if (profileId != Guid.Empty)
                {
                    MailItemPropertyExtension.AddOrUpdateProperty(mailItem,
                        MailItemKnownUserPropertyKeys.SignatureSelectedProfileId, profileId.ToString());
                }
            }
        }

        protected virtual void OnLoaded()
        {
        }

        #endregion - Events -

        #region - RibbonCallback -

        /// <summary>
        /// First tries the lcid, formatted with invariant culture, as a WdLanguageID. If that
        /// fails, it uses the LCID of the culture for the two-letter language name. If both fail,
        /// the default enum value is returned.
        /// </summary>
        private WdLanguageID Convert(int lcid)
        {
            WdLanguageID languageId;
            if (!Enum.TryParse(lcid.ToString(CultureInfo.InvariantCulture), out languageId))
            {
                var culture = CultureInfo.GetCultureInfo(lcid);
                Enum.TryParse(CultureInfo.GetCultureInfo(culture.TwoLetterISOLanguageName).LCID.ToString(CultureInfo.InvariantCulture), out languageId);
            }

            return languageId;
        }

        /// <summary>
        /// Sets the proofing language on the whole content or, in a reply or forward with
        /// _MailOriginal, only on the text from position 0 to the bookmark start, so the quoted
        /// original keeps its own language. When setting fails, Word's automatic detection is tried
        /// on the same range, and its failure is only logged.
        /// </summary>
        private void SetInternalMailLanguage(int lcid)
        {
            Range documentRange = null;

            try
            {
                // Returns quietly while the document is not created yet; AcquireLanguages calls
                // this again after loading, which may still be too early.
                if (Document == null || Document.WordDocument == null || Document.WordDocument.Content == null)
                {
                    System.Diagnostics.Trace.TraceInformation("SetDocumentLanguage: Document is not ready...");
                    return;
                }

                documentRange = Document.WordDocument.Content;

                if (Context.MailType == KnownMailTypes.ForwardMail ||
                    Context.MailType == KnownMailTypes.ReplyMail)
                {
                    if (context.WordEditor != null)
                    {
                        var document = context.WordEditor as Document;

                        if (document != null && document.Bookmarks.Exists(OriginalBookmarkName))
                        {
                            documentRange = document.Range(0, document.Bookmarks[OriginalBookmarkName].Range.Start);
                        }
                    }
                }

                documentRange.LanguageID = Convert(lcid);
                System.Diagnostics.Trace.TraceInformation("SetDocumentLanguage: Gramma/Spelling Language set to " +
                                       documentRange.LanguageID.ToString());
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(
                    "SetDocumentLanguage: Setting Document Language for grammarcheck and spellingcheck failed. Detecting language automatically. Exception was: {0}",
                    e.ToMessageStack());

                try
                {
                    if (documentRange != null)
                        documentRange.DetectLanguage();
                }
                catch (Exception sube)
                {
                    System.Diagnostics.Trace.TraceError("DetectLanguage failed also - leave it as is. Exception was: {0}",
                        sube.ToMessageStack());
                }
            }
        }

        /// <summary>
        /// Binds ribbon control ids and callback names to handlers, invalidates the whole ribbon so
        /// Office re-queries them, and then sets up the snippet hotkey when one is configured.
        /// </summary>
        public virtual void RegisterCallback(Invoker invoker)
        {
            Trace("RegisterCallback");
            invoker.Invoke().AddCallback("tabJalneTroMail", "GetVisible", args => true);
            invoker.Invoke().AddCallback("tabJalneTroDesign", "GetVisible", GetJalneTroDesignVisible);
            invoker.Invoke().AddCallback("groupDesign", "GetVisible", args => true);

            invoker.Invoke().AddCallback("OpenJalneTro", "OnAction", JalneTroOutlookAddIn.Singleton.OpenJalneTroMailAction);
            invoker.Invoke().AddCallback("OpenJalneTro", "GetEnabled", JalneTroOutlookAddIn.Singleton.OpenJalneTroMailEnabled);

            invoker.Invoke().AddCallback("ProfileSelectionMenu", "GetContent", ProfileSelectionMenuContent);
            // The profile menu is enabled only for JalneTro documents in HTML or RTF format with
            // at least one profile loaded.
            invoker.Invoke().AddCallback("ProfileSelectionMenu", "GetEnabled",
                args => IsJalneTroDocument && (IsHtmlFormat() || IsRtfFormat()) && profiles != null && profiles.Count > 0);
            // An index outside the profile list, such as -1 while profiles are still loading,
            // yields an empty label.
            invoker.Invoke().AddCallback("ProfileSelectionMenu", "GetItemLabel",
                args => profiles?.ElementAtOrDefault(selectedProfileIdx)?.Name ?? string.Empty);
            // Each time Office asks for the selected profile, the quick style is reapplied, the
            // campaign menu is refreshed and the Word document is marked as saved, so the style
            // change alone does not flag the mail as modified.
            invoker.Invoke().AddCallback("ProfileSelectionMenu", "GetSelectedItemIndex",
                args =>
                {
                    TryToApplyThemeQuickStyle();
                    RibbonUi.InvalidateControl("CampaignMenu");
                    ResetSavedState(true);
                    return selectedProfileIdx;
                });
            // The profile buttons built by ProfileSelectionMenuContent all use the OnAction and
            // GetControlImage callback names registered here.
            invoker.Invoke().AddCallback("ProfileSelection", "OnAction", ProfileSelectionAction);
            invoker.Invoke().AddCallback("ProfileSelection", "GetControlImage", args => null);
            invoker.Invoke().AddCallback("Languages", "GalleryOnAction", LanguageSelected);
            // GetItemLabel indexes languages directly and relies on Office asking only for indexes
            // below the count from GetItemCount.
            invoker.Invoke().AddCallback("Languages", "GetEnabled", args => (IsHtmlFormat() || IsRtfFormat()) && languages.Count > 0);
            invoker.Invoke().AddCallback("Languages", "GetItemCount", args => languages == null ? 0 : languages.Count);
            invoker.Invoke().AddCallback("Languages", "GetItemImage", args => null);
            invoker.Invoke().AddCallback("Languages", "GetItemLabel", args => languages[args.Parameter.Index].Right);
            // The selected index is returned only when the parameter reports an internal call;
            // otherwise null is returned.
            invoker.Invoke().AddCallback("Languages", "GetSelectedItemIndex", args => (args.Parameter != null && args.Parameter.Internal) ? (object)selectedLanguageIdx : null);

            invoker.Invoke().AddCallback("Snippets", "PressedOnAction", ToggleSnippetPane);
            invoker.Invoke().AddCallback("Snippets", "GetPressed", args => SnippetPanelVisible);
            invoker.Invoke().AddCallback("Snippets", "GetEnabled", args => IsHtmlFormat() || IsRtfFormat());

            JalneTroOutlookAddIn.Singleton.Ribbon.Invalidate();

            var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;

            // Without a parseable hotkey for the current UI language, no bindings are created.
            var sc = HotkeyStringParser.TryGetSelectedHotKey(settings.SnippetHotKeyConfig, settings.CurrentUiLanguageId);

            if (sc != null)
            {
                var (modifierKeys, key) = sc.Value;

                HotkeyBindings = new HotkeyBindings(GetUiDispatcher(), null);

                HotkeyBindings.Add(key, modifierKeys, () =>
                {
                    ExpandSelectionToSnippet();
                });
            }
        }

        /// <summary>
        /// Initialises the snippet view model with the document language from the settings before
        /// expanding the current selection to a snippet.
        /// </summary>
        private async void ExpandSelectionToSnippet()
        {
            await _snippets.Initialize(_snippetAppConnector, JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);
            _snippets.ExpandSelectionToSnippet();
        }

        /// <summary>
        /// The order is significant. First the index is updated. Then the snippet pane follows the
        /// language when it is ready. Then the proofing language is set, which happens for any
        /// mail. Only JalneTro documents continue on to re-request the signature, for the new
        /// language, and to rebuild the domain mapping.
        /// </summary>
        private object LanguageSelected(RibbonFactoryActionArgs arg)
        {
            try
            {
                selectedLanguageIdx = arg.Parameter.Index;
                RibbonUi.InvalidateControl("Languages");

                var docLang = GetLcid();
                if (_snippets?.IsInitialized == true)
                {
                    // Picks the snippet language whose culture LCID equals the mail language; with
                    // no match the snippet selection stays as it was.
                    var selectedSnippetDoclang = _snippets.DocumentLanguages.FirstOrDefault(l => ((CultureInfo)l.Culture).LCID == docLang);
                    _snippets.SelectedLanguage = selectedSnippetDoclang ?? _snippets.SelectedLanguage;
                }

                SetInternalMailLanguage(docLang);

                if (!IsJalneTroDocument)
                {
                    System.Diagnostics.Trace.TraceInformation("Document is not a OO Document.");
                    return null;
                }

                System.Diagnostics.Trace.TraceInformation("Document is a OO Document - set language to '{0}'", docLang);

                var signatureWrapper = this as SignatureMailItemWrapper;
                // Null for wrappers that are not SignatureMailItemWrapper, which skips the
                // signature request.
                var containsSignature = signatureWrapper?.ContainsSignature();
                if (containsSignature == true)
                {
                    AcquireCustomXmlPart("ChangeEMailSignature", null, null, CreateMsgSettings(null));
                }

                RibbonUi.InvalidateControl("CampaignMenu");
                InitDomainSignatureNameMapping();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Exception LanguageSelected:{0}\n{1}", e.ToMessageStack(), e.ToFullStackTrace());
            }

            return null;
        }

        /// <summary>
        /// Returns whether the mail is in editor mode. For a design wrapper in editor mode, each
        /// pane flagged SetAutoVisible is shown once and the flag cleared, so later ribbon queries
        /// do not force a pane back after the user closes it.
        /// </summary>
        private object GetJalneTroDesignVisible(RibbonFactoryActionArgs arg)
        {
            var isEditor = IsEditorMode;
            var texteditorWrapper = this as DesignMailItemWrapper;

            if (isEditor && texteditorWrapper != null)
            {
                if (texteditorWrapper.TextEditorPane.SetAutoVisible)
                {
                    texteditorWrapper.TextEditorTaskPanel.Visible = isEditor;
                    texteditorWrapper.TextEditorPane.SetAutoVisible = false;
                }

                if (texteditorWrapper.RichTextEditorPane.SetAutoVisible)
                {
                    texteditorWrapper.RichTextEditorTaskPanel.Visible = isEditor;
                    texteditorWrapper.RichTextEditorPane.SetAutoVisible = false;
                }
            }

            return isEditor;
        }

        /// <summary>
        /// Creates the snippet view model and control, registers a right-docked pane of 400 by 400,
        /// and restores the pane visibility from the stored setting only when that setting exists
        /// and the client host is running. A restored visible pane is initialised with GetLcid,
        /// unlike the toggle, which uses the document language from the settings.
        /// </summary>
        public virtual void RegisterTaskPanes(Register register)
        {
            Trace("RegisterTaskPanes");

            _snippets = new MainSnippetViewModel();
            _snippetsControl = new SnippetsControl
            {
                DataContext = _snippets
            };
            _snippetPane = new UserControl();

            _snippetTaskPanel = register(() => _snippetsControl, Resource.SnippetTitle, typeof(OutlookPanelHost),
                MsoCTPDockPosition.msoCTPDockPositionRight, 400, 400);

            if (_snippetTaskPanel != null)
                _snippetTaskPanel.VisibleChanged += SnippetPanelVisibleChanged;

            var isHostUpAndRunning = ClientHostLauncher.IsHostUpAndRunning();

            if (JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.OutlookSnippetsPaneActivated != null &&
                isHostUpAndRunning)
            {
                SnippetPanelVisible =
                    JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.OutlookSnippetsPaneActivated.Value;

                if (SnippetPanelVisible)
                {
                    _snippets.Initialize(_snippetAppConnector, GetLcid());
                }
            }
        }

        /// <summary>
        /// Points to JalneTroTheme.config in the QuickStyles folder under the user's roaming
        /// application data.
        /// </summary>
        private string ThemeQuickStyleFilePath =>
            Path.Combine(
                Path.Combine(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft"),
                    "QuickStyles"), "JalneTroTheme.config");

        /// <summary>
        /// The file's whole text is passed to Word as the quick style set name. A missing file does
        /// nothing, an empty or whitespace file logs a warning, and the document is created first
        /// if needed. Office 2010 or later uses ApplyQuickStyleSet2. A COMException is logged with
        /// a hint instead of its message stack.
        /// </summary>
        protected void TryToApplyThemeQuickStyle()
        {
            try
            {
                if (File.Exists(ThemeQuickStyleFilePath))
                {
                    System.Diagnostics.Trace.TraceInformation("JalneTro QuickStyleSet found under '{0}' - try to load it.",
                        ThemeQuickStyleFilePath);

                    var quickStyleSet = File.ReadAllText(ThemeQuickStyleFilePath);

                    if (string.IsNullOrWhiteSpace(quickStyleSet))
                    {
                        System.Diagnostics.Trace.TraceWarning("QuickStyle File found, but it's empty - maybe a configuration issue.");
                        return;
                    }

                    TryCreatingDocument();

                    if (Document != null && Document.WordDocument != null)
                    {
                        System.Diagnostics.Trace.TraceInformation("Try to apply QuickStyleSet: " + quickStyleSet);

                        if (AddInBase.OfficeVersion.IsOffice2010OrHigher)
                        {
                            Document.WordDocument.ApplyQuickStyleSet2(quickStyleSet);
                        }
                        else
                        {
                            Document.WordDocument.ApplyQuickStyleSet(quickStyleSet);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                var inner = exc is COMException
                    ? "COMException: Check if QuickStyle config is correct."
                    : exc.ToMessageStack();


                System.Diagnostics.Trace.TraceError(
                    $"TryToApplyThemeQuickStyle failed. Check if QuickStyle config is correct. Error: {inner}");
            }
        }

        /// <summary>
        /// The button tag holds the profile id written by ProfileSelectionMenuContent. An id not in
        /// the list gives index -1. The domain mapping is rebuilt for the new organization, and
        /// when a signature is present the manual toggle is cleared and a new signature is
        /// requested.
        /// </summary>
        private object ProfileSelectionAction(RibbonFactoryActionArgs arg)
        {
            var profileId = Guid.Parse(arg.Tag);
            selectedProfileIdx = profiles.FindIndex(x => x.Id == profileId);
            InitDomainSignatureNameMapping();

            var signatureWrapper = this as SignatureMailItemWrapper;
            if (signatureWrapper != null && signatureWrapper.ContainsSignature())
            {
                if (signatureWrapper.ManuallyToggled)
                {
                    // if user added signature manually - and now
                    // change the profile - we want to have a new signature -> reset toggle
                    signatureWrapper.ManuallyToggled = false;
                }

                AcquireCustomXmlPart("ChangeEMailSignature", null, null, CreateMsgSettings(null));
            }

            RibbonUi.InvalidateControl("ProfileSelectionMenu");
            return null;
        }

        /// <summary>
        /// Builds menu XML with own profiles first, then a foreign-profile separator and the
        /// foreign profiles. Button ids are numbered across both groups, so two own and one foreign
        /// profile give ProfileSelection-0, -1 and -2. Ampersands are doubled before XML escaping,
        /// so A&amp;B becomes A&amp;&amp;B and then A&amp;amp;&amp;amp;B, and Office shows a
        /// literal ampersand rather than an access key.
        /// </summary>
        private object ProfileSelectionMenuContent(RibbonFactoryActionArgs arg)
        {
            var i = 0;
            var sb = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\">");

            sb.AppendFormat("<menuSeparator id=\"ownprofile\" title=\"{0}\"/>",
                Core.Resources.RibbonMenuButtonLabelOwnProfiles);
            foreach (var o in profiles.Where(x => !x.IsForeignProfile))
            {
                sb.AppendFormat(
                    "<button id=\"ProfileSelection-{0}\" label=\"{1}\" onAction=\"OnAction\" getImage=\"GetControlImage\" supertip=\"{3}\" screentip=\"{1}\" tag=\"{2}\"/>",
                    i++, SecurityElement.Escape(o.Name.Replace("&", "&&")), o.Id,
                    SecurityElement.Escape(o.Tooltip.Replace("&", "&&")));
            }

            // The foreign separator is written only when at least one foreign profile exists.
            if (profiles.Any(x => x.IsForeignProfile))
            {
                sb.AppendFormat("<menuSeparator id=\"foreignprofile\" title=\"{0}\"/>",
                    Core.Resources.RibbonMenuButtonLabelForeignProfiles);
                foreach (var o in profiles.Where(x => x.IsForeignProfile))
                {
                    sb.AppendFormat(
                        "<button id=\"ProfileSelection-{0}\" label=\"{1}\" onAction=\"OnAction\" getImage=\"GetControlImage\" supertip=\"{3}\" screentip=\"{1}\" tag=\"{2}\"/>",
                        i++, SecurityElement.Escape(o.Name.Replace("&", "&&")), o.Id,
                        SecurityElement.Escape(o.Tooltip.Replace("&", "&&")));
                }
            }

            sb.Append("</menu>");
            return sb.ToString();
        }

        /// <summary>
        /// Returns false after Close has cleared mailItem.
        /// </summary>
        protected bool IsHtmlFormat()
        {
            return mailItem != null && mailItem.BodyFormat == OlBodyFormat.olFormatHTML;
        }

        protected bool IsRtfFormat()
        {
            return mailItem != null && mailItem.BodyFormat == OlBodyFormat.olFormatRichText;
        }

        #endregion - RibbonCallback -

        #region - SnippetTaskPanel -

        /// <summary>
        /// The getter reports false when no pane was registered; the setter needs a registered
        /// pane.
        /// </summary>
        public bool SnippetPanelVisible
        {
            get { return _snippetTaskPanel != null && _snippetTaskPanel.Visible; }
            set { _snippetTaskPanel.Visible = value; }
        }

        /// <summary>
        /// Showing the pane initialises the snippets with the document language from the settings
        /// and focuses the pane; hiding only changes visibility.
        /// </summary>
        private object ToggleSnippetPane(RibbonFactoryActionArgs arg)
        {
            SnippetPanelVisible = arg.Parameter.Pressed;
            if (SnippetPanelVisible)
            {
                _snippets.Initialize(_snippetAppConnector,
                   JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId);
                _snippetPane.Focus();
            }


            return null;
        }

        /// <summary>
        /// The ribbon button is refreshed for every change, but the setting is written and saved
        /// only while the wrapper is not closing.
        /// </summary>
        private void SnippetPanelVisibleChanged(object sender, EventArgs e)
        {
            JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("Snippets");

            if (isClosing)
            {
                return;
            }

            JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.OutlookSnippetsPaneActivated =
            SnippetPanelVisible;
            JalneTroSettingsProvider<JalneTroAddInSettings>.SaveSettings();
        }

        #endregion - SnippetTaskPanel -

        #region - AppConnector / IAppConnector -

        /// <summary>
        /// Reads and writes through the Word application of Document, so it needs the document to
        /// have been created.
        /// </summary>
        public override bool ScreenUpdating
        {
            get { return Document.WordDocument.Application.ScreenUpdating; }
            set { Document.WordDocument.Application.ScreenUpdating = value; }
        }

        public override SenderType GetApplicationType()
        {
            return SenderType.Outlook;
        }

        public override DocumentSpace GetActiveDocument()
        {
            return Document;
        }

        /// <summary>
        /// Returns Guid.Empty when the list is null, the index is out of range (such as -1 while
        /// loading), or the selected profile has no organization unit.
        /// </summary>
        protected Guid GetSelectedOrganization()
        {
            if (profiles == null)
            {
                return Guid.Empty;
            }

            var selectedProfile = profiles.ElementAtOrDefault(selectedProfileIdx);

            if (selectedProfile == null)
            {
                return Guid.Empty;
            }

            return selectedProfile.OrganizationUnitId ?? Guid.Empty;
        }

        /// <summary>
        /// Returns the selected language's LCID. While the index is out of range, such as -1 before
        /// AcquireLanguages finishes, each call creates a new service proxy and asks for the
        /// current email language.
        /// </summary>
        public override int GetLcid()
        {
            var selectedLang = languages.ElementAtOrDefault(selectedLanguageIdx);

            if (selectedLang == null)
            {
                var client = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback());
                return client.Service.GetCurrentEmailLanguageId();
            }

            return selectedLang.Left.LCID;
        }

        public override bool GetDesignMode()
        {
            return IsEditorMode;
        }

        /// <summary>
        /// Uses the Word application's selection, which belongs to the active window rather than
        /// necessarily this mail.
        /// </summary>
        public override Range GetRange()
        {
            return Document.WordDocument.Application.Selection.Range;
        }

        public override Dispatcher GetUiDispatcher()
        {
            return JalneTroOutlookAddIn.Singleton.UiDispatcher;
        }

        #endregion - AppConnector / IAppConnector -

        /// <summary>
        /// Runs when the inspector is first displayed. It seals the original and creates the
        /// document, converts a contacts part into recipients, hooks the content-control debounce,
        /// moves the caret to the start and evaluates the subject and recipient patterns.
        /// </summary>
        protected virtual void Loaded()
        {
            Trace("Loaded");
            // comes here when the inspector is displayed first time
            TrySealOrginalMail();
            TryCreatingDocument();

            var document = context.WordEditor as Document;

            if (document != null)
            {
                try
                {
                    var jalneTroContactsPart = Document.GetJalneTroCustomXmlPart<JalneTroContactsPart>();
                    // Recipients are taken from the contacts part only when it has contacts and
                    // the mail has none, so existing recipients are never overwritten here.
                    if (jalneTroContactsPart != null && jalneTroContactsPart.Contacts.Count > 0 &&
                        mailItem.Recipients.Count <= 0)
                    {
                        var wrapper = this as MailItemWrapper;
                        if (wrapper != null)
                        {
                            Trace("Loaded invoked - ContactsPart is not null or has Contacts - try convert it as recipients...");
                            var recipients =
                                JalneTroContactsPartHelper.TransfromFrom(
                                    jalneTroContactsPart);
                            Trace("Loaded invoked - set Recipients from tansform result...");
                            wrapper.mailItem.SetRecipients(recipients.To, recipients.Cc, recipients.Bcc);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace($"Loaded: {ex.ToMessageStack()}");
                }

                // Every content update restarts the timer through
                // OnContentControlBeforeContentUpdateEvent, giving a 100 ms quiet period before
                // ContentControlsUpdated.
                awaitContentControlsUpdated.Interval = TimeSpan.FromMilliseconds(100);
                awaitContentControlsUpdated.Tick += AwaitContentControlsUpdatedOnTick;
                document.ContentControlBeforeContentUpdateEvent += OnContentControlBeforeContentUpdateEvent;                

                try
                {
                    if (document.Application.Selection != null)
                    {
                        // Selecting the whole story and collapsing to its start puts the caret at
                        // the beginning of the body.
                        document.Application.Selection.WholeStory();
                        document.Application.Selection.Collapse(WdCollapseDirection.wdCollapseStart);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning($"Loaded faled to set selection: {ex.ToMessageStack()}");
                }

                UpdateSubject();
            }
        }

        /// <summary>
        /// Skipped in editor mode and when no document part exists. Subject, CC, BCC and To are
        /// each passed with their user-property key to StoreOrLoad, and its result is evaluated
        /// against the document part. Loaded calls this, and so does every service reply containing
        /// a JalneTroDocumentPart.
        /// </summary>
        private void UpdateSubject()
        {
            if (IsEditorMode)
            {
                return;
            }

            var documentPart = Document.GetJalneTroCustomXmlPart<JalneTroDocumentPart>();
            if (documentPart != null)
            {
                // Sections are built before any pattern is evaluated against the part.
                documentPart.CreateSections();
                mailItem.Subject =
                    MailItemPatternEvaluator.EvaluatePattern(
                        documentPart,
                        MailItemPatternEvaluator.StoreOrLoad(mailItem.Subject, mailItem,
                            MailItemKnownUserPropertyKeys.SubjectPattern));

                mailItem.CC = MailItemPatternEvaluator.EvaluatePattern(
                    documentPart,
                    MailItemPatternEvaluator.StoreOrLoad(mailItem.CC, mailItem,
                            MailItemKnownUserPropertyKeys.CCPattern
                    )
                );

                mailItem.BCC = MailItemPatternEvaluator.EvaluatePattern(
                    documentPart,
                    MailItemPatternEvaluator.StoreOrLoad(mailItem.BCC, mailItem,
                        MailItemKnownUserPropertyKeys.BCCPattern
                    )
                );

                mailItem.To = MailItemPatternEvaluator.EvaluatePattern(
                    documentPart,
                    MailItemPatternEvaluator.StoreOrLoad(mailItem.To, mailItem,
                        MailItemKnownUserPropertyKeys.ToPattern
                    )
                );
            }
        }

        /// <summary>
        /// Copies the Outlook saved flag; ResetSavedState works on the Word document flag instead.
        /// </summary>
        protected void SetSavedState()
        {
            SavedState = mailItem.Saved;
        }

        /// <summary>
        /// Sets the Word document's Saved flag; true hides programmatic changes from the unsaved
        /// check. A missing editor returns quietly and failures are logged as warnings.
        /// </summary>
        protected void ResetSavedState(bool saved)
        {
            try
            {
                var document = context.WordEditor as Document;
                if (document == null)
                {
                    return;
                }
                document.Saved = saved;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning($"ResetSavedState failed: {ex.ToMessageStack()}");
            }
        }

        /// <summary>
        /// Rebuilds the mapping when it is null or empty, so an empty result is recomputed on every
        /// access.
        /// </summary>
        protected Dictionary<string, List<string>> DomainSignatureNameMapping
        {
            get
            {
                if (domainSignatureNameMapping == null || domainSignatureNameMapping.Count <= 0)
                {
                    InitDomainSignatureNameMapping();
                }

                return domainSignatureNameMapping;
            }
        }

        public Dictionary<Guid, string> PossibleCampaigns { get; set; }

        /// <summary>
        /// Replies and forwards use the reply signature; every other mail type uses the new-message
        /// signature.
        /// </summary>
        protected string GetDefaultSignatureName()
        {
            if (Context.MailType == KnownMailTypes.ForwardMail || Context.MailType == KnownMailTypes.ReplyMail)
            {
                return EmailSignature.ReplyMessageSignature;
            }

            return EmailSignature.NewMessageSignature;
        }

        /// <summary>
        /// Each activation retries document creation, which covers inspectors whose Word editor was
        /// not ready on open or load.
        /// </summary>
        protected void Activate()
        {
            Trace("Activate");
            TryCreatingDocument();
        }

        protected void Trace(string method)
        {
            System.Diagnostics.Trace.TraceInformation("Method: {0}", method);
        }

        #region Edit / Refresh Lists

        /// <summary>
        /// Runs on the thread pool: loads document languages sorted by Sort, resolves the mail
        /// language, sets the index and rebuilds the domain mapping, then marshals the ribbon
        /// refresh and the proofing language to the UI dispatcher.
        /// </summary>
        private void AcquireLanguages()
        {
            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    try
                    {
                        int currentEmailLanguageId;

                        var ooService = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback());

                        var list = ooService.Service.GetLanguages();
                        var doclanguages = list.Where(x => x.IsDocumentLanguage).OrderBy(x => x.Sort);
                        // The list is replaced as a new reference, so ribbon callbacks reading
                        // languages see either the old or the new complete list.
                        languages =
                            doclanguages.Select(
                                x => new Pair<Language, string>(x, doclanguages.GetDisplayName(x))).ToList();

                        // try to figure out signature language
                        // 1. Signature userproperty has the right lcid
                        // 2. A temp signature userproperty has lcid (new mails for instance)
                        //    *this temp prop has to be deleted.
                        // 3. acquire it from the backend with selected profile
                        var slcid = MailItemPropertyExtension.TryToGetProperty(mailItem,
                            MailItemKnownUserPropertyKeys.SignatureSelectedLcid);

                        if (slcid != null)
                        {
                            System.Diagnostics.Trace.TraceInformation(
                                "MailItem has following UserProperty for selected Language: '{0}'='{1}'",
                                MailItemKnownUserPropertyKeys.SignatureSelectedLcid,
                                slcid);

                            // A non-numeric stored value makes int.Parse throw; the catch logs it,
                            // leaving the new list in place but the index unchanged.
                            currentEmailLanguageId = int.Parse(slcid);
                        }
                        else
                        {
                            var tempSignatureLcid = MailItemPropertyExtension.TryToGetProperty(mailItem,
                                OutlookSignatureConstants.SignatureTempLcid);

                            if (!string.IsNullOrWhiteSpace(tempSignatureLcid))
                            {
                                // The temporary property is deleted once read, so it influences
                                // only the first load of this mail.
                                MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                                    OutlookSignatureConstants.SignatureTempLcid);

                                currentEmailLanguageId = int.Parse(tempSignatureLcid);
                            }
                            else
                            {
                                currentEmailLanguageId = ooService.Service.GetCurrentEmailLanguageId();
                            }
                        }

                        selectedLanguageIdx =
                            languages.FindIndex(x => x.Left.LCID == currentEmailLanguageId);

                        // A language id not found in the list selects the first entry, as long as
                        // the list is not empty.
                        if (selectedLanguageIdx == -1 && languages.Any())
                        {
                            System.Diagnostics.Trace.TraceWarning(
                                "Couldn't find any Language - set it to the first language in Ribbon.");
                            selectedLanguageIdx = 0;
                        }

                        InitDomainSignatureNameMapping();

                        GetUiDispatcher().BeginInvoke(() =>
                        {
                            JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("Languages");
                            // Uses the resolved id rather than the list entry, so the proofing
                            // language follows the stored value even when the index fell back to
                            // 0.
                            SetInternalMailLanguage(currentEmailLanguageId);
                        });
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError("AcquireLanguageList EXCEPTION:{0}\n\n{1}", ex.ToFullStackTrace(),
                            ex.ToMessageStack());
                    }
                });
        }

        /// <summary>
        /// Runs on the thread pool. The selected profile is the stored profile property if it names
        /// a listed profile; without that property, the temporary property (deleted once read) if
        /// it names a listed profile; otherwise the service's current email profile. An unlisted id
        /// falls back to index 0.
        /// </summary>
        private void AcquireProfileListAndTryToApplyThemeWhenRibbonIsReady()
        {
            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    try
                    {
                        var ooClientService =
                            new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback());
                        var profileListChangeArgs = ooClientService.GetProfiles();

                        if (profileListChangeArgs != null)
                        {
                            profiles = profileListChangeArgs.Profiles;
                            var selectedProfile = profileListChangeArgs.CurrentEmailProfileId;

                            var selectedProfileFromMail =
                                MailItemPropertyExtension.TryToGetProperty(mailItem,
                                    MailItemKnownUserPropertyKeys.SignatureSelectedProfileId);

                            if (selectedProfileFromMail != null)
                            {
                                System.Diagnostics.Trace.TraceInformation(
                                    "MailItem has following UserProperty for selected Profile: '{0}'='{1}'",
                                    MailItemKnownUserPropertyKeys.SignatureSelectedProfileId,
                                    selectedProfileFromMail);

                                // A stored id missing from the list is ignored, so the service's
                                // current profile stays selected.
                                if (profiles.FindIndex(x => x.Id == Guid.Parse(selectedProfileFromMail)) >= 0)
                                {
                                    selectedProfile = Guid.Parse(selectedProfileFromMail);
                                }
                            }
                            else
                            {
                                var tempMailItemProfile =
                                    MailItemPropertyExtension.TryToGetProperty(mailItem,
                                        OutlookSignatureConstants.SignatureTempProfileId);

                                if (!string.IsNullOrWhiteSpace(tempMailItemProfile))
                                {
                                    System.Diagnostics.Trace.TraceInformation(
                                        "MailItem has following temporary UserProperty for selected Profile: '{0}'='{1}'",
                                        OutlookSignatureConstants.SignatureTempProfileId,
                                        tempMailItemProfile);

                                    MailItemPropertyExtension.TryToDeleteProperty(mailItem,
                                        OutlookSignatureConstants.SignatureTempProfileId);

                                    if (profiles.FindIndex(x => x.Id == Guid.Parse(tempMailItemProfile)) >= 0)
                                    {
                                        selectedProfile = Guid.Parse(tempMailItemProfile);
                                    }
                                }
                            }

                            // FindIndex gives -1 when the chosen id is not listed, which the next
                            // check turns into 0 for a non-empty list.
                            selectedProfileIdx = profiles.FindIndex(x => x.Id == selectedProfile);

                            if (selectedProfileIdx == -1 && profiles.Any())
                            {
                                System.Diagnostics.Trace.TraceWarning(
                                    "Couldn't find any Profile - set it to the first profile in Ribbon.");
                                selectedProfileIdx = 0;
                            }

                            InitDomainSignatureNameMapping();

                            GetUiDispatcher().BeginInvoke(() =>
                            {
                                JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("ProfileSelectionMenu");
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError("AcquireProfileList EXCEPTION:{0}\n\n{1}", ex.ToFullStackTrace(),
                            ex.ToMessageStack());
                    }
                });
        }

        /// <summary>
        /// The mapping depends on the configuration, the selected organization and the language, so
        /// it is rebuilt after each profile or language change.
        /// </summary>
        protected void InitDomainSignatureNameMapping()
        {
            AcquireSignatureConfiguration();
            domainSignatureNameMapping =
                OutlookSignatureConfigHelper.GetConfiguredSignatureNameMappingFor(
                    SignatureConfiguration, GetSelectedOrganization(), GetLcid());
        }

        #endregion Edit / Refresh Lists

        #region Changed CustomXmlPart / Generate Document Events

        /// <summary>
        /// Fills template ids, document and UI languages, profile, sender and window handle. When
        /// the document exists, its flat OPC XML is converted to a package and sent as bytes. A
        /// missing profile selection sends Guid.Empty.
        /// </summary>
        protected void SetDocumentFunctionArgs(IDocumentFunctionArgs args)
        {
            var profileId = profiles != null && selectedProfileIdx >= 0
                ? profiles[selectedProfileIdx].Id
                : Guid.Empty;

            args.TemplateId = GetTemplateId();

            var documentLanguageId = GetLcid();
            args.DocumentLanguageId = documentLanguageId;
            args.UILanguageId = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId;

            args.Profile = new Profile(profileId);
            args.Sender = SenderType.Outlook;
            args.WindowHandle = GetActiveOfficeWindow();

            if (Document != null)
            {
                var flatOpcData = XDocument.Parse(Document.WordDocument.WordOpenXMLSafe());

                var opcMemStream = OpcHelper.FlatToOpc(flatOpcData);
                args.DocumentData = opcMemStream.ToArray();
            }

            System.Diagnostics.Trace.TraceInformation("Arguments:");
            System.Diagnostics.Trace.TraceInformation("  Sender:       {0}", args.Sender);
            System.Diagnostics.Trace.TraceInformation("  ProfileId:    {0}", args.Profile.ProfileId);
            System.Diagnostics.Trace.TraceInformation("  TemplateId:   {0}", args.TemplateId);
            System.Diagnostics.Trace.TraceInformation("  DocLangId:    {0}", args.DocumentLanguageId);
            System.Diagnostics.Trace.TraceInformation("  WHnd:         {0}", args.WindowHandle);
        }

        /// <summary>
        /// With no arguments the dictionary holds four entries; showCampaign true adds showCampaign
        /// = True, and a campaign id adds preferredCampaign with the GUID text.
        /// </summary>
        protected Dictionary<string, string> CreateMsgSettings(Guid? preferredCampaignTemplateId = null, bool? showCampaign = null)
        {
            var mailSettings = new Dictionary<string, string>
            {
                {SDomain, Domains},
                {SLcid, GetLcid().ToString(CultureInfo.InvariantCulture)},
                {SOrganization, GetSelectedOrganization().ToString()},
                {SNewMail, (Context.MailType == KnownMailTypes.NewMail).ToString()}
            };

            if (showCampaign.HasValue)
            {
                mailSettings.Add(SShowCampaign, showCampaign.ToString());
            }

            if (preferredCampaignTemplateId.HasValue)
            {
                mailSettings.Add(SPreferredCampaign, preferredCampaignTemplateId.ToString());
            }

            return mailSettings;
        }

        /// <summary>
        /// Arguments, including the document bytes, are built on the calling thread; only the
        /// service call runs on the thread pool. A HostNotAvailableException from the synchronous
        /// part reaches the caller, other errors are logged. A given tId replaces the template id
        /// with a published one, and docId is not used here.
        /// </summary>
        protected void AcquireCustomXmlPart(string command, Guid? docId = null, Guid? tId = null,
            Dictionary<string, string> settings = null)
        {
            try
            {
                // This wrapper is passed to the proxy as its callback object.
                var jalneTroService = new JalneTroClientServiceProxy(this);
                IDocumentFunctionArgs args = new DocumentFunctionArgs();

                SetDocumentFunctionArgs(args);

                args.Commands = new[] { command };
                args.Settings = settings;

                if (tId != null)
                {
                    args.TemplateId = TemplateIds.Published(tId.Value);
                }

                ThreadPool.QueueUserWorkItem(
                    o =>
                    {
                        try
                        {
                            jalneTroService.CommandDelegate(args);
                        }
                        catch (Exception exc)
                        {
                            System.Diagnostics.Trace.TraceError("AcquireCustomXmlPart EXCEPTION:{0}\n\n{1}", exc.ToFullStackTrace(),
                                exc.ToMessageStack());
                        }
                    });
            }
            catch (HostNotAvailableException)
            {
                throw;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("AcquireCustomXmlPart failed with: \n{0}\n\n{1}", ex.ToFullStackTrace(), ex.ToMessageStack());
            }
        }

        public override IntPtr GetActiveOfficeWindow()
        {
            return WindowHandleHelper.GetWindowHandle(context.View);
        }

        /// <summary>
        /// A cancelled reply does nothing. The DefaultEMailSignature command reloads the signature
        /// from the registry before any parts are handled. Each part's root local name decides the
        /// action, and parts without a root or with other names are skipped.
        /// </summary>
        public override void OnCustomDocumentXmlPartChanged(string[] cxmPart, string[] commands, IDictionary<string, string> settings, bool cancel)
        {
            try
            {
                if (cancel)
                {
                    return;
                }

                if (commands.Any(x => x == "DefaultEMailSignature"))
                {
                    EmailSignature.TryLoadDefaultSignatureFromRegistry(true);
                    EmailSignature.Update(false, true);
                }

                foreach (var cxp in cxmPart)
                {
                    var document = XDocument.Parse(cxp);
                    if (document.Root == null)
                    {
                        continue;
                    }

                    switch (document.Root.Name.LocalName)
                    {
                        case "JalneTroDocumentPart":
                            UpdateSubject();
                            break;

                        case "JalneTroContactsPart":
                            {
                                System.Diagnostics.Trace.TraceInformation("JalneTroContactsPart changed... transform to recipients...");
                                // Current recipients become tuples of address or name, name or
                                // address, and type. Those already present in the old part, by
                                // preferred email, are removed; the rest are added to the new
                                // part, so recipients typed by the user survive the update. For
                                // example, with recipients a and b and an old part holding a, only
                                // b is added.
                                var recipients = mailItem.Recipients.Select(t => new Tuple<string, string, OlMailRecipientType>(t.GetSmtpAddress() ?? t.Name, t.Name ?? t.GetSmtpAddress(), (OlMailRecipientType)t.Type)).ToList();
                                var jsr = mailItem.Recipients.ToList();
                                var oldPart = JalneTroContactsPartHelper.TransfromTo(jsr);
                                if (oldPart != null && oldPart.Contacts != null)
                                    recipients.RemoveAll(t => oldPart.Contacts.Any(u => u.GetPreferredEmail() == t.Item1));

                                var contactsPart = Document.ConvertJalneTroCustomXmlPart<JalneTroContactsPart>(cxp);
                                recipients.ForEach(t =>
                                {
                                    contactsPart.Contacts.Add(
                                        JalneTroContactsPartHelper.CreateJalneTroContactItem(t.Item1, t.Item2, t.Item3));
                                });

                                var wrapper = this as MailItemWrapper;
                                if (wrapper != null)
                                {
                                    Trace("JalneTroContacts part changed - try convert it as recipients...");
                                    var recs = JalneTroContactsPartHelper.TransfromFrom(contactsPart);
                                    Trace("JalneTroContacts part changed - set Recipients from tansform result...");

                                    wrapper.mailItem.SetRecipients(recs.To, recs.Cc, recs.Bcc);
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.TraceError("OnCustomDocumentXmlPartChanged Exception {0}\n{1}", exc.ToMessageStack(), exc.ToFullStackTrace());
            }
        }

        #endregion Changed CustomXmlPart / Generate Document Events

        #region Helper

        /// <summary>
        /// Returns the selection of the document's first window (Word windows are 1-based), or null
        /// without an editor or window.
        /// </summary>
        protected Selection GetWordSelection()
        {
            var document = context.WordEditor as Document;
            if (document == null)
            {
                return null;
            }

            if (document.Windows.Count <= 0)
            {
                return null;
            }

            return document.Windows[1].Selection;
        }

        /// <summary>
        /// Word moves an existing bookmark of the same name, so each call replaces the previous
        /// mark.
        /// </summary>
        protected void MarkCursor()
        {
            var selection = GetWordSelection();
            var document = context.WordEditor as Document;
            if (document == null || selection == null)
            {
                return;
            }

            var range = document.Range(selection.Start, selection.End);
            document.Bookmarks.Add(GoBackCursorBookmarkName, range);
        }

        /// <summary>
        /// Does nothing when no mark was set.
        /// </summary>
        protected void RestoreCursor()
        {
            var document = context.WordEditor as Document;
            if (document == null || !document.Bookmarks.Exists(GoBackCursorBookmarkName))
            {
                return;
            }

            document.Bookmarks[GoBackCursorBookmarkName].Select();
        }

        /// <summary>
        /// Deletes the last paragraph only when its text is blank after trimming; it is unhidden
        /// first, with 0 meaning false in Word.
        /// </summary>
        protected static void RemoveLastParagraphs(Range range)
        {
            var last = range.Paragraphs.LastOrDefault();

            if (last != null && last.Range.Text.Trim() == "")
            {
                last.Range.Font.Hidden = 0;
                last.Range.Delete();
            }
        }

        /// <summary>
        /// Replaces the bookmark's content with a single paragraph mark, hides it (Word uses -1 for
        /// true) and re-adds the bookmark over that mark, since replacing the text can drop it. The
        /// user's selection is restored in finally, even when hiding fails.
        /// </summary>
        protected void HideBookmark(string name)
        {
            var start = -1;
            var end = -1;
            Document document = null;

            try
            {
                document = context.WordEditor as Document;
                if (document == null)
                {
                    return;
                }

                start = document.Application.Selection.Start;
                end = document.Application.Selection.End;

                if (!document.Bookmarks.Exists(name))
                {
                    return;
                }

                var range = document.Bookmarks[name].Range.Duplicate;
                range.Text = "\r";
                range.Font.Hidden = -1;
                document.Bookmarks.Add(name, range);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Could not hide {0} bookmark. Excption: {1}", name, ex.ToMessageStack());
            }
            finally
            {
                try
                {
                    if (document != null && start > -1 && end > -1)
                        document.Application.Selection.SetRange(start, end);
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Removes only the bookmark; the text it covered stays in the document.
        /// </summary>
        protected void DeleteBookmark(string name)
        {
            try
            {
                var document = context.WordEditor as Document;
                if (document == null)
                {
                    return;
                }

                if (!document.Bookmarks.Exists(name))
                {
                    return;
                }

                var start = document.Bookmarks[name].Start;
                var end = document.Bookmarks[name].End;
                System.Diagnostics.Trace.TraceInformation("start / end {0}: {1}", start, end);

                document.Bookmarks[name].Delete();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Could not delete bookmark {0}: {1}", name, ex);
            }
        }

        protected bool BookmarkExists(string name)
        {
            var document = context.WordEditor as Document;
            if (document == null)
            {
                return false;
            }
            return document.Bookmarks.Exists(name);
        }

        #endregion Helper

        /// <summary>
        /// No-op in this class.
        /// </summary>
        public override void OnGenerateDocument(string outputXml, string themePath, bool cancel)
        {
        }

        /// <summary>
        /// No-op in this class.
        /// </summary>
        public override void OnGetSignaturePackage(byte[] signature)
        {
        }

        public IRibbonUI RibbonUi { get; set; }

        public IMailItemContext Context { get { return context; } }

        /// <summary>
        /// Sets the thread UI language as a side effect and always returns null.
        /// </summary>
        public CultureInfo UICulture
        {
            get
            {
                AddInBase.SetThreadUILanguage();
                return null;
            }
        }

        /// <summary>
        /// Only disposes the view through the context; event handlers and panes are released by
        /// Close.
        /// </summary>
        public void Dispose()
        {
            Context.DisposeView();
        }

        /// <summary>
        /// Restarting on every update pushes the tick 100 ms past the latest change.
        /// </summary>
        private void OnContentControlBeforeContentUpdateEvent(ContentControl ctrl, ref string content)
        {
            awaitContentControlsUpdated.Stop();
            awaitContentControlsUpdated.Start();
        }
    }
}
