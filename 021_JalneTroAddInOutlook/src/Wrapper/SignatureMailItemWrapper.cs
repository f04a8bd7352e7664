/*
 * Manages the email signature inside an Outlook mail item's Word editor by showing, hiding and
 * replacing the text under the Word "_MailAutoSig" bookmark, and by loading and saving signature
 * packages as zip archives through a client service proxy. Initialize asks the proxy for a
 * package, and OnGetSignaturePackage unpacks the returned bytes on the UI dispatcher into the
 * editor panes and the mail's subject and recipient fields. Ribbon toggles and recipient edits,
 * the latter debounced by a 500 ms timer, call AcquireCustomXmlPart with "ChangeEMailSignature".
 * When that command appears in OnCustomDocumentXmlPartChanged, the old signature is removed and
 * the named Outlook signature file is inserted. In editor mode OnItemWrite zips text, RTF, config
 * XML and an HTML export of the document and uploads them as template data.
 */
using Ionic.Zip;
using NetOffice;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Outlook.Class;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.Core.Classes;
using JalneTro.Core.IPC;
using JalneTro.Core.Interfaces;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Threading;
using System.Xml.Linq;
using Document = NetOffice.WordApi.Document;

namespace JalneTro.AddIn.Outlook.Wrapper
{
    /// <summary>
    /// Extends DesignMailItemWrapper with signature state shared across ribbon callbacks, the
    /// recipient timer and custom XML part notifications: the chosen signature name, an
    /// invalidation flag, the campaign flag and the last received package.
    /// </summary>
    internal class SignatureMailItemWrapper : DesignMailItemWrapper
    {
        /// <summary>
        /// Debounce timer: each To/CC/BCC change restarts it, so recipient handling runs once, 500
        /// ms after edits stop.
        /// </summary>
        private readonly DispatcherTimer awaitItemChanged = new DispatcherTimer();
        /// <summary>
        /// Backs ManuallyToggled; the ChkAutoSig checkbox shows its negation.
        /// </summary>
        private bool manuallyToggled;
        /// <summary>
        /// Set when a different signature name is chosen or the signature is hidden, so
        /// ToggleSignature(true) requests a signature even while one is visible.
        /// </summary>
        private bool invalidateSignature;
        /// <summary>
        /// Passed to CreateMsgSettings when ToggleSignature requests a signature change; starts
        /// true and is overwritten by SetActiveSignature.
        /// </summary>
        private bool showCampaign;
        protected string CurrentSignatureName;
        /// <summary>
        /// Last package bytes received; the unzip queued on the UI dispatcher reads this field
        /// rather than the method argument.
        /// </summary>
        private byte[] signaturePackage;
        /// <summary>
        /// Ensures RemoveLastParagraphs runs only on the first editor-mode write of this wrapper.
        /// </summary>
        private bool removeLastParagraph;


        public SignatureMailItemWrapper(IMailItemContext context)
            : base(context)
        {
            awaitItemChanged.Interval = TimeSpan.FromMilliseconds(500);
            awaitItemChanged.Tick += AwaitItemChangedOnTick;
            manuallyToggled = false;
            showCampaign = true;
        }

        /// <summary>
        /// The package request is only made in editor or regular mode and only when an internal
        /// template id exists; the Guid cast relies on that null check.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (IsEditorMode || IsRegularMode)
            {
                var client = new JalneTroClientServiceProxy(this);
                var templateId = GetTemplateId();
                if (templateId.InternalTemplateId != null)
                {
                    client.GetSignaturePackage((Guid)templateId.InternalTemplateId);
                }
            }
        }

        /// <summary>
        /// The default signature name is set before base.Loaded runs, and the timer is started last
        /// so its first tick evaluates the recipients once loading is done.
        /// </summary>
        protected override void Loaded()
        {
            CurrentSignatureName = GetDefaultSignatureName();
            if (!IsEditorMode)
            {
                // The separator field is only inserted outside editor mode.
                InsertHiddenCharacter();
            }
            base.Loaded();
            awaitItemChanged.Start();
        }

        protected override void Close()
        {
            awaitItemChanged.Stop();
            base.Close();
        }

        /// <summary>
        /// A signature counts as present when the bookmark exists and its font is not fully hidden;
        /// Word reports -1 for hidden text, so mixed hidden and visible text still counts as
        /// present.
        /// </summary>
        public bool ContainsSignature()
        {
            var document = context.WordEditor as Document;
            if (document == null)
            { return false; }

            if (!document.Bookmarks.Exists("_MailAutoSig"))
            { return false; }

            return document.Bookmarks["_MailAutoSig"].Range.Font.Hidden != -1;
        }

        public override void RegisterCallback(Invoker invoker)
        {
            // The SetSignature button is enabled only for JalneTro documents outside editor mode
            // in HTML or RTF format, and its pressed state mirrors ContainsSignature.
            invoker.Invoke().AddCallback("SetSignature", "PressedOnAction", args => ManuallyToggleSignature(args));
            invoker.Invoke().AddCallback("SetSignature", "GetEnabled", args => IsJalneTroDocument && !IsEditorMode && (IsHtmlFormat() || IsRtfFormat()));
            invoker.Invoke().AddCallback("SetSignature", "GetPressed", args => ContainsSignature());

            invoker.Invoke().AddCallback("ChkAutoSig", "PressedOnAction", args =>
            {
                // A checked ChkAutoSig means automatic handling, so unchecking it sets
                // ManuallyToggled to true.
                ManuallyToggled = !args.Parameter.Pressed;
                return null;
            });
            invoker.Invoke().AddCallback("ChkAutoSig", "GetEnabled", args => IsJalneTroDocument && (IsHtmlFormat() || IsRtfFormat()));
            invoker.Invoke().AddCallback("ChkAutoSig", "GetPressed", args => !ManuallyToggled);

            base.RegisterCallback(invoker);
        }

        public bool ManuallyToggled
        {
            get { return manuallyToggled; }
            set
            {
                // Returning early on an unchanged value avoids needless ribbon invalidation and
                // recipient re-evaluation.
                if (manuallyToggled == value)
                { return; }
                manuallyToggled = value;

                RibbonUi.InvalidateControl("ChkAutoSig");

                // Switching back to automatic re-runs recipient handling at once instead of
                // waiting for the next recipient edit.
                if (!manuallyToggled)
                {
                    OnRecipientChanged(mailItem.Recipients);
                }
            }
        }

        /// <summary>
        /// Hides the signature rather than removing its text, and removes the disclaimer and
        /// campaign bookmarks; ContainsSignature and the show/hide toggle depend on the hidden
        /// signature range staying in place.
        /// </summary>
        protected void DeleteSignature()
        {
            // For replies and forwards, an empty OriginalBookmarkName bookmark is placed once, one
            // character past the signature's end. For example, a signature ending at 120 gives a
            // collapsed range at 121. UpdateSignatureHyperlinks uses this mark to skip links in
            // the quoted original.
            if (Context.MailType == KnownMailTypes.ForwardMail || Context.MailType == KnownMailTypes.ReplyMail)
            {
                var bookmarks = Document.WordDocument.Bookmarks;
                if (!bookmarks.Exists(OriginalBookmarkName))
                {
                    if (bookmarks.Exists("_MailAutoSig"))
                    {
                        var range = bookmarks["_MailAutoSig"].Range.Duplicate;
                        range.End += 1;
                        range.Collapse(WdCollapseDirection.wdCollapseEnd);
                        bookmarks.Add(OriginalBookmarkName, Document.WordDocument.Range(range.End, range.End));
                    }
                }
            }

            HideBookmark("_MailAutoSig");
            DeleteBookmark("_MailAutoDisc");
            DeleteBookmark("_MailAutoCamp");
        }

        /// <summary>
        /// Silently does nothing unless the name is non-empty, a mail item and Word editor exist,
        /// Outlook lists a signature entry with exactly that name, and the "_MailAutoSig" bookmark
        /// exists.
        /// </summary>
        private void InsertSignature(string signatureName)
        {
            if (string.IsNullOrEmpty(signatureName))
            { return; }

            if (mailItem == null)
            { return; }

            var document = context.WordEditor as Document;
            if (document == null)
            { return; }

            if (document.Email.Application.EmailOptions.EmailSignature.EmailSignatureEntries.All(x => x.Name != signatureName))
            {
                return;
            }

            if (!document.Bookmarks.Exists("_MailAutoSig"))
            { return; }

            // The file path is the Outlook signature folder plus the name plus a format extension;
            // for example "Work" in an HTML mail becomes Work.htm in that folder. Any other body
            // format throws NotSupportedException.
            string sigPath = Path.Combine(OutlookSignatureConstants.OutlookSignaturePath, signatureName);
            switch (mailItem.BodyFormat)
            {
                case OlBodyFormat.olFormatHTML:
                    sigPath += ".htm";
                    break;
                case OlBodyFormat.olFormatPlain:
                    sigPath += ".txt";
                    break;
                case OlBodyFormat.olFormatRichText:
                    sigPath += ".rtf";
                    break;
                default:
                    throw new NotSupportedException("Unknown mail formt");
            }
            var range = document.Bookmarks["_MailAutoSig"].Range;
            // The surrounding font is captured before the replacement because only plain-text
            // insertion reapplies it afterwards.
            float totalMailFontSize = range.Font.Size;
            string totalMailFontName = range.Font.Name;

            range.TextRetrievalMode.IncludeFieldCodes = true;
            range.TextRetrievalMode.IncludeHiddenText = true;
            if (mailItem.BodyFormat == OlBodyFormat.olFormatPlain)
            {
                System.Diagnostics.Trace.TraceInformation("PlainText detected - load the file directly and insert it.");
                // A read failure is only logged, so the range is then set to an empty string and
                // the old signature text is cleared.
                string singature = string.Empty;
                try
                {
                    using (var fileStreamReader = new StreamReader(sigPath))
                    {
                        singature = fileStreamReader.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("PlainText detected: Loading failed with: " + ex.ToFullStackTrace());
                }

                range.Text = singature;
                // Unhides the range, because DeleteSignature may have hidden it.
                range.Font.Hidden = 0;
            }
            else
            {
                System.Diagnostics.Trace.TraceInformation("Html/Rtf detected - load signature via Outlook Api.");
                // InsertFile replaces the selected bookmark range and leaves the selection after
                // the inserted content. The new range spans from the old start to that point; for
                // example, a start of 100 and 40 inserted characters give 100..140.
                range.Select();
                var selection = document.Application.Selection;
                selection.InsertFile(sigPath, null, false, false, false);

                range = document.Range(range.Start, selection.Range.Start);
            }
            // Re-adding the same bookmark name moves "_MailAutoSig" over the newly inserted text.
            document.Bookmarks.Add("_MailAutoSig", range);

            if (mailItem.BodyFormat == OlBodyFormat.olFormatPlain)
            {
                range.Font.Name = totalMailFontName;
                range.Font.Size = totalMailFontSize;
            }
        }

        /// <summary>
        /// Only records choices and inserts nothing. A non-null name that differs from the current
        /// one flags the signature as stale; the campaign flag and Domains are always overwritten.
        /// </summary>
        public void SetActiveSignature(string signatureName, string domains, bool withCampaign)
        {
            if (signatureName != null && CurrentSignatureName != signatureName)
            {
                CurrentSignatureName = signatureName;
                invalidateSignature = true;
            }
            showCampaign = withCampaign;
            Domains = domains;
        }

        protected override void ContentControlsUpdated()
        {
            var document = context.WordEditor as Document;
            // Hyperlinks are corrected before the base class finishes its own content control
            // update.
            UpdateSignatureHyperlinks(document);

            base.ContentControlsUpdated();
        }

        /// <summary>
        /// Rewrites the target of range hyperlinks that contain content controls so it matches
        /// their displayed text. Links of other types, and links inside the OriginalBookmarkName
        /// range (the quoted message), are left alone.
        /// </summary>
        private void UpdateSignatureHyperlinks(Document document)
        {
            if (document == null)
            {
                return;
            }

            var bookmarks = document.Bookmarks;
            var originalRange = bookmarks.Exists(OriginalBookmarkName) ? bookmarks[OriginalBookmarkName].Range : null;
            try
            {
                foreach (Hyperlink hyperlink in document.Hyperlinks)
                {
                    if (hyperlink.Type != MsoHyperlinkType.msoHyperlinkRange)
                    {
                        continue;
                    }

                    var hyperlinkRange = hyperlink.Range;
                    if (originalRange != null && hyperlinkRange.InRange(originalRange))
                    {
                        continue;
                    }

                    if (!hyperlinkRange.ContentControls.Any())
                    {
                        continue;
                    }

                    System.Diagnostics.Trace.TraceInformation("UpdateSignatureHyperlinks - ContentControls found!");
                    var address = hyperlink.Address;
                    // Mail links keep their address unless the displayed text contains "@", in
                    // which case they become "mailto:" plus that text. Other links take their
                    // displayed text as the address when it contains "http" or "www". The result
                    // is always trimmed.
                    if (hyperlink.Address.Contains("@"))
                    {
                        if (hyperlinkRange.Text.Contains("@"))
                        {
                            address = "mailto:" + hyperlinkRange.Text;
                        }
                    }
                    else if (hyperlinkRange.Text.Contains("http") || hyperlinkRange.Text.Contains("www"))
                    {
                        address = hyperlinkRange.Text;
                    }
                    hyperlink.Address = address.Trim();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("UpdateSignatureHyperlinks failed: {0}",
                                                                    ex.ToMessageStack()));
            }
        }

        /// <summary>
        /// Showing requests a new signature through the "ChangeEMailSignature" command only when
        /// none is visible or the current one is stale, and only if the item carries no non-blank
        /// SignatureToggle user property. Hiding calls DeleteSignature and marks the signature
        /// stale so it is requested again later.
        /// </summary>
        protected object ToggleSignature(bool visible)
        {
            if (visible)
            {
                if (!ContainsSignature() || invalidateSignature)
                {
                    var hasToggledMessage = false;
                    try
                    {
                        var property = mailItem.UserProperties[MailItemKnownUserPropertyKeys.SignatureToggle];
                        if (property != null)
                        {
                            var value = property.Value;

                            if (!string.IsNullOrWhiteSpace(value.ToString()))
                                hasToggledMessage = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure reading the property is logged and treated as if no marker
                        // were present, so the signature is still requested.
                        System.Diagnostics.Trace.TraceWarning("Couldn't read JalneTroCache Information, because: {0}", ex.Message);
                    }

                    if (!hasToggledMessage)
                    {
                        AcquireCustomXmlPart("ChangeEMailSignature", settings: CreateMsgSettings(showCampaign: showCampaign));
                    }
                }
            }
            else
            {
                DeleteSignature();
                invalidateSignature = true;
            }
            // Refreshes the signature button and campaign menu so their enabled and pressed states
            // follow the new document state.
            JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("SetSignature");
            JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("CampaignMenu");
            return null;
        }

        /// <summary>
        /// Inverts the current state. The SignatureToggle marker is written first because
        /// ToggleSignature(true) reads it: turning the signature on deletes the marker so the
        /// request is not blocked, and turning it off stores "true". Marking the item as manually
        /// toggled then unchecks ChkAutoSig.
        /// </summary>
        private object ManuallyToggleSignature(RibbonFactoryActionArgs arg)
        {
            var containsSignature = ContainsSignature();

            try
            {
                if (!containsSignature)
                {
                    mailItem.TryToDeleteProperty(MailItemKnownUserPropertyKeys.SignatureToggle);
                }
                else
                {
                    mailItem.AddOrUpdateProperty(MailItemKnownUserPropertyKeys.SignatureToggle, "true");
                }
            }

            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Could not toggle signature marker in UserPropertyCache, because: {0}", ex.Message);
            }

            ToggleSignature(!containsSignature);
            ManuallyToggled = true;

            return null;
        }

        protected override void OnItemPropertyChange(string name)
        {
            // Stopping before starting resets the 500 ms interval, so a burst of recipient edits
            // produces a single tick.
            if (name == "To" || name == "CC" || name == "BCC")
            {
                awaitItemChanged.Stop();
                awaitItemChanged.Start();
            }
        }

        private void AwaitItemChangedOnTick(object sender, EventArgs eventArgs)
        {
            // Stopping first makes each restart fire only once.
            awaitItemChanged.Stop();
            if (mailItem != null)
            {
                OnRecipientChanged(mailItem.Recipients);
            }
        }

        /// <summary>
        /// Ignored in editor mode and for arguments that are not Recipients; exceptions thrown by
        /// RecipientChanged overrides are logged and not rethrown.
        /// </summary>
        protected void OnRecipientChanged(object obj)
        {
            if (IsEditorMode)
            {
                return;
            }
            var recipients = obj as Recipients;
            if (recipients != null)
            {
                try
                {
                    RecipientChanged(recipients);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("OnRecipientChanged: " + ex.ToMessageStack() + ex.ToFullStackTrace());
                }
            }
        }

        /// <summary>
        /// Extension point for subclasses; the default does nothing.
        /// </summary>
        protected virtual void RecipientChanged(IEnumerable<Recipient> recipients)
        { }

        /// <summary>
        /// Adds one Addin field whose Data starts with "JalneTro Signature Separator" at the start
        /// of the signature bookmark, unless such a field already exists in the document. It then
        /// re-adds "_MailAutoSig" from the selection end to the old bookmark end.
        /// </summary>
        private void InsertHiddenCharacter()
        {

            var document = context.WordEditor as Document;
            if (document == null)
            { return; }

            if (!document.Bookmarks.Exists("_MailAutoSig"))
            { return; }

            var sigBookmark = document.Bookmarks["_MailAutoSig"];
            document.Activate();
            var selection = document.Application.Selection;
            if (selection == null)
            { return; }

            try
            {
                // Both arguments are the bookmark start, so the selection collapses to an
                // insertion point before the signature.
                selection.SetRange(sigBookmark.Range.Start, sigBookmark.Start);

                if (document.Fields.FirstOrDefault(x => x.Type == WdFieldType.wdFieldAddin
                                                       && x.Data != null && x.Data.StartsWith("JalneTro Signature Separator")) == null)
                {
                    var sigField = document.Fields.Add(selection.Range, WdFieldType.wdFieldAddin, "JalneTro Signature Separator", false);

                    sigField.Data = "JalneTro Signature Separator";
                    sigField.ShowCodes = false;

                    var sigRange = document.Range(selection.End, sigBookmark.End);
                    document.Bookmarks.Add("_MailAutoSig", sigRange);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("InsertHiddenCharacter: {0}", ex);
            }
        }

        /// <summary>
        /// Leaves everything to the base class unless the Word editor was obtained, the change is
        /// not cancelled, and the commands include "ChangeEMailSignature". In that case it deletes
        /// the old signature, inserts the one described in the signature part, requests a
        /// "DefaultEMailSignature" part and then calls the base.
        /// </summary>
        public override void OnCustomDocumentXmlPartChanged(string[] cxmPart, string[] commands, IDictionary<string, string> settings, bool cancel)
        {
            Document document = null;
            try
            {
                document = context.WordEditor as Document;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning(string.Format("OnCustomDocumentXmlPartChanged could not optain word editor: {0}",
                                                 ex.ToMessageStack()));
            }

            if (document == null || cancel || !commands.Contains("ChangeEMailSignature"))
            {
                base.OnCustomDocumentXmlPartChanged(cxmPart, commands, settings, cancel);
                return;
            }

            try
            {
                // Cursor and saved state are captured, and screen updating is turned off, before
                // any edit; the finally block restores all of them even when insertion throws.
                MarkCursor();
                SetSavedState();
                document.Application.ScreenUpdating = false;

                DeleteSignature();

                // If several parts match the signature schema, the last one wins.
                var emailSignaturePartTarget = cxmPart.LastOrDefault(x => x.Contains("http://schema.jalnetro.com/JalneTroEMailSignaturePart/1"));
                if (!string.IsNullOrEmpty(emailSignaturePartTarget))
                {
                    var xmlString = emailSignaturePartTarget;
                    InsertSignature(XmlHelper.DeserializeNotStrict<JalneTroEmailSignaturePart>(xmlString));
                }

                // The ribbon refresh is queued on the UI dispatcher, so it runs after this handler
                // returns.
                JalneTroOutlookAddIn.Singleton.UiDispatcher.BeginInvoke(() =>
                {
                    JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("SetSignature");
                    JalneTroOutlookAddIn.Singleton.Ribbon.InvalidateControl("CampaignMenu");
                });

                AcquireCustomXmlPart("DefaultEMailSignature", settings: CreateMsgSettings());

                base.OnCustomDocumentXmlPartChanged(cxmPart, commands, settings, cancel);
            }
            finally
            {
                TryToApplyThemeQuickStyle();
                // The document is non-null here because the earlier guard returned when it was
                // null.
                document.Application.ScreenUpdating = true;
                ResetSavedState(SavedState);
                RestoreCursor();
            }
        }

        /// <summary>
        /// Skips parts without a name. Otherwise it records the published template id and current
        /// signature name before inserting, so both are updated even if Outlook has no matching
        /// signature entry.
        /// </summary>
        private void InsertSignature(JalneTroEmailSignaturePart signaturePart)
        {
            if (signaturePart == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(signaturePart.SignatureName))
            {
                return;
            }

            SetTemplateId(TemplateIds.Published(signaturePart.TemplateId));
            CurrentSignatureName = signaturePart.SignatureName;
            InsertSignature(signaturePart.SignatureName);
        }

        /// <summary>
        /// A null package is ignored. Unpacking is queued on the UI dispatcher, so the base call
        /// below may run before the editor panes or mail fields are filled.
        /// </summary>
        public override void OnGetSignaturePackage(byte[] signature)
        {
            if (signature != null)
            {
                signaturePackage = signature;
                GetUiDispatcher().BeginInvoke(() =>
                {
                    using (var zipStream = new MemoryStream(signaturePackage))
                    {
                        using (var zipFile = ZipFile.Read(zipStream))
                        {
                            // In editor mode the archive must contain entries ending in .txt and
                            // .rtf, because First throws otherwise; the first match of each fills
                            // the plain-text and rich-text panes.
                            if (IsEditorMode)
                            {
                                using (
                                    var textEntryStream =
                                        zipFile.First(x => x.FileName.EndsWith(".txt"))
                                               .OpenReader()
                                    )
                                using (var textEntryStreamReader = new StreamReader(textEntryStream))
                                {
                                    TextEditorPane.TextEditor.Text = textEntryStreamReader.ReadToEnd();
                                }

                                using (
                                    var richTextEntryStream =
                                        zipFile.First(x => x.FileName.EndsWith(".rtf"))
                                               .OpenReader()
                                    )
                                {
                                    new System.Windows.Documents.TextRange(
                                        RichTextEditorPane.RichTextEditor.Document.ContentStart,
                                        RichTextEditorPane.RichTextEditor.Document.ContentEnd)
                                        .Load(richTextEntryStream, System.Windows.DataFormats.Rtf);
                                }
                            }

                            // The .config entry is optional. It is extracted into memory and
                            // rewound before XDocument reads it.
                            var configurationEntry = zipFile.Entries.FirstOrDefault(x => x.FileName.EndsWith(".config"));
                            if (configurationEntry != null)
                            {
                                using (var configurationStream = new MemoryStream())
                                {
                                    configurationEntry.Extract(configurationStream);
                                    configurationStream.Position = 0;

                                    try
                                    {
                                        var xdoc = XDocument.Load(configurationStream);
                                        var root = xdoc.Element("Root");
                                        if (root != null)
                                        {
                                            // Only non-empty elements overwrite the mail fields;
                                            // empty ones, which GetSignaturePackage writes for
                                            // null fields, leave the current values untouched.
                                            if (!string.IsNullOrEmpty((string)root.Element("Subject")))
                                            {
                                                mailItem.Subject = (string)root.Element("Subject");
                                            }
                                            if (!string.IsNullOrEmpty((string)root.Element("To")))
                                            {
                                                mailItem.To = (string)root.Element("To");
                                            }
                                            if (!string.IsNullOrEmpty((string)root.Element("Cc")))
                                            {
                                                mailItem.CC = (string)root.Element("Cc");
                                            }
                                            if (!string.IsNullOrEmpty((string)root.Element("Bcc")))
                                            {
                                                mailItem.BCC = (string)root.Element("Bcc");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // On a parse failure the stream is rewound so the raw
                                        // configuration text can be logged with the error.
                                        configurationStream.Position = 0;
                                        var reader = new StreamReader(configurationStream);
                                        Trace(string.Format("OnGetSignaturePackage: error extracting configuration:\n{0}\n{1}",
                                                            ex.ToMessageStack(),
                                                            reader.ReadToEnd()));
                                    }
                                }
                            }
                        }
                    }
                });
                base.OnGetSignaturePackage(signaturePackage);
            }
        }

        /// <summary>
        /// In editor mode this ensures a document exists, strips the disclaimer and campaign
        /// bookmarks, trims the trailing paragraphs once, and uploads the rebuilt package before
        /// marking the Word document saved. The base write handler runs in every mode.
        /// </summary>
        protected override void OnItemWrite(ref bool cancel)
        {
            if (IsEditorMode)
            {
                try
                {
                    if (Document == null)
                    {
                        System.Diagnostics.Trace.WriteLine("OnItemWrite: Trying to create document");
                        TryCreatingDocument();
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("OnItemWrite error: {0}", ex);
                }

                if (Document != null && Document.WordDocument != null)
                {
                    if (Document.WordDocument.Bookmarks.Exists("_MailAutoDisc"))
                        Document.WordDocument.Bookmarks["_MailAutoDisc"].Delete();

                    if (Document.WordDocument.Bookmarks.Exists("_MailAutoCamp"))
                        Document.WordDocument.Bookmarks["_MailAutoCamp"].Delete();


                    if (!removeLastParagraph)
                    {
                        removeLastParagraph = true;
                        RemoveLastParagraphs(Document.WordDocument.Range());
                    }

                    using (var signaturePackage = GetSignaturePackage())
                    {
                        if (signaturePackage != null)
                        {
                            signaturePackage.Position = 0;
                            var client = new JalneTroClientServiceProxy(this);
                            var templateId = GetTemplateId();

                            // The internal template id is preferred; the public TemplateId is used
                            // only when no internal id is set.
                            client.SaveTemplateData(templateId.InternalTemplateId == null
                                                        ? (Guid)templateId.TemplateId
                                                        : (Guid)templateId.InternalTemplateId,
                                                    BlobTypeEnum.MailSignature,
                                                    "application/zip",
                                                    signaturePackage);
                            client.Close();
                            // Marking the document saved after the upload records the stored state
                            // as current.
                            Document.WordDocument.Saved = true;
                        }
                    }
                }
            }
            base.OnItemWrite(ref cancel);
        }

        /// <summary>
        /// Builds a zip with Editor.txt (Unicode), Editor.rtf (code page 1252), Editor.config
        /// (UTF-8 XML holding subject, To, Cc and Bcc) and the Word HTML export. The stream is
        /// returned rewound to position 0; errors are logged and rethrown.
        /// </summary>
        private MemoryStream GetSignaturePackage()
        {
            var documentPart = Document.GetJalneTroDocumentPart();

            var editorName = "Editor";
            // Invalid file and path characters are replaced with '-'; the fixed name "Editor"
            // contains none, so it stays unchanged.
            editorName = Path.GetInvalidFileNameChars().Aggregate(editorName,
                                                                  (current, singleChar) =>
                                                                  current.Replace(singleChar, '-'));

            editorName = Path.GetInvalidPathChars().Aggregate(editorName,
                                                              (current, singleChar) =>
                                                              current.Replace(singleChar, '-'));

            documentPart.BindingMode = JalneTroDocumentModeEnum.NewDocument;

            MemoryStream stream = new MemoryStream();
            // A new Guid gives each export its own temp folder, so files from earlier exports are
            // not packed.
            var tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempFolder);

            try
            {
                using (var zipOutStream = new ZipFile())
                {
                    zipOutStream.AddEntry(editorName + ".txt", TextEditorPane.TextEditor.Text, Encoding.Unicode);

                    var memoryStream = new MemoryStream();
                    var textRange = new System.Windows.Documents.TextRange(RichTextEditorPane.RichTextEditor.Document.ContentStart,
                                                            RichTextEditorPane.RichTextEditor.Document.ContentEnd);
                    textRange.Save(memoryStream, System.Windows.DataFormats.Rtf);
                    memoryStream.Position = 0;

                    // The RTF saved by WPF is read back as a string and re-encoded with code page
                    // 1252 in the archive.
                    zipOutStream.AddEntry(editorName + ".rtf", new StreamReader(memoryStream).ReadToEnd(),
                                          Encoding.GetEncoding(1252));

                    using (var st = new Utf8StringWriter())
                    {
                        XDocument xdoc = new XDocument(
                            new XDeclaration(@"1.0", @"utf-8", null),
                            new XComment(@"This content was generated by JalneTro. Changes to this file may cause incorrect behavior."),
                            new XElement("Root",
                                         new XElement("Subject", mailItem.Subject ?? ""),
                                         new XElement("To", mailItem.To ?? ""),
                                         new XElement("Cc", mailItem.CC ?? ""),
                                         new XElement("Bcc", mailItem.BCC ?? "")
                                ));

                        xdoc.Save(st, SaveOptions.None);
                        zipOutStream.AddEntry(editorName + ".config", st.ToString(), Encoding.UTF8);
                    }

                    var tempFile = Path.Combine(tempFolder, editorName + ".htm");
                    var format = WdSaveFormat.wdFormatHTML;
                    // SaveAs writes the HTML into the temp folder, and AddDirectory with an empty
                    // path puts everything in that folder at the archive root.
                    Document.WordDocument.SaveAs(tempFile, format);

                    zipOutStream.AddDirectory(tempFolder, string.Empty);

                    zipOutStream.Save(stream);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("GetSignaturePackage error: {0}", ex);
                throw;
            }
            finally
            {
                // The temp folder is removed whether or not packing succeeded.
                Directory.Delete(tempFolder, true);
            }

            stream.Position = 0;
            return stream;
        }
    }
}
