/*
 * Turns the current document into an Outlook e-mail. It reads the document's contacts and the
 * module configuration, picks a recipient group and fills a dialog view model. After the user
 * confirms, it renders the document to Word, PDF or XPS and opens a prepared Outlook message.
 * Execute and ExecuteWithDocumentFunctionArgs route the "SendEmail" command to DoWork, which
 * starts Word and Outlook in the background, shows the dialog and then calls SendMail. SendMail
 * renders the attachment with GenerateFileFromTemplate and hands it to DoSendMail on a separate
 * STA thread, which builds the mail body from a mail template pipeline and sets recipients,
 * subject and attachment or link. The Word and Outlook instances, their start events and the view
 * model are instance state shared by these steps, so GetApplications must run before
 * GetWordInstance or GetOutlookApplication.
 */
namespace JalneTro.OutputManagement.Mail
{
    using global::Microsoft.Practices.Prism.MefExtensions.Modularity;
    using NetOffice.OutlookApi;
    using NetOffice.OutlookApi.Enums;
    using NetOffice.WordApi;
    using NetOffice.WordApi.Enums;
    using JalneTro.Core.Classes;
    using JalneTro.Core.DialogService;
    using JalneTro.Core.Extensions;
    using JalneTro.Core.Helper;
    using JalneTro.Core.Repository;
    using JalneTro.Core.WaitDialog;
    using JalneTro.DocumentEngine.Documents.Outlook;
    using JalneTro.DocumentEngine.Documents.Word;
    using JalneTro.DocumentEngine.Helpers;
    using JalneTro.DocumentEngine.Pipeline.Infrastructure;
    using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.DocumentEngine.PipelineComponents;
    using JalneTro.OutputManagement.Mail.Resources;
    using JalneTro.OutputManagement.Mail.ViewModel;
    using JalneTro.Shared.Contact;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Helper;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Win32;

    using JalneTro.Core.JalneTroService;
    using JalneTro.Core.Settings;

    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Wordprocessing;

    using Trace = System.Diagnostics.Trace;
    using Application = NetOffice.WordApi.Application;
    using Document = NetOffice.WordApi.Document;
    using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
    using Hyperlink = DocumentFormat.OpenXml.Wordprocessing.Hyperlink;
    using Profile = JalneTro.Shared.DocumentFunction.Profile;
    using MessageBox = System.Windows.Forms.MessageBox;

    /// <summary>
    /// Exports the class to MEF twice: as a Prism module under ModuleName and as a plain
    /// IFunctionModule, so both module discovery and function lookup can find it.
    /// </summary>
    [ModuleExport(MailModule.ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class MailModule : BaseDocumentFunctionModule
    {
        /// <summary>
        /// Serves three roles: the exported module name, the Name property, and the only command
        /// string that ExecuteWithDocumentFunctionArgs dispatches to DoWork.
        /// </summary>
        public const string ModuleName = "SendEmail";
        /// <summary>
        /// Acts as the catch-all key in a RecipientGroup "domains" list. It is also the domain
        /// passed when the Outlook signature is rebuilt.
        /// </summary>
        public const string DefaultDomain = "*";
        /// <summary>
        /// Word's COM automation encodes True as -1 and False as 0. These constants give those
        /// values names.
        /// </summary>
        public const int WordTrue = -1;
        public const int WordFalse = 0;

        /// <summary>
        /// Set by the Word callback started in GetApplications, and awaited by GetWordInstance. As
        /// an AutoResetEvent it clears itself when a wait succeeds, so each Set releases exactly
        /// one wait.
        /// </summary>
        private readonly AutoResetEvent waitWordStartedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Set by the Outlook callback from GetApplications and awaited by GetOutlookApplication,
        /// with the same one-shot AutoResetEvent behaviour as the Word event.
        /// </summary>
        private readonly AutoResetEvent waitOutlookStartedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Assigned at the start of each DoWork run. SendMail, GetAttachementFilename,
        /// GenerateFileFromTemplate and the mail thread all read the user's choices from this
        /// field, so it must be assigned before any of them runs.
        /// </summary>
        private MailViewModel viewModel;
        /// <summary>
        /// Timeout in milliseconds (10 seconds) for each wait on a start event. After it expires,
        /// the getter probes whatever instance it has and creates a new one if the probe fails.
        /// </summary>
        private const int maxWaitApplicationStarted = 10000;

        /// <summary>
        /// Filled asynchronously by GetApplications. It may still be null, or may point to an
        /// instance that GenerateFileFromTemplate has already quit; GetWordInstance replaces it in
        /// both cases.
        /// </summary>
        private Application wordApp;
        /// <summary>
        /// Filled asynchronously like wordApp. The mail thread's finally block disposes whatever
        /// instance this field holds when sending ends.
        /// </summary>
        private NetOffice.OutlookApi.Application outlookApp;

        [Import]
        private IDialogService dialogService;

        [Import]
        private IRepositoryProxy repositoryProxy;

        public override Guid Id
        {
            // Parses the same constant on every access, so the module Id is stable across calls
            // and runs.
            get { return Guid.Parse("4073b4fb-9591-4a70-838a-012301690d2a"); }
        }

        public override string Name
        {
            get { return MailModule.ModuleName; }
        }

        public override string DisplayName
        {
            get { return Resources.Resources.DisplayName; }
        }

        public override string Description
        {
            get { return Resources.Resources.Description; }
        }

        public override int FontAwesomeIcon
        {
            get { return 0xF112; }
        }

        /// <summary>
        /// The version.
        /// </summary>
        public override string Version => "1.0";

        public override Guid[] MetaTemplateIds
        {
            get
            {
                // Builds a new array on every access, so a caller that modifies the returned array
                // does not change what later callers get.
                return new Guid[]
                {
                    WordStyleTemplate.ID,
                    WordLayoutTemplate.ID,
                    WordTemplate.ID, WordVirtualTemplate.ID
                };
            }
        }

        public override string DefaultConfiguration
        {
            get
            {
                // Builds the embedded resource name
                // "JalneTro.OutputManagement.Mail.Configuration.defaultconfig.xml" and loads its
                // text through the base class helper.
                return this.GetDefaultConfigurationFromResource(
                    string.Format("{0}.{1}.defaultconfig.xml", "JalneTro.OutputManagement.Mail", "Configuration"));
            }
        }

        public override string ConfigurationSchema
        {
            get
            {
                // Same resource lookup as DefaultConfiguration, but for
                // "JalneTro.OutputManagement.Mail.Configuration.schema.xsd".
                return this.GetDefaultConfigurationFromResource(
                    string.Format("{0}.{1}.schema.xsd", "JalneTro.OutputManagement.Mail", "Configuration"));
            }
        }

        /// <summary>
        /// Executes the mail function on the current document of the pipeline.
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <returns>
        /// The <see cref="ExecutionResult"/>.
        /// </returns>
        public override ExecutionResult Execute(CreationContext context, JalneTro.DocumentEngine.Pipeline.TemplatePipeline.ContentContainer content, string configuration)
        {
            // The context must be a ServiceContainer, because the cast throws otherwise. The
            // shared arguments object is refreshed with the current template bytes, the per-module
            // arguments stored under "Arguments_" plus this module's Id, and this module's
            // settings view.
            var arguments = ((ServiceContainer)context).GetService<IDocumentFunctionArgs>();
            arguments.DocumentData = content.GetCurrentTemplateData<byte[]>();
            arguments.Arguments = ((ServiceContainer)context).GetService<XElement>($"Arguments_{this.Id}");
            arguments.Settings =
                ((ServiceContainer)context).GetService<DocumentFunctionSettings>().GetViewFor(this);

            // The returned flag is true when the user cancelled. A missing or unknown command
            // gives false, so the pipeline continues.
            var isCancelled = this.ExecuteWithDocumentFunctionArgs(arguments, configuration);

            // Writes the bytes back whether or not the user cancelled. Whatever
            // arguments.DocumentData holds after the function therefore becomes the pipeline's
            // current template data.
            content.SetCurrentTemplateData(arguments.DocumentData);

            if (!isCancelled)
            {
                return ExecutionResult.OK();
            }

            return ExecutionResult.Cancelled();
        }

        /// <summary>
        /// Executes the mail function with the given document function arguments.
        /// </summary>
        /// <param name="arguments">
        /// The context.
        /// </param>
        /// <returns>
        /// <c>true</c> if the function was cancelled.
        /// </returns>
        public bool ExecuteWithDocumentFunctionArgs(IDocumentFunctionArgs arguments, string configuration)
        {
            // Stays false unless DoWork reports a cancel, so unhandled commands never stop the
            // pipeline.
            var cancelled = false;

            // Only the first command is examined. Null arguments, null Commands or an empty list
            // give null and land in default. "SendEmail" matches the constant case. Any other
            // non-null string is caught by the `string o` pattern and only traced.
            switch (arguments?.Commands?.FirstOrDefault())
            {
                case ModuleName:
                    cancelled = this.DoWork(arguments, configuration);
                    break;
                case string o:
                    Trace.WriteLine(this.Name + ": Command '" + o + "' not handled");
                    break;
                default:
                    Trace.TraceWarning(this.Name + ": Missing command");
                    break;
            }

            return cancelled;
        }

        private bool DoWork(IDocumentFunctionArgs arguments, string configuration)
        {
            // Starts Word and Outlook first so they can load while the dialog is open. Later calls
            // to GetWordInstance and GetOutlookApplication wait for these starts.
            this.GetApplications();

            // The effective configuration, built from the passed configuration text, is searched
            // below for RecipientGroup elements and their settings.
            var configurationXml = this.CreateConfiguration(this.GetCurrentConfiguration(configuration), false).Value.Xml;

            // The view model is fetched from the service locator and kept in the field, because
            // later methods read the user's selections from it.
            this.viewModel = ServiceLocator.Current.GetInstance<MailViewModel>();
            this.viewModel.Arguments = arguments;

            // Opens the document bytes read-only over a memory stream and converts them to flat
            // OPC XML. That XDocument is what Binding XPath expressions in GetSubject and the
            // file-name logic are evaluated against. The package is closed once converted.
            var oodoc = WordprocessingDocument.Open(new MemoryStream(arguments.DocumentData), false);
            this.viewModel.Xml = OpcHelper.OpcToFlatOpc(oodoc.Package);

            oodoc.Close();

            // Contacts come from the document's contacts custom XML part, and their addressing
            // type decides To, Cc or Bcc.
            var contacts = arguments.GetCxml<JalneTroContactsPart>().Contacts;

            // These addresses are used only to choose a recipient group. To contacts are
            // preferred; if there are none the Cc contacts are used, and if there are none of
            // those either, the Bcc contacts. Example: no To and two Cc contacts gives the two Cc
            // addresses.
            var mailTo = contacts
                .Where(x => x.ContactViewOptions.AddressingType == AddressingTypeEnum.An)
                .Select(x => x.GetPreferredEmail()).ToList();

            // No To-Recipients -> c.c.
            if (!mailTo.Any())
            {
                mailTo = contacts
                    .Where(x => x.ContactViewOptions.AddressingType == AddressingTypeEnum.Cc)
                    .Select(x => x.GetPreferredEmail()).ToList();

                // No To- and Cc-Recipients -> b.c.c.
                if (!mailTo.Any())
                    mailTo = contacts
                        .Where(x => x.ContactViewOptions.AddressingType == AddressingTypeEnum.Bcc)
                        .Select(x => x.GetPreferredEmail()).ToList();
            }
            // Builds a lookup from each single domain entry to the full "domains" values of the
            // groups that list it. Example: domains="D1;*" gives recips["D1"] = ["D1;*"] and
            // recips["*"] = ["D1;*"]. An entry listed by several groups collects them in document
            // order, and FirstOrDefault below picks the first. Empty entries are dropped, and
            // every RecipientGroup needs a domains attribute because .Value is read directly.
            var recipientGroups = configurationXml.XPathSelectElements("//RecipientGroup");
            var recips = new Dictionary<string, List<string>>();

            foreach (var recipientGroup in recipientGroups)
            {
                var groupDomains = recipientGroup.Attribute("domains").Value;
                foreach (var domainEntry in groupDomains.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (recips.ContainsKey(domainEntry))
                    {
                        recips[domainEntry].Add(groupDomains);
                    }
                    else
                    {
                        recips.Add(domainEntry, new List<string> { groupDomains });
                    }
                }
            }

            // Item1 holds the chosen group's full domains value. Item2 is the match level: -1 for
            // none, 0 for an exact address key, 1 for a domain key, 2 for "*".
            var result = new Tuple<string, int>(null, -1);
            // Each address is tried as a full key, then by its domain, then against "*". A match
            // is stored only when the stored level is lower than the new one, so within a level
            // the first match wins and a higher level replaces a lower one. Example: an address
            // matching an exact key sets level 0; a later address matching only its domain key
            // then replaces it with level 1. Null addresses and addresses without "@" are skipped.
            foreach (string mail in mailTo)
            {
                if (mail != null && mail.Contains("@"))
                {
                    // The domain is everything after the first "@". Dictionary keys are compared
                    // case-sensitively, so the domain text must match the configured entry
                    // exactly.
                    string domain = mail.Substring(mail.IndexOf("@", StringComparison.OrdinalIgnoreCase) + 1);

                    if (recips.ContainsKey(mail))
                    {
                        if (result.Item2 < 0)
                            result = new Tuple<string, int>(recips[mail].FirstOrDefault(), 0);
                    }
                    else if (recips.ContainsKey(domain))
                    {
                        if (result.Item2 < 1)
                            result = new Tuple<string, int>(recips[domain].FirstOrDefault(), 1);
                    }
                    else if (recips.ContainsKey(DefaultDomain))
                    {
                        if (result.Item2 < 2)
                            result = new Tuple<string, int>(recips[DefaultDomain].FirstOrDefault(), 2);
                    }
                }
            }

            // When no recipient matched, "*" is used. This needs a group whose domains attribute
            // is exactly "*", because matchingRecipientGroup is dereferenced without a null check.
            string domainToUse = result.Item1 ?? DefaultDomain;
            // Because Item1 is the whole domains value, the group is found by exact equality with
            // its attribute. For example, "D1;*" finds the group declared with domains="D1;*".
            var matchingRecipientGroup = configurationXml.XPathSelectElement("//RecipientGroup[@domains = '" + domainToUse + "']");

            this.viewModel.RecipientGroup = matchingRecipientGroup;

            // Each ".//" search looks at descendants of the chosen group at any depth and returns
            // the first match in document order. A missing element gives null, and the code below
            // handles that case.
            var extensionNode = matchingRecipientGroup.XPathSelectElement(".//Extension");

            var embedNode = matchingRecipientGroup.XPathSelectElement(".//EmbeddedType");

            var mailTemplateNode = matchingRecipientGroup.XPathSelectElement(".//MailTemplate");

            var subjectNode = matchingRecipientGroup.XPathSelectElement(".//Subject");

            var recipientNode = matchingRecipientGroup.XPathSelectElement(".//Recipient");

            var contentNode = matchingRecipientGroup.XPathSelectElement(".//Content");

            // Apply the settings from the configuration.
            this.viewModel.SelectedFileType =
                this.viewModel.FileTypes.FirstOrDefault(t => extensionNode != null && t.FileExtension == extensionNode.Value) ??
                this.viewModel.FileTypes.FirstOrDefault();
            // Each selection takes the entry whose value equals the configured node text, compared
            // exactly and case-sensitively. A missing node or an unmatched value selects the first
            // entry of the list. Example: Extension ".xps" with no file type of that extension
            // selects the first file type.
            this.viewModel.SelectedAttachmentType =
                this.viewModel.AttachmentTypes.FirstOrDefault(t => embedNode != null && t.TypeName == embedNode.Value) ??
                this.viewModel.AttachmentTypes.FirstOrDefault();
            this.viewModel.SelectedMailTemplate =
                this.viewModel.MailTemplates.FirstOrDefault(t => mailTemplateNode != null && t.Id == mailTemplateNode.Value) ??
                this.viewModel.MailTemplates.FirstOrDefault();

            // Without a Content element none of the shape toggles or their enabled flags are
            // touched, and the view model keeps its defaults.
            if (contentNode != null)
            {
                var statesNode = contentNode.Attribute("logo");
                // && binds tighter than ||. "On" gives true; "FromDocument" gives the document's
                // stored shape state when the key exists; any other value gives false. Example:
                // draft="FromDocument" with ShapeStates["###DraftMode###"] = false gives
                // IsDraftMode false. A missing attribute leaves the toggle unchanged.
                if (statesNode != null)
                    this.viewModel.IsLogoOn = statesNode.Value == "On" || statesNode.Value == "FromDocument" && arguments.ShapeStates.ContainsKey("###Logo###") && arguments.ShapeStates["###Logo###"];
                // The enabled flag depends only on whether the document has that shape key at all.
                // It is set even when the configuration attribute is missing.
                this.viewModel.IsLogoOnEnabled = arguments.ShapeStates.ContainsKey("###Logo###");

                statesNode = contentNode.Attribute("draft");
                if (statesNode != null)
                    this.viewModel.IsDraftMode = statesNode.Value == "On" || statesNode.Value == "FromDocument" && arguments.ShapeStates.ContainsKey("###DraftMode###") && arguments.ShapeStates["###DraftMode###"];
                this.viewModel.IsDraftModeEnabled = arguments.ShapeStates.ContainsKey("###DraftMode###");

                // The "fax" attribute drives the stamp toggle through the "###FaxStamper###" shape
                // key. It follows the same On / FromDocument rule as the other attributes.
                statesNode = contentNode.Attribute("fax");
                if (statesNode != null)
                    this.viewModel.IsStamp = statesNode.Value == "On" || statesNode.Value == "FromDocument" && arguments.ShapeStates.ContainsKey("###FaxStamper###") && arguments.ShapeStates["###FaxStamper###"];
                this.viewModel.IsStampEnabled = arguments.ShapeStates.ContainsKey("###FaxStamper###");

                statesNode = contentNode.Attribute("vectorSignature");
                if (statesNode != null)
                    this.viewModel.IsVectorSignature = statesNode.Value == "On" || statesNode.Value == "FromDocument" && arguments.ShapeStates.ContainsKey("###VectorSignature###") && arguments.ShapeStates["###VectorSignature###"];
                this.viewModel.IsVectorSignatureEnabled = arguments.ShapeStates.ContainsKey("###VectorSignature###");

                statesNode = contentNode.Attribute("campaign");
                if (statesNode != null)
                    this.viewModel.IsCampaign = statesNode.Value == "On" || statesNode.Value == "FromDocument" && arguments.ShapeStates.ContainsKey("###Campaign###") && arguments.ShapeStates["###Campaign###"];
                this.viewModel.IsCampaignEnabled = arguments.ShapeStates.ContainsKey("###Campaign###");
            }

            // A non-empty name replaces the view model's FileName. An empty result keeps whatever
            // FileName the view model already had.
            string fileName = this.viewModel.ExtractFileName();
            if (!string.IsNullOrEmpty(fileName))
            {
                this.viewModel.FileName = fileName;
            }

            // The user's choices in this dialog (file type, attachment type, template, shape
            // toggles, file name) are what SendMail and GenerateFileFromTemplate use next.
            this.dialogService.ShowDialog(this.viewModel, arguments.WindowHandle);

            // using this, I can determine which button was used
            if (this.viewModel.DialogResult == true)
            {
                // The subject is computed after the dialog closes, so it reflects the user's final
                // draft-mode choice. IsFileSaved selects the saved or unsaved text variants.
                var documentSubject = GetSubject(
                    subjectNode,
                    this.viewModel.Xml,
                    this.viewModel.IsDraftMode,
                    this.GetLcid(arguments),
                    arguments.IsFileSaved);

                // True only when a Recipient element exists and its fromDocument attribute parses
                // as boolean true. bool.TryParse accepts "true" in any letter case and returns
                // false for a missing (null) attribute.
                var useRecipientsFromDocumentIfEmpty =
                    recipientNode != null &&
                    bool.TryParse(recipientNode.Attribute("fromDocument")?.Value, out var useFromDocument) &&
                    useFromDocument;

                // SendMail returns as soon as the mail thread has started. DoWork therefore
                // reports success before Outlook has finished composing the message.
                this.SendMail(arguments, documentSubject, useRecipientsFromDocumentIfEmpty);
            }
            else
            {
                // Cancel button has been pressed -> close all created instances
                var word = this.GetWordInstance();
                // On cancel, Word is quit without saving and disposed. Outlook is only disposed,
                // after GetOutlookApplication has waited up to the timeout for it to start.
                word.Quit(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                word.Dispose();

                this.GetOutlookApplication().Dispose();
            }

            // Any DialogResult other than true, whether false or null, counts as cancelled.
            return this.viewModel.DialogResult != true;
        }

        /// <summary>
        /// Starts Word and Outlook asynchronously so they are faster loaded in the later process.
        /// </summary>
        private void GetApplications()
        {
            // Clears the field before the asynchronous start, so an instance from an earlier run
            // is not reused if the callback has not fired. A still-null field makes the later
            // probe throw, and that leads to a fresh instance.
            this.outlookApp = null;
            ApplicationHelper.GetOutlookApplicationAsync(outlook =>
            {
                this.outlookApp = outlook;
                this.waitOutlookStartedEvent.Set();
            });

            this.wordApp = null;
            // The Word start is requested after Outlook's. Each callback stores its instance and
            // then signals its own event.
            ApplicationHelper.GetWordApplicationAsync(word =>
            {
                this.wordApp = word;
                this.waitWordStartedEvent.Set();
            });
        }

        /// <summary>
        /// Gets the Word instance synchronized.
        /// </summary>
        /// <returns>The Word instance.</returns>
        private Application GetWordInstance()
        {
            // The wait result is ignored. Reading Name then throws if the field is still null
            // (NullReferenceException) or if the COM instance is gone, and in both cases a new
            // Word application is created synchronously. Because the event clears itself on a
            // successful wait, a second call in the same run waits the full 10 seconds first.
            this.waitWordStartedEvent.WaitOne(maxWaitApplicationStarted);

            try
            {
                var name = this.wordApp.Name;
            }
            catch (Exception)
            {
                this.wordApp = ApplicationHelper.CreateWordApplication();
            }

            return this.wordApp;
        }

        /// <summary>
        /// Gets the Outlook Application synchronized.
        /// </summary>
        /// <returns>The Outlook Application instance.</returns>
        private NetOffice.OutlookApi.Application GetOutlookApplication()
        {
            // Same probe-and-recreate logic as GetWordInstance, applied to Outlook. It is called
            // by DoSendMail and by the cleanup paths that dispose Outlook.
            this.waitOutlookStartedEvent.WaitOne(maxWaitApplicationStarted);

            try
            {
                var name = this.outlookApp.Name;
            }
            catch (Exception)
            {
                this.outlookApp = ApplicationHelper.CreateOutlookApplication();
            }

            return this.outlookApp;
        }

        /// <summary>
        /// Delivers a mail with a given content in a specific file type.
        /// </summary>
        /// <param name="arguments">
        /// The arguments.
        /// </param>
        /// <param name="subject">
        /// The subject.
        /// </param>
        /// <param name="useRecipientsFromDocumentIfEmpty">
        /// Should be considered if the recipients from the document should be used.
        /// </param>
        private void SendMail(IDocumentFunctionArgs arguments, string subject, bool useRecipientsFromDocumentIfEmpty)
        {
            // The parts are read here, on the calling thread, and handed to the mail thread.
            // DoSendMail works on these objects instead of rereading arguments.
            var documentXmlPart = arguments.GetCxml<JalneTroDocumentPart>();
            var contactsXmlPart = arguments.GetCxml<JalneTroContactsPart>();
            var contacts = contactsXmlPart.Contacts;

            // Builds semicolon-terminated recipient lists. Two To contacts "A" and "B" give
            // "A;B;", and no contacts give an empty string. A contact whose preferred e-mail is
            // null contributes just ";".
            var mailTo = contacts.Where(x => x.ContactViewOptions.AddressingType == AddressingTypeEnum.An).Aggregate(string.Empty, (current, contactItem) => current + (contactItem.GetPreferredEmail() + ";"));
            var mailCc = contacts.Where(x => x.ContactViewOptions.AddressingType == AddressingTypeEnum.Cc).Aggregate(string.Empty, (current, contactItem) => current + (contactItem.GetPreferredEmail() + ";"));
            var mailBcc = contacts.Where(x => x.ContactViewOptions.AddressingType == AddressingTypeEnum.Bcc).Aggregate(string.Empty, (current, contactItem) => current + (contactItem.GetPreferredEmail() + ";"));

            // An empty attachment name means nothing was rendered. failed becomes true only when
            // the outer catch runs, and it drives the cleanup in finally.
            var attachment = string.Empty;
            var failed = false;

            try
            {
                var result = false;

                // No document data -> ignore word attachment
                if (arguments.DocumentData != null)
                {
                    // An empty name means the user cancelled the save dialog for a linked file.
                    // Rendering is then skipped and result stays false.
                    attachment = this.GetAttachementFilename(arguments);
                    if (!string.IsNullOrEmpty(attachment))
                    {
                        // Start Waiting Dialog
                        WaitDialogController.Start(Resources.Resources.CreateDocument, arguments.WindowHandle, false);

                        // Removes a file of the same name left from an earlier send before Word
                        // writes the new one.
                        this.DeleteFile(attachment);
                        // Looks up the Word file type in the static FileTypeItem list only to get
                        // the source extension for the temporary file. Without that entry nothing
                        // is rendered and result stays false.
                        var word = FileTypeItem.Types.FirstOrDefault(t => t.Id == FileTypeItem.WordType.ToString());
                        if (word != null)
                        {
                            var documentPart = arguments.GetCxml<JalneTroDocumentPart>();
                            var bindingMode = documentPart.BindingMode;
                            // Switches the document part to EditTemplate binding for the render
                            // and restores the saved mode afterwards. UpdateCxml writes each
                            // change into the arguments.
                            documentPart.BindingMode = JalneTroDocumentModeEnum.EditTemplate;
                            arguments.UpdateCxml(documentPart);
                            // The source extension is Word's and the target extension is the
                            // user's selected file type, which decides between SaveAs and a
                            // fixed-format export.
                            result = this.GenerateFileFromTemplate(
                                 attachment,
                                 arguments.DocumentData,
                                 word.FileExtension,
                                 this.viewModel.SelectedFileType.FileExtension,
                                 arguments.DocumentLanguageId);
                            documentPart.BindingMode = bindingMode;
                            arguments.UpdateCxml(documentPart);
                        }
                    }
                }

                // Reached when there was no document data, no file name, no Word file type, or
                // rendering failed.
                if (!result)
                {
                    WaitDialogController.Stop(arguments.WindowHandle, true, true);

                    // Word is only still running when no render was attempted.
                    if (string.IsNullOrEmpty(attachment))
                    {
                        var wordInstance = this.GetWordInstance();
                        wordInstance.Quit(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                        wordInstance.Dispose();
                    }

                    this.GetOutlookApplication().Dispose();
                    return;
                }

                // The wait dialog stays open with a new message. DoSendMail, or the error path,
                // closes it later.
                WaitDialogController.SetMessage(Resources.Resources.StartMailApplication, false);

                // The closure captures the recipient strings, subject and attachment path. It
                // reads the view model's selections from the field when the thread runs.
                var mailThread = new Thread(() =>
                {
                    try
                    {
                        // With the "attachment" type, the rendered file is attached by value and
                        // then deleted. With any other type (the link case), its path goes in as
                        // filePath to become a hyperlink in the body, and the file stays where it
                        // was written.
                        if (this.viewModel.SelectedAttachmentType.Id == AttachmentItem.AttachmentType.ToString())
                        {
                            this.DoSendMail(this.viewModel.SelectedMailTemplate.Id, useRecipientsFromDocumentIfEmpty, mailTo, mailCc, mailBcc, subject, attachment, null, documentXmlPart, contactsXmlPart);
                            this.DeleteFile(attachment);
                        }
                        else
                        {
                            this.DoSendMail(this.viewModel.SelectedMailTemplate.Id, useRecipientsFromDocumentIfEmpty, mailTo, mailCc, mailBcc, subject, null, attachment, documentXmlPart, contactsXmlPart);
                        }
                    }
                    catch (Exception e2)
                    {
                        // Stop Waiting Dialog
                        WaitDialogController.Stop(arguments.WindowHandle, true, true);

                        Trace.TraceError("Could not send mail. Exception: {0}\n{1}", e2.ToMessageStack(), e2.ToFullStackTrace());

                        // Show error message
                        MessageBox.Show(new WindowWrapper(arguments.WindowHandle), Resources.Resources.SendFailureText, Resources.Resources.SendFailureCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        // Disposes the Outlook instance whether the mail was composed, failed, or
                        // DoSendMail returned early.
                        if (this.outlookApp != null)
                            this.outlookApp.Dispose();
                    }
                });

                // A background thread does not keep the process alive. STA is required because the
                // Outlook and Word COM objects are apartment-threaded. Start returns immediately.
                mailThread.IsBackground = true;

                mailThread.SetApartmentState(ApartmentState.STA);
                mailThread.Start();
            }
            catch (Exception e)
            {
                // Covers exceptions raised on the calling thread before the mail thread starts.
                // Errors on the mail thread are handled in its own catch.
                failed = true;

                // Stop Waiting Dialog
                WaitDialogController.Stop(arguments.WindowHandle, true, true);

                Trace.TraceError("Could not send mail. Exception: {0}\n{1}", e.ToMessageStack(), e.ToFullStackTrace());

                // Show error message
                MessageBox.Show(new WindowWrapper(arguments.WindowHandle), Resources.Resources.SendFailureText, Resources.Resources.SendFailureCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (failed)
                {
                    // Removes the partly produced attachment only on failure. On success the mail
                    // thread or the link decides the file's fate.
                    this.DeleteFile(attachment);
                }
            }
        }

        /// <summary>
        /// Gets the complete filename of the resulting attachment file.
        /// </summary>
        /// <param name="arguments">
        /// The arguments.
        /// </param>
        /// <returns>
        /// filename of the resulting attachment file
        /// </returns>
        private string GetAttachementFilename(IDocumentFunctionArgs arguments)
        {
            // A bare file name has no directory and gives an empty string. For a link, the user is
            // then asked where to store the file; an attachment goes to the temp folder instead.
            var path = Path.GetDirectoryName(this.viewModel.FileName);
            if (string.IsNullOrEmpty(path) && this.viewModel.SelectedAttachmentType.Id == AttachmentItem.LinkType.ToString())
            {
                var dialog = new Microsoft.Win32.SaveFileDialog
                {
                    FileName = this.viewModel.FileName,
                    DefaultExt = this.viewModel.SelectedFileType.FileExtension,
                    Filter = Resources.Resources.AllFiles
                };

                // The WPF dialog returns bool?, and anything but true (cancel or closed) shows an
                // error and gives an empty name. The chosen name is returned as-is; DefaultExt
                // only applies when the user types no extension.
                if (dialog.ShowDialog() != true)
                {
                    MessageBox.Show(new WindowWrapper(arguments.WindowHandle), Resources.Resources.InvalidFilenameOfLinkedAttachment, Resources.Resources.SendFailureCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return string.Empty;
                }

                return dialog.FileName;
            }

            // Example: FileName "Offer.docx" with ".pdf" selected gives "<temp>\Offer.pdf", while
            // FileName "Reports\Offer" gives "Reports\Offer.pdf". The original extension is always
            // replaced by the selected one.
            return Path.Combine(!string.IsNullOrEmpty(path) ? path : Path.GetTempPath(), Path.GetFileNameWithoutExtension(this.viewModel.FileName) + this.viewModel.SelectedFileType.FileExtension);
        }

        /// <summary>
        /// Delete a file.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        private void DeleteFile(string fileName)
        {
            // File.Exists returns false for null, empty or invalid paths, so such names are a
            // no-op. A failed delete is only traced and never thrown.
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    Trace.TraceError("Could not delete file: " + e.ToMessageStack());
                }
            }
        }

        /// <summary>
        /// The generate file from word document.
        /// </summary>
        /// <param name="attachment">
        /// The attachment.
        /// </param>
        /// <param name="documentData">
        /// Word Documentdata as byte[].
        /// </param>
        /// <param name="sourceExtension">
        /// The source Extension.
        /// </param>
        /// <param name="targetExtension">
        /// The target Extension.
        /// </param>
        /// <param name="lcid">
        /// The LCID.
        /// </param>
        /// <param name="exportRange">
        /// Export only a range
        /// </param>
        /// <param name="start">
        /// The start position for exporting a range
        /// </param>
        /// <param name="end">
        /// The end position for exporting a range
        /// </param>
        /// <returns>
        /// <c>true</c> if the generation was successful otherwise.<c>false</c>.
        /// </returns>
        private bool GenerateFileFromTemplate(string attachment, byte[] documentData, string sourceExtension, string targetExtension, int lcid, WdExportRange? exportRange = null, int start = 0, int end = 0)
        {
            var result = false;

            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            // The document bytes are written to a uniquely named temporary file, for example
            // "<guid>.docx", because Word opens documents from disk.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + sourceExtension);
            File.WriteAllBytes(path, documentData);

            var fileInfo = new FileInfo(path);
            // If the temporary file could not be confirmed, Word is never touched and the method
            // returns false.
            if (fileInfo.Exists)
            {
                // The version check gates UpdateFieldsWithTrackedChangesAtPrint, which is only
                // read and changed on Office 2010 or newer.
                var word = this.GetWordInstance();
                var isOffice2010 = word.Version.IsOffice2010OrHigher();
                var documents = word.Documents;
                Document document = null;

                // Hide word
                word.Visible = false;

                // Defaultes for the UpdateFields and the UpdateLinks parameters
                var updateFieldsAtPrint = true;
                // These variables keep the user's Word option values so the finally block can
                // restore them; each starts as true.
                var updateFieldsWithTrackedChangesAtPrint = true;
                var updateLinksAtOpen = true;
                var updateLinksAtPrint = true;

                try
                {
                    object readOnly = true;
                    object missing = Missing.Value;

                    var temp = fileInfo.FullName;

                    // Deaktivate UpdateFields at print
                    updateFieldsAtPrint = word.Options.UpdateFieldsAtPrint;

                    // Make WordApplication UpdateLinks at open and print false
                    updateLinksAtOpen = word.Options.UpdateLinksAtOpen;
                    updateLinksAtPrint = word.Options.UpdateLinksAtPrint;
                    // Turns off field and link updates so that opening and exporting do not
                    // refresh content in the copy. The saved values are put back in finally.
                    word.Options.UpdateFieldsAtPrint = false;
                    word.Options.UpdateLinksAtOpen = false;
                    word.Options.UpdateLinksAtPrint = false;

                    if (isOffice2010)
                    {
                        updateFieldsWithTrackedChangesAtPrint = word.Options.UpdateFieldsWithTrackedChangesAtPrint;
                        word.Options.UpdateFieldsWithTrackedChangesAtPrint = false;
                    }

                    // Opens the temporary copy read-only. In Word's Documents.Open signature the
                    // twelfth argument, true here, is Visible.
                    document = documents.Open(
                        temp,
                        missing,
                        readOnly,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        true,
                        missing,
                        missing,
                        missing,
                        missing);

                    if (document != null)
                    {
                        // Unlinks the default field types so their current results become fixed
                        // text before saving or exporting.
                        JalneTro.Core.Extensions.DocumentExtension.UnlinkFields(document, JalneTro.Core.Extensions.DocumentExtension.DefaultFieldTypesToUnlink);

                        document.ActiveWindow.View.Type = WdViewType.wdPrintView;

                        // Applies the dialog's five toggles to the document's shapes for an
                        // Outlook sender. These are the same shape keys DoWork read from
                        // ShapeStates.
                        var shapeStateHolder = new ShapeStateHolder(document, SenderType.Outlook, () => lcid);
                        shapeStateHolder.Init();
                        shapeStateHolder.OverrideShapeState(
                            new Dictionary<string, bool>()
                                {
                                    { "###Logo###", this.viewModel.IsLogoOn },
                                    { "###DraftMode###", this.viewModel.IsDraftMode },
                                    { "###FaxStamper###", this.viewModel.IsStamp },
                                    { "###VectorSignature###", this.viewModel.IsVectorSignature },
                                    { "###Campaign###", this.viewModel.IsCampaign }
                                });

                        // A null attachment falls back to the temp file's path with the target
                        // extension. SendMail always passes a name. A missing target folder is
                        // created first.
                        var newFileName = attachment ?? Path.ChangeExtension(fileInfo.FullName, targetExtension);
                        var directory = Path.GetDirectoryName(newFileName) ?? Path.GetTempPath();
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        // The Word type saves a normal copy. Every other type is exported as PDF,
                        // unless the target extension equals the XPS entry's extension, which
                        // selects XPS. Example: ".xps" gives XPS and ".pdf" gives PDF.
                        if (this.viewModel.SelectedFileType.Id == FileTypeItem.WordType.ToString())
                        {
                            document.SaveAs(newFileName);
                        }
                        else
                        {
                            var range = exportRange ?? WdExportRange.wdExportAllDocument;

                            var wdExportFormat = WdExportFormat.wdExportFormatPDF;
                            var selectedFileType = this.viewModel.FileTypes.FirstOrDefault(t => t.Id == FileTypeItem.XpsType.ToString());
                            if (selectedFileType != null && selectedFileType.FileExtension == targetExtension)
                            {
                                wdExportFormat = WdExportFormat.wdExportFormatXPS;
                            }

                            // Exports without opening the result, optimised for print, over the
                            // given range (the whole document unless a range was passed), with
                            // document properties, IRM, Word bookmarks and structure tags kept,
                            // missing fonts as bitmaps, and no PDF/A.
                            document.ExportAsFixedFormat(newFileName, wdExportFormat, false, WdExportOptimizeFor.wdExportOptimizeForPrint, range, start, end, WdExportItem.wdExportDocumentContent, true, true, WdExportCreateBookmarks.wdExportCreateWordBookmarks, true, true, false, missing);
                        }

                        // Set only after the save or export returns without an exception.
                        result = true;
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("GenerateFileFromTemplate: " + e.ToMessageStack());
                    // On failure the error is traced, a message box is shown on the calling
                    // thread, and false is returned.
                    System.Windows.MessageBox.Show(Resources.Resources.GenerateErrorMessage, Resources.Resources.GenerateErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Reset Options
                    if (updateFieldsAtPrint)
                    {
                        try
                        {
                            // Only options that were on before are switched back; an option that
                            // was already off stays off from the change above. Each reset has its
                            // own try, so one failure does not stop the others.
                            word.Options.UpdateFieldsAtPrint = updateFieldsAtPrint;
                        }
                        catch (Exception exception)
                        {
                            Trace.TraceError("Couldn't reset UpdateFieldsAtPrint back to true, because of this exception: " + exception.ToMessageStack());
                        }
                    }

                    if (updateLinksAtOpen)
                    {
                        try
                        {
                            word.Options.UpdateLinksAtOpen = updateLinksAtOpen;
                        }
                        catch (Exception exception)
                        {
                            Trace.TraceError("Couldn't reset UpdateLinksAtOpen back to true, because of this exception: " + exception.ToMessageStack());
                        }
                    }

                    if (updateLinksAtPrint)
                    {
                        try
                        {
                            word.Options.UpdateLinksAtPrint = updateLinksAtPrint;
                        }
                        catch (Exception exception)
                        {
                            Trace.TraceError("Couldn't reset UpdateLinksAtPrint back to true, because of this exception: " + exception.ToMessageStack());
                        }
                    }

                    if (isOffice2010 && updateFieldsWithTrackedChangesAtPrint)
                    {
                        try
                        {
                            word.Options.UpdateFieldsWithTrackedChangesAtPrint = updateFieldsWithTrackedChangesAtPrint;
                        }
                        catch (Exception exception)
                        {
                            Trace.TraceError("Couldn't reset UpdateFieldsWithTrackedChangesAtPrint back to true, because of this exception: " + exception.ToMessageStack());
                        }
                    }

                    // Close
                    if (document != null)
                    {
                        // Closes the copy without saving, then quits and disposes Word. The
                        // wordApp field then holds a quit instance, which the next GetWordInstance
                        // probe replaces.
                        document.Close(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                        document = null;
                    }

                    word.Quit(WdSaveOptions.wdDoNotSaveChanges, WdOriginalFormat.wdOriginalDocumentFormat, false);
                    word.Dispose();
                }

                // Deletes only the temporary source copy. The rendered attachment is left for the
                // caller.
                this.DeleteFile(path);
            }

            return result;
        }

        private void DistributeMailThemeAndBuildSignature(int lcid, Profile profile)
        {
            // Distributes the Outlook theme templates and rebuilds the signature for the given
            // profile and language. DoSendMail calls it with the document's values before
            // composing and with the defaults afterwards.
            this.repositoryProxy.DistributeTemplates(OutlookThemeTemplate.ID, profile.ProfileId, lcid);
            OutlookSignatureDistributor.BuildAndPublishFor(this.repositoryProxy, lcid, profile, DefaultDomain, true, JalneTroSettingsProvider<JalneTroSettings>.Settings.PreferredEmailCampaignId, false);
        }

        /// <summary>
        /// Delivers the mail.
        /// </summary>
        /// <param name="id">
        /// The id of the MailTemplate.
        /// </param>
        /// <param name="mailTo">
        /// The mail to.
        /// </param>
        /// <param name="mailCc">
        /// The mail Cc.
        /// </param>
        /// <param name="mailBcc">
        /// The mail Bcc.
        /// </param>
        /// <param name="subject">
        /// The subject.
        /// </param>
        /// <param name="attachment">
        /// path and name of the attachment.
        /// </param>
        /// <param name="filePath">
        /// url or unc path that sould be integrated in the mail.
        /// </param>
        /// <param name="documentPart">
        /// The JalneTro-documentPart of the document that should generate the email.
        /// </param>
        /// <param name="contactsPart">
        /// The JalneTro-contactsPart of the document that should generate the email.
        /// </param>
        private void DoSendMail(string id, bool useRecipientsFromDocument, string mailTo, string mailCc, string mailBcc, string subject, string attachment, string filePath, JalneTroDocumentPart documentPart, JalneTroContactsPart contactsPart)
        {
            // Outlook's process must be running before the COM instance is fetched. A null
            // instance ends the method with no mail.
            OutloookHelper.EnsureOutlookProcessIsRunning();

            var outlook = this.GetOutlookApplication();

            if (outlook == null)
                return;

            var currentProfile = this.repositoryProxy.GetProfile(documentPart.ProfileId);
            // The login used for the pipeline and the signature is built from the document's
            // profile id and its organisation unit.
            var currentLogin = new Profile(currentProfile.Id, currentProfile.OrganizationUnitId);
            var mustResetSignature = false;
            var defaultLcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentEmailLanguageId;
            Core.JalneTroService.Profile defaultProfile = this.repositoryProxy.GetDefaultMailProfile();

            Trace.TraceInformation("Query " + id + " (TemplateId) for MailTemplate...");

            var pipeline = new ClientSideJalneTroPipeline(this.repositoryProxy);
            // A missing or unpublished mail template ends the method after a trace. No mail is
            // created, the wait dialog is closed and an error message is shown.
            if (!pipeline.TryCreateTreeFromTemplate(
                TemplateIds.Published(Guid.Parse(id)),
                JalneTro.Shared.Document.Pipeline.CreationMode.Published,
                PipelineVersion.V2,
                out var tree))
            {
                // This return happens before the signature is switched, so nothing has to be
                // reverted.
                Trace.TraceWarning("Couldn't find MailTemplate...");
                WaitDialogController.Stop(false, true);
                MessageBox.Show(Resources.Resources.SendFailureText, Resources.Resources.SendFailureCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Rebuilds the signature only when the document's profile or language differs from the
            // default mail profile and language. Example: default LCID 1033 and document LCID 1031
            // triggers the rebuild and marks it for reset at the end.
            if (defaultProfile.Id != documentPart.ProfileId || defaultLcid != documentPart.LCID)
            {
                Trace.TraceInformation($"Try to generate the mail signature based on LCID {documentPart.LCID} and OrgId {currentLogin.OrganizationId}");

                this.DistributeMailThemeAndBuildSignature(documentPart.LCID, currentLogin);

                mustResetSignature = true;
            }

            // The `as` cast gives null for anything other than a MailItem, and all composing is
            // then skipped. The signature reset below still runs.
            var mailItem = outlook.CreateItem(OlItemType.olMailItem) as MailItem;

            if (mailItem != null)
            {
                // The message class is formed as "IPM.Note.Regular.<template id>.<root id>".
                var msgClass = string.Format("IPM.Note.Regular.{0}.{1}", id, tree.Root.Id);
                mailItem.MessageClass = msgClass;

                // The document's LCID and profile id are stored as named properties in the
                // internet-headers property set of the new mail.
                mailItem.PropertyAccessor.SetProperty(OutlookSignatureConstants.PsInternetHeaders + OutlookSignatureConstants.SignatureTempLcid, documentPart.LCID);
                mailItem.PropertyAccessor.SetProperty(OutlookSignatureConstants.PsInternetHeaders + OutlookSignatureConstants.SignatureTempProfileId, documentPart.ProfileId.ToString());
            }

            if (mailItem != null)
            {
                // WordEditor can be null or throw until the inspector has been activated, so the
                // inspector is activated in both cases.
                var inspector = mailItem.GetInspector;

                try
                {
                    if (inspector.WordEditor == null)
                    {
                        inspector.Activate();
                    }
                }
                catch
                {
                    inspector.Activate();
                }

                if (inspector.WordEditor != null)
                {
                    try
                    {
                        // Forces HTML format so the inserted content keeps its formatting.
                        // Failures are ignored, and composing continues.
                        if (mailItem.BodyFormat != OlBodyFormat.olFormatHTML)
                        {
                            mailItem.BodyFormat = OlBodyFormat.olFormatHTML;
                        }
                    }

                    // Ignore exception
                    catch (Exception)
                    {
                    }

                    // When the editor is not a Word document, the body is left alone, but subject,
                    // recipients and attachment are still set.
                    var wordDoc = inspector.WordEditor as Document;

                    if (wordDoc != null)
                    {
                        // The UI language and the document language are passed to the chain
                        // separately.
                        var lcid = repositoryProxy.GetUILanguage().LCID;
                        var chain = pipeline.CreateChain(tree, currentLogin, documentPart.LCID, lcid, null, false, PipelineVersion.V2, false, true, true, new[] { "SilentInitialData" });
                        // Gives the chain's AddOODocPart step the document's own part, so the
                        // generated mail body uses the document's data.
                        var addOODocPart = chain.Steps.OfType<AddOODocPart>().FirstOrDefault();
                        if (addOODocPart != null)
                        {
                            addOODocPart.PreExistingDocumentPart = documentPart;
                        }

                        Trace.TraceInformation("Invoke DocumentEngine for " + tree.Root.Id + " (Internal Id) for MailTemplate...");

                        // Runs the mail template chain silently ("SilentInitialData") and takes
                        // the resulting Word bytes.
                        var data = chain
                                .Execute(pipeline.GetLegacyServices(tree, chain, null, IntPtr.Zero, currentLogin, documentPart.LCID, lcid, new Dictionary<string, bool>(), "SilentInitialData"))
                                .ResultData.Data.GetCurrentTemplateData<byte[]>();

                        using (var stream = new MemoryStream())
                        {
                            // The bytes are copied into an expandable MemoryStream so the package
                            // can be opened writable for the hyperlink.
                            stream.Write(data, 0, data.Length);

                            using (var oodoc = WordprocessingDocument.Open(stream, true))
                            {
                                if (!string.IsNullOrEmpty(filePath))
                                {
                                    // Builds paragraph, then hyperlink, then a run with the
                                    // "Hyperlink" character style and the path as its text.
                                    var paragraph = new Paragraph();
                                    var hyperlink = new Hyperlink();
                                    var run = new Run();
                                    var runProperties = new RunProperties();
                                    var style = new RunStyle { Val = "Hyperlink" };
                                    var text = new Text(filePath);

                                    paragraph.AppendChild(hyperlink);

                                    // Adds an external relationship to the path, and the hyperlink
                                    // refers to it by relationship id. new Uri requires an
                                    // absolute path or URL.
                                    var relLink = oodoc.MainDocumentPart.AddHyperlinkRelationship(new Uri(filePath), true);

                                    hyperlink.Id = relLink.Id;
                                    hyperlink.AppendChild(run);

                                    run.AppendChild(runProperties);
                                    run.AppendChild(text);

                                    runProperties.AppendChild(style);

                                    // Looks for the last paragraph anywhere in the body, including
                                    // inside tables, and places the link paragraph after it. A
                                    // body with no paragraph gets an empty paragraph and then the
                                    // link appended to its last child.
                                    DocumentFormat.OpenXml.OpenXmlElement lastParagraph = oodoc.MainDocumentPart.Document.Body.Descendants<Paragraph>().LastOrDefault();

                                    if (lastParagraph == null)
                                    {
                                        lastParagraph = oodoc.MainDocumentPart.Document.Body.LastChild;
                                        lastParagraph.AppendChild(new Paragraph());
                                        lastParagraph.AppendChild(paragraph);
                                    }
                                    else
                                    {
                                        lastParagraph.InsertAfterSelf(paragraph);
                                    }

                                    // Saves and flushes so the flat OPC conversion below sees the
                                    // added hyperlink.
                                    oodoc.MainDocumentPart.Document.Save();
                                    oodoc.Package.Flush();
                                }

                                var flatOpcXmlWord = OpcHelper.OpcToFlatOpc(oodoc.Package);

                                using (var stringWriter = new StringWriter())
                                {
                                    flatOpcXmlWord.Save(stringWriter);
                                    var xml = stringWriter.ToString();

                                    // Collapses a range to the start of the mail editor and sets
                                    // its language. The generated content is inserted there
                                    // through a temporary bookmark, so it lands in front of
                                    // anything already in the editor.
                                    var range = wordDoc.Range();
                                    range.Collapse(WdCollapseDirection.wdCollapseStart);
                                    // set language from documentpart -> there can be language in documentparts
                                    range.LanguageID = JalneTro.Core.Helper.ComObjectHelper.ConvertLcids(documentPart.LCID);
                                    wordDoc.Bookmarks.Add("_tempBMMailModul", range).Range.InsertXML(xml);

                                    // Marks the document part as SavedDocument before it is stored
                                    // in the mail. This changes the same object the caller passed
                                    // in.
                                    if (documentPart != null)
                                    {
                                        documentPart.BindingMode = JalneTroDocumentModeEnum.SavedDocument;
                                        var docPart = XmlHelper.Serialize(documentPart);
                                        wordDoc.CustomXMLParts.Add(docPart);
                                    }

                                    if (contactsPart != null)
                                    {
                                        var contactsPartString = XmlHelper.Serialize(contactsPart);
                                        wordDoc.CustomXMLParts.Add(contactsPartString);
                                    }

                                    // Copies the formatting and image-definition parts from the
                                    // generated package when they are present.
                                    LoadDocumentPart(oodoc, wordDoc, "http://schema.jalnetro.com/JalneTroFormattingPart/1");
                                    LoadDocumentPart(oodoc, wordDoc, "http://schema.jalnetro.com/JalneTroImageDefinitionPart/1");
                                }

                                // set locale langauge in order to have a correct documentlanguage for pdfs
                                wordDoc.Content.LanguageID = JalneTro.Core.Helper.ComObjectHelper.ConvertLcids(documentPart.LCID);
                            }
                        }
                    }

                    // A blank subject keeps whatever subject the mail already has.
                    if (!string.IsNullOrWhiteSpace(subject))
                    {
                        mailItem.Subject = subject;
                    }

                    // A field is filled when the mail's own field is empty, or when fromDocument
                    // is set and the document list is non-empty. Example: the template pre-fills
                    // To and the document has "A;"; without fromDocument the template's To stays,
                    // with it To becomes "A;".
                    if (string.IsNullOrWhiteSpace(mailItem.To) || (useRecipientsFromDocument && !string.IsNullOrWhiteSpace(mailTo)))
                    {
                        mailItem.To = mailTo;
                    }

                    if (string.IsNullOrWhiteSpace(mailItem.CC) || (useRecipientsFromDocument && !string.IsNullOrWhiteSpace(mailCc)))
                    {
                        mailItem.CC = mailCc;
                    }

                    if (string.IsNullOrWhiteSpace(mailItem.BCC) || (useRecipientsFromDocument && !string.IsNullOrWhiteSpace(mailBcc)))
                    {
                        mailItem.BCC = mailBcc;
                    }

                    // Only an existing file is attached, by value. The link case passes null here,
                    // so nothing is attached.
                    if (!string.IsNullOrWhiteSpace(attachment) && File.Exists(attachment))
                    {
                        mailItem.Attachments.Add(attachment, OlAttachmentType.olByValue);
                    }
                }

                // Stop Waiting Dialog
                WaitDialogController.Stop(false, true);

                try
                {
                    // Brings the composed mail to the foreground; a failure is only traced.
                    inspector.Activate();
                    WindowHandleHelper.BringToFront(inspector);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Can't mail bring to front {0}", e.ToMessageStack());
                }
            }

            // Restores the default profile's signature and language after a rebuild above.
            if (mustResetSignature)
            {
                Trace.TraceInformation($"Signature revert back to default mail profile - LCID {defaultLcid} and OrgId {defaultProfile.OrganizationUnitId}");

                this.DistributeMailThemeAndBuildSignature(defaultLcid, new Profile(defaultProfile.Id, defaultProfile.OrganizationUnitId));
            }
        }

        private int GetLcid(IDocumentFunctionArgs arguments)
        {
            // Starts from the configured default document language and uses the document part's
            // LCID whenever that part exists.
            var lcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultDocumentLanguageLcid;

            var docDocumentPart = arguments.GetCxml<JalneTroDocumentPart>();

            if (docDocumentPart != null)
            {
                lcid = docDocumentPart.LCID;
            }

            return lcid;
        }

        /// <summary>
        /// Loads a document part, that is stored in an attached document template.
        /// </summary>
        /// <param name="oodoc">
        /// The oodoc.
        /// </param>
        /// <param name="word">
        /// The word.
        /// </param>
        /// <param name="partNs">
        /// Namespace of the part that shall be loaded.
        /// </param>
        private static void LoadDocumentPart(WordprocessingDocument oodoc, Document word, string partNs)
        {
            // Loads every custom XML part until one has a root element in exactly the requested
            // namespace. The first match's raw text is copied into the Word document, and a
            // missing part is skipped.
            var part = oodoc.MainDocumentPart.CustomXmlParts.FirstOrDefault(x => XDocument.Load(x.GetStream()).Root.Name.NamespaceName == partNs);
            if (part != null)
            {
                var reader = new StreamReader(part.GetStream());
                var xml = reader.ReadToEnd();
                word.CustomXMLParts.Add(xml);
            }
        }

        /// <summary>
        /// Extract a filename from the given xml file.
        /// </summary>
        /// <param name="selectedAttachmentType">
        /// The selectedAttachmentType.
        /// </param>
        /// <param name="fileExtension">
        /// The fileExtension.
        /// </param>
        /// <param name="recipientGroup">
        /// The group that will be extracted from the given xml file.
        /// </param>
        /// <param name="isFileSaved">
        /// Indicates if the file is already saved.
        /// </param>
        /// <param name="fileName">
        /// The fileName.
        /// </param>
        /// <param name="lcid">
        /// Determines the lcid to be used.
        /// </param>
        /// <param name="isDraftMode">
        /// Indicates if the Draft mode is activated.
        /// </param>
        /// <param name="xml">
        /// The xml content.
        /// </param>
        /// <returns>
        /// The file name of an attachment.
        /// </returns>
        public static string ExtractFileName(AttachmentItem selectedAttachmentType, string fileExtension, XElement recipientGroup, bool isFileSaved, string fileName, int lcid, bool isDraftMode, XDocument xml)
        {
            var result = string.Empty;
            if (selectedAttachmentType != null)
            {
                // Chooses the group's Attachment or Link element by the selected attachment type.
                // A null selection skips straight to the fallback name.
                if (selectedAttachmentType.Id == AttachmentItem.AttachmentType.ToString())
                {
                    // ".//" searches only within this group, so the group's own <Attachment>
                    // is used.
                    var attachmentNode = recipientGroup.XPathSelectElement(".//Attachment");

                    result = GetResultingString(attachmentNode, xml, isDraftMode, lcid, isFileSaved);
                }
                else if (selectedAttachmentType.Id == AttachmentItem.LinkType.ToString())
                {
                    var linkNode = recipientGroup.XPathSelectElement(".//Link");

                    result = GetResultingString(linkNode, xml, isDraftMode, lcid, isFileSaved);

                    // The Path child is chosen with the same saved or unsaved rule as the text.
                    // Path.Combine keeps the text alone when the text is already rooted. Example:
                    // Path "Out" and text "Offer" gives "Out\Offer".
                    var pathNode = GetCorrectNodeSavedOrNot(linkNode, "Path", isFileSaved);
                    if (pathNode != null)
                    {
                        result = Path.Combine(pathNode.Value, result);
                    }
                }
            }

            // A blank result falls back to the current file name. Example: fileName "Letter.docx"
            // with ".pdf" gives "Letter.pdf", while a computed "Offer_draft" gives
            // "Offer_draft.pdf".
            if (string.IsNullOrWhiteSpace(result))
            {
                result = Path.GetFileNameWithoutExtension(fileName) + fileExtension;
            }
            else
            {
                result = result + fileExtension;
            }

            return result;
        }

        private static string GetResultingString(XElement node, XDocument xml, bool isDraftMode, int lcid, bool isFileSaved)
        {
            var resultSoFar = string.Empty;

            // Picks the Text child matching the saved state, then adds the draft addition from the
            // same node when draft mode is on. Without a Text child, only the addition can
            // contribute.
            var textNode = GetCorrectNodeSavedOrNot(node, "Text", isFileSaved);

            if (textNode != null)
            {
                resultSoFar = GetStringFromTextNode(lcid, textNode, xml);
            }

            if (isDraftMode)
            {
                resultSoFar = AddDraftAddition(resultSoFar, node, lcid, xml);
            }

            return resultSoFar;
        }

        private static string AddPrefixOrSuffix(string resultSoFar, string addition, string type)
        {
            var result = resultSoFar;
            if (!string.IsNullOrEmpty(type))
            {
                // Only "prefix" and "suffix" change the text; a null, empty or other type returns
                // it unchanged. Example: "Offer" with suffix "_draft" gives "Offer_draft".
                switch (type)
                {
                    case "prefix":
                        result = addition + result;
                        break;
                    case "suffix":
                        result = result + addition;
                        break;
                }
            }

            return result;
        }

        public static XElement GetCorrectNodeSavedOrNot(XElement node, string nameOfNode, bool isFileSaved)
        {
            XElement returnNode = default;
            // "./" + name matches only direct children with that element name.
            var allNodes = node.XPathSelectElements("./" + nameOfNode).ToList();

            // When any candidate has a saved attribute, only one whose value is "true" or "false"
            // (matching isFileSaved) is chosen, and candidates without the attribute are ignored.
            // Example: Text saved="true" "A" and Text saved="false" "B" with isFileSaved false
            // gives "B". Without any saved attributes the first child wins.
            if (allNodes.Where(nod => nod.XPathSelectElement("(.)[@saved]") != null).Any())
            {
                returnNode = allNodes.Where(nod => nod.XPathSelectElement("(.)[@saved = '" + isFileSaved.ToString().ToLower() + "']") != null).FirstOrDefault();
            }
            else
            {
                returnNode = allNodes.FirstOrDefault();
            }

            return returnNode;
        }

        /// <summary>
        /// Extract a email subject from a given node.
        /// </summary>
        /// <param name="subjectNode">
        /// The subject.
        /// </param>
        /// <param name="xml">
        /// The xml.
        /// </param>
        /// <param name="isDraftMode">
        /// Determines if the draft mode is active.
        /// </param>
        /// <param name="lcid">
        /// For activating the given draft addition based on the soruce language.
        /// </param>
        /// <param name="isFileSaved">
        /// Determines if the file was saved previously. If so, conditions regarding this are fullfilled.
        /// </param>
        /// <returns>The mail subject.</returns>
        public static string GetSubject(XElement subjectNode, XDocument xml, bool isDraftMode, int lcid, bool isFileSaved)
        {
            var result = string.Empty;
            // A missing <Subject> node gives no binding and an empty subject.
            var subjectBinding = subjectNode?.XPathSelectElement("Binding");

            if (subjectBinding != null)
            {
                if (subjectNode != null)
                {
                    // A Binding child is evaluated as XPath against the document's flat OPC XML
                    // with the namespace manager, and the first match's text becomes the subject.
                    // An unresolved binding gives an empty string, and the draft addition is still
                    // applied. The saved state plays no part in this branch.
                    var subjectNode2 = xml.XPathSelectElement(subjectBinding.Value, XmlHelper.CreateNamespaceManager());
                    if (subjectNode2 != null)
                    {
                        result = subjectNode2.Value;
                    }

                    if (isDraftMode)
                    {
                        result = AddDraftAddition(result, subjectNode, lcid, xml);
                    }
                }
            }
            else if (subjectNode != null)
            {
                // Without a Binding child, the subject comes from the Subject element's Text
                // children and draft addition.
                result = GetResultingString(subjectNode, xml, isDraftMode, lcid, isFileSaved);
            }

            return result;
        }

        /// <summary>
        /// Return teststring with (optional) modificaton string.
        /// </summary>
        /// <param name="resultSoFar">
        /// The resultSoFar
        /// </param>
        /// <param name="node">
        /// The node containing the draft information.
        /// </param>
        /// <param name="lcid">
        /// Determines the language of the Draft Addition to return.
        /// </param>
        /// <param name="xml">
        /// The xml document to be processed.
        /// </param>
        /// <returns>
        /// The given string with an addition.
        /// </returns>
        private static string AddDraftAddition(string resultSoFar, XElement node, int lcid, XDocument xml)
        {
            var result = resultSoFar;
            // Only a direct DraftAddition child counts, and it needs a type attribute. Its text
            // can itself be bound or language-specific.
            var draftAdditionNode = node.XPathSelectElement("DraftAddition");
            if (draftAdditionNode != null)
            {
                var addition = GetStringFromTextNode(lcid, draftAdditionNode, xml);
                var type = draftAdditionNode.Attribute("type");

                if (type != null)
                {
                    result = AddPrefixOrSuffix(result, addition, type.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Return the string from several text sources.
        /// </summary>
        /// <param name="lcid">
        /// The lcid to be used.
        /// </param>
        /// <param name="node">
        /// The node for processing.
        /// </param>
        /// <param name="xml">
        /// The xml document to process.
        /// </param>
        /// <returns>
        /// The given string consisting of several text parts.
        /// </returns>
        private static string GetStringFromTextNode(int lcid, XElement node, XDocument xml)
        {
            var bindingName = "Binding";
            // The XPath is built from the number, so LCID 1033 gives "Language[@lcid = '1033']".
            var languageAttributeName = "Language[@lcid = '" + lcid + "']";
            var textName = "Language";

            var result = string.Empty;

            var bindingText = node.XPathSelectElement(bindingName);

            var languageAttribute = node.XPathSelectElement(languageAttributeName);

            var textWithoutAttribute = node.XPathSelectElement(textName) == null;

            // Binding wins over language texts. A binding that resolves to nothing gives an empty
            // string with no fallback. Without a binding, the Language element for this LCID is
            // used. The node's own text is used only when it has no Language children at all, so
            // other-language entries with no match give an empty string.
            if (bindingText != null)
            {
                var bindingInXml = xml.XPathSelectElement(bindingText.Value, XmlHelper.CreateNamespaceManager());

                if (bindingInXml != null)
                {
                    result = bindingInXml.Value;
                }
            }
            else
            {
                if (languageAttribute != null)
                {
                    result = languageAttribute.Value;
                }
                else if (textWithoutAttribute && !string.IsNullOrWhiteSpace(node.Value))
                {
                    result = node.Value;
                }
            }

            return result;
        }
    }
}
