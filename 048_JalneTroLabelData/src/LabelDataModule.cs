/*
 * Builds the label sheet data for Word label documents and opens a dialog for editing which
 * contacts go on which labels. Execute reads a command and the module configuration, then either
 * rebuilds the "Labels" section of the document custom XML part from the stored contacts or runs
 * EditLabels, which shows the label dialog. Each rebuild creates one node group per label
 * position, rows times columns, filled from the contact whose Labels list holds that index.
 * Choosing to generate a document starts a background STA thread that opens the selected published
 * label template and passes it the serialized contact list. The custom XML store is read at the
 * start of Execute and written back at its end.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Core.DialogService;
using JalneTro.Core.Repository;
using JalneTro.LabelData.Resources;
using JalneTro.LabelData.ViewModel;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.DocumentEngine.Connect;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using JalneTro.Shared;
using JalneTro.Core.JalneTroService;
using JalneTro.Extensions.AddressProvider;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.Core.Connect;
using DocumentFunction = JalneTro.Shared.Connect.DocumentFunction;

namespace JalneTro.LabelData
{
    /// <summary>
    /// Registers the class both as a Prism MEF module under ModuleName and as an IFunctionModule
    /// export.
    /// </summary>
    [ModuleExportAttribute(ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class LabelDataModule : BaseRecipientDocumentFunctionModule
    {
        /// <summary>
        /// Serves as the module name in the export attribute, as Name, and as the prefix of trace
        /// messages in Execute.
        /// </summary>
        private const string ModuleName = "LabelData";

        /// <summary>
        /// Filled by MEF. It shows the label dialog and is also handed to the dialog view model.
        /// </summary>
        [Import]
        private IDialogService dialogService;

        /// <summary>
        /// Filled by MEF. It looks up templates by id and supplies the current and default UI
        /// languages for template names.
        /// </summary>
        [Import]
        private IRepositoryProxy repositoryProxy;

        /// <summary>
        /// Fixed identity of this document function. ReadLabelTemplates searches each template's
        /// document functions for this Id to find that template's label configuration.
        /// </summary>
        public override Guid Id { get { return Guid.Parse("7AFC4712-52FD-4A2B-AAFD-B4669E195A4C"); } }

        public override string Name { get { return ModuleName; } }
        
        public override string DisplayName { get { return Resources.Resources.DisplayName; } }

        public override int FontAwesomeIcon { get { return 0xf1ea; } }

        public override string Description { get { return Resources.Resources.Description; } }

        public override string Version { get { return "1.0"; } }

        /// <summary>
        /// Meta templates this module is offered for. Only WordLabelTemplate causes labels to be
        /// built automatically in Execute.
        /// </summary>
        public override Guid[] MetaTemplateIds
        {
            get
            {
                return new[]
                {
                    WordStyleTemplate.ID,
                    WordLayoutTemplate.ID,
                    WordTemplate.ID,
                    WordVirtualTemplate.ID,
                    WordLabelTemplate.ID
                };
            }
        }

        public override string DefaultConfiguration
        {
            // Default configuration is read from an embedded XML resource in this assembly.
            get { return GetDefaultConfigurationFromResource("JalneTro.LabelData.Configuration.defaultconfig.xml"); }
        }

        /// <summary>
        /// Dispatches on the command from the creation context. Label building or the edit dialog
        /// runs only when the configuration loads with an OK result.
        /// </summary>
        public override ExecutionResult Execute(DocumentEngine.Pipeline.TemplatePipeline.CreationContext context, DocumentEngine.Pipeline.TemplatePipeline.ContentContainer content, string configuration)
        {
            // With no command, Execute returns OK right away and does not write the store back.
            var command = GetCommand(context);
            var executionResult = ExecutionResult.OK();
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return executionResult;
            }

            var pipelineStore = content.GetCurrentTemplateData<ICustomXmlStore>();
            var arguments = context.GetService<IDocumentFunctionArgs>();

            // MergeAndReturnValue folds the configuration load result into executionResult, so a
            // warning here makes the check below fail, and it returns the loaded Configuration.
            var dfConfiguration = executionResult.MergeAndReturnValue(CreateConfiguration(GetCurrentConfiguration(configuration)));
            
            // Anything other than OK, for example a warning from loading the configuration,
            // skips all commands, but the store is still written back below.
            if (executionResult.GetResultType(true) == ExecutionResultType.OK) // suppress further execution in case arguments can't be loaded
            {
                switch (command)
                {
                    case "InitialData":
                    {
                        // On a label template, existing contacts open the edit dialog. Without
                        // contacts, an empty grid is built directly, and BuildLabels' result, such
                        // as a missing-dimensions warning, is discarded.
                        if (arguments.MetaTemplateId == WordLabelTemplate.ID)
                        {
                            var contactsPart = pipelineStore.GetCustomXmlPart<JalneTroContactsPart>();
                            if (contactsPart?.Contacts?.Any() == true)
                                executionResult.Merge(EditLabels(pipelineStore, arguments, dfConfiguration));
                            else
                                BuildLabels(pipelineStore, dfConfiguration);
                        }
                        break;
                    }
                    // These commands silently rebuild the grid from the stored contacts, and only
                    // on label templates. Every other meta template is left unchanged.
                    case "SilentInitialData":
                    case "DesignData":
                    case "ChangeRecipientAddress":
                    case "ProfileData":
                    case "ChangeDocumentParameter":
                    {
                        if (arguments.MetaTemplateId == WordLabelTemplate.ID)
                            BuildLabels(pipelineStore, dfConfiguration);

                        break;
                    }
                    // Runs for any meta template. On a non-label template, the dialog offers the
                    // label templates listed in the configuration.
                    case "EditLabels":
                    {
                        executionResult += EditLabels(pipelineStore, arguments, dfConfiguration);
                        break;
                    }
                    default:
                    {
                        // Unknown commands are only traced and still count as OK.
                        Trace.WriteLine(string.Format(Name + ": Command '{0}' not handled", command));
                        break;
                    }
                }
            }

            // Written back on every path past the command check, including unhandled commands and
            // skipped execution.
            content.SetCurrentTemplateData<ICustomXmlStore>(pipelineStore);
            return executionResult;
        }

        /// <summary>
        /// Builds the list of selectable label templates, shows LabelDlgViewModel, and acts on the
        /// result. On OK, it either starts document creation on a new thread or, on a label
        /// template, refills the Labels section. The contacts part is saved in both cases, and a
        /// dialog that does not return true cancels the result.
        /// </summary>
        private ExecutionResult EditLabels(ICustomXmlStore customXmlStore, IDocumentFunctionArgs arguments, Configuration configuration)
        {
            ExecutionResult executionResult = ExecutionResult.OK();
            var isLabelTemplate = arguments.MetaTemplateId == WordLabelTemplate.ID;
            // A store without a contacts part gets a new empty part, so the dialog can start with
            // no contacts and the part is created when saved.
            var contactsPart = customXmlStore.GetCustomXmlPart<JalneTroContactsPart>() ?? new JalneTroContactsPart();
            var documentPart = customXmlStore.GetCustomXmlPart<JalneTroDocumentPart>();
            // Makes Sections usable before the Profile lookup below.
            documentPart.CreateSections();

            List<LabelTemplateItem> selectableLabelTemplates;
            bool isLayoutEditableTemplate;

            // On a label template, the only choice is the current template with the configuration
            // already loaded, and its layout cannot be changed in the dialog.
            if (isLabelTemplate)
            {
                isLayoutEditableTemplate = false;
                Core.JalneTroService.Template template = repositoryProxy.GetTemplate(arguments.TemplateId, CreationMode.Specific);
                if (template == null)
                {
                    var errorMessage = string.Format("Template with template id {0} not found.", arguments.TemplateId);
                    // Returns a warning without showing the dialog when the current template
                    // cannot be found.
                    return executionResult.AddWarning(errorMessage, errorMessage);
                }

                selectableLabelTemplates = new List<LabelTemplateItem>
                {
                    new LabelTemplateItem
                    {
                        Id = arguments.TemplateId.TemplateId.Value,
                        Name = template.GetName(),
                        Configuration = configuration
                    }
                };
            }
            else
            {
                isLayoutEditableTemplate = true;
                // Other templates offer the label templates configured under LabelDialog. The
                // result can be null when that element is absent.
                selectableLabelTemplates = ReadLabelTemplates(configuration, executionResult, documentPart.LCID);
            }

            // The Profile section's data nodes are copied into each label by CreateDataNodes.
            var profileSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Profile");
            if (profileSection == null)
            {
                documentPart.Sections.Add(new CustomContentSection());
                profileSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Profile");
            }

            // The final argument puts the dialog in design mode when the document is bound in
            // EditTemplate mode.
            var dlgViewModel = new LabelDlgViewModel(dialogService,
                contactsPart.Contacts,
                selectableLabelTemplates,
                documentPart.LCID,
                GetSalutationsConfiguration(configuration),
                GetShippingMethodsConfiguration(configuration),
                profileSection,
                isLayoutEditableTemplate,
                documentPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate);

            // ShowDialog returns a nullable bool, and only an explicit true counts as
            // confirmation. False or null cancels.
            var dialogResult = dialogService.ShowDialog(dlgViewModel, arguments.WindowHandle);
            
            if (dialogResult == true)
            {
                // GenerateDocument means a new document is created from the chosen published label
                // template, instead of changing the current one.
                if (dlgViewModel.GenerateDocument)
                {
                    var template = repositoryProxy.GetTemplate(TemplateIds.Published(dlgViewModel.SelectedLabelTemplate.Id), CreationMode.Published);
                    if (template != null)
                    {
                        // The thread closure captures contactsPart, so the contacts are serialized
                        // as they stand when the thread runs.
                        var thread = new Thread(() =>
                        {
                            Trace.TraceInformation("LabelDataModule: Starting new thread to open label template '{0}'", template.GetName());
                            var serializableContactList = new ContactList
                            {
                                ContactItems = contactsPart.Contacts
                            };
                            // The contact list is serialized to a string and parsed back, so it
                            // can be nested as an element under the document function's Arguments.
                            var contactListElement = XElement.Parse(XmlHelper.Serialize(serializableContactList));
                            var dfArgs = new XElement(XName.Get("Arguments", ""));
                            dfArgs.Add(contactListElement);

                            try
                            {
                                // RunSync blocks only this worker thread until the connect
                                // completes. Any exception is caught and traced below, so the
                                // caller never sees it.
                                AsyncHelpers.RunSync(() => 
                                    new ClientSideConnectExecuter(repositoryProxy, arguments.WindowHandle, null)
                                        .HandleSingleConnectAsync(
                                            null, 
                                            false, 
                                            false,
                                            new ClientSideConnectCommander(),
                                            new JalneTroConnectAnalyser.ConnectAnalysis
                                            {
                                                Action = JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.CreateNewDocument,
                                                Connect = new JalneTroConnect
                                                {
                                                    Arguments = new JalneTro.Shared.Connect.Arguments
                                                    { 
                                                        TemplateId = template.TemplateId,
                                                        LanguageLcid = arguments.DocumentLanguageId,
                                                        ProfileId = arguments.Profile.ProfileId.ToString()
                                                    },
                                                    Commands = CommonCommands.UiDefaultCommands().Append(new Command("Silent", new Dictionary<string, string>())).ToList(),
                                                    DocumentFunctions = new List<DocumentFunction>
                                                    {
                                                        new DocumentFunction
                                                        {
                                                            // The document function with this fixed Id receives
                                                            // dfArgs, the contact list, with its ShowDialog
                                                            // setting forced to false, and the Silent command is
                                                            // appended to the defaults.
                                                            Id = Guid.Parse("b9e8ec94-bec0-418a-b985-c565ac3bec23"),
                                                            Settings = new List<SettingValue>
                                                            {
                                                                new SettingValue { Key = "ShowDialog", Value = "false" }
                                                            },
                                                            Arguments = dfArgs
                                                        }
                                                    }
                                                }
                                            }));
                            }
                            catch (Exception ex)
                            {
                                Trace.TraceError("LabelDataModule: Opening label template failed: {0}", ex);
                            }
                        });
                        // The worker thread uses a single-threaded apartment, as UI and COM work
                        // on that thread requires. As a background thread, it does not keep the
                        // process alive.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
                else if (isLabelTemplate)
                {
                    // On a label template, labels are rebuilt in place with the configuration of
                    // the template chosen in the dialog.
                    FillLabelsSection(contactsPart, documentPart, "GetInitialData", dlgViewModel.SelectedLabelTemplate.Configuration);
                    documentPart.CreateContent();
                    customXmlStore.UpdateOrCreateCustomXmlPart(documentPart);
                }

                // Runs for both confirmed branches, so edited contact-to-label assignments persist
                // even when a new document is generated.
                customXmlStore.UpdateOrCreateCustomXmlPart(contactsPart);
            }
            else
            {
                // Cancels when the dialog returns false or null. Nothing is saved in that case.
                executionResult.Cancel();
            }

            return executionResult;
        }

        /// <summary>
        /// Resolves every Template element with a parseable id under LabelDialog to a published
        /// template. Templates that are missing, that lack the document language, or that lack this
        /// module's document function each add a warning and are left out. Elements with an invalid
        /// id are skipped without a warning.
        /// </summary>
        private List<LabelTemplateItem> ReadLabelTemplates(Configuration configuration, ExecutionResult executionResult, int documentLcid)
        {
            var dialogConfiguration = GetDialogConfiguration(configuration);
            if (dialogConfiguration == null)
                return null;

            var result = new List<LabelTemplateItem>();
            var templateIds = dialogConfiguration.Descendants("Template").Where(x =>
            {
                Guid id;
                // Filtering on TryParse first means the Guid cast in Select cannot fail.
                return Guid.TryParse((string)x.Attribute("id"), out id);
            }).Select(x => (Guid)x.Attribute("id"));
            foreach (var templateId in templateIds)
            {
                Core.JalneTroService.Template template = repositoryProxy.GetTemplate(TemplateIds.Published(templateId), CreationMode.Published);
                if (template == null)
                {
                    var message = string.Format("Template not found {0}", templateId);
                    executionResult.AddWarning(message, message);
                }
                else if (!template.SupportedLanguages.Contains(documentLcid))
                {
                    var message = string.Format("Template {0} does not support document language {1}.", templateId, documentLcid);
                    executionResult.AddWarning(message, message);
                }
                else
                {
                    var labelTemplate = new LabelTemplateItem
                    {
                        Id = templateId,
                        Name = template.GetNameByLcid(repositoryProxy.GetUILanguage().LCID, repositoryProxy.GetDefaultUiLanguage().LCID)
                    };
                    // Finds this module's own entry in the label template, whose configuration
                    // holds that template's dimensions and layout. SingleOrDefault throws if the
                    // Id appears more than once.
                    Core.JalneTroService.TemplateDocumentFunction labelDocumentFunction = template.DocumentFunctions.SingleOrDefault(x => x.DocumentFunctionId == Id);
                    if (labelDocumentFunction == null)
                    {
                        var message = string.Format("Documentfunction not found {0}", Id);
                        executionResult.AddWarning(message, message);
                    }
                    else
                    {
                        // Loads the configuration stored on that template's label function, not
                        // the current document's configuration, and merges its load result into
                        // the shared warnings.
                        var createConfiguration = CreateConfiguration(GetCurrentConfiguration(labelDocumentFunction.Configuration));
                        executionResult.Merge(createConfiguration);
                        labelTemplate.Configuration = createConfiguration.Value;
                        result.Add(labelTemplate);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the Labels section from the stored contacts. It stops with a warning before
        /// touching the store when the configuration yields no rows and columns.
        /// </summary>
        private ExecutionResult BuildLabels(ICustomXmlStore pipelineStore, Configuration configuration)
        {
            ExecutionResult executionResult = ExecutionResult.OK();
            if (GetDimensions(configuration) == null)
            {
                executionResult.AddWarning("Missing dimenstions", "Missing dimenstions", null);
                return executionResult;
            }
            var documentPart = pipelineStore.GetCustomXmlPart<JalneTroDocumentPart>();
            documentPart.CreateSections();

            var contactsPart = pipelineStore.GetCustomXmlPart<JalneTroContactsPart>();
            // contactsPart may be null. FillLabelsSection then builds every label as an empty
            // contact.
            executionResult = executionResult + FillLabelsSection(contactsPart, documentPart, "GetInitialData", configuration);
            documentPart.CreateContent();
            pipelineStore.UpdateOrCreateCustomXmlPart(documentPart);
            return executionResult;
        }

        /// <summary>
        /// Sets each contact's LabelPreview by building that contact's label nodes and joining, in
        /// the order of the Preview element's DataNode entries, the trimmed non-blank text of each
        /// matching TextNode, one per line. For example, entries A and B with texts " Jo " and ""
        /// give "Jo\n". An empty result, or a contact whose conversion fails, gives null.
        /// </summary>
        internal static void InitializeLabelPreviews(
            IEnumerable<ContactItem> contacts,
            Configuration configuration,
            int lcId,
            CustomContentSection profileSection,
            bool isDesignMode = false)
        {
            if (contacts == null)
                return;

            var converterContact = new ContactListToCustomXmlPartConverter(
                GetSalutationsConfiguration(configuration),
                GetLetterSalutationsConfiguration(configuration),
                GetGreetingFormulasConfiguration(configuration));

            var converterContactLabel = new AddressBlockGenerator();
            // Unlike FillLabelsSection, the command and prefix are empty here, and placeholders in
            // addresses follow isDesignMode.
            var missingContactParameter = new Dictionary<string, object> { { "Cmd", "" }, { "LCID", lcId }, { "Prefix", "" } };
            var missingAdressParameter = new Dictionary<string, object> { { "InsertPlaceholders", isDesignMode }, { "LCID", lcId } };

            var templateConfiguration = GetTemplateConfiguration(configuration);
            var xelPreview = templateConfiguration?.Descendants("Preview").FirstOrDefault();

            foreach (var contact in contacts)
            {
                // Passes false for design mode, so profile nodes are cloned for real contacts and
                // created fresh only for null contacts.
                var previewSection = CreateDataNodes(contact, missingContactParameter, missingAdressParameter, 
                    converterContact, converterContactLabel, false, templateConfiguration, profileSection);
                if (previewSection == null)
                {
                    contact.LabelPreview = null;
                    continue;
                }
                
                var labelPreview = "";

                if (xelPreview != null)
                {
                    foreach (var node in xelPreview.Descendants("DataNode"))
                    {
                        // Matches by id among the preview nodes. Nodes that are not TextNode are
                        // skipped through the as cast.
                        var dataNode = previewSection.DataNodes.SingleOrDefault(x => x.Id == (string)node.Attribute("id")) as TextNode;

                        if (dataNode != null && !string.IsNullOrWhiteSpace(dataNode.Text))
                            labelPreview += dataNode.Text.Trim() + "\n";
                    }
                }

                contact.LabelPreview = string.IsNullOrWhiteSpace(labelPreview) ? null : labelPreview;
            }
        }

        /// <summary>
        /// Replaces the Labels section of documentPart with one node group per label position. If
        /// no dimensions are found, an empty Labels section is added.
        /// </summary>
        private static ExecutionResult FillLabelsSection(JalneTroContactsPart contactsPart, JalneTroDocumentPart documentPart, string command, Configuration configuration)
        {
            if (documentPart == null)
                return ExecutionResult.OK().AddWarning("Missing document part.", "Missing document part.");

            documentPart.CreateSections();

            // Removing the old section first keeps exactly one Labels section after the Add at the
            // end.
            var labelSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Labels");
            if (labelSection != null)
                documentPart.Sections.Remove(labelSection);

            labelSection = new CustomContentSection { Name = "Labels" };

            var profileSection = documentPart.Sections.FirstOrDefault(s => s.Name == "Profile");

            var converterContact = new ContactListToCustomXmlPartConverter(
                GetSalutationsConfiguration(configuration),
                GetLetterSalutationsConfiguration(configuration), 
                GetGreetingFormulasConfiguration(configuration));

            var converterContactLabel = new AddressBlockGenerator();
            // InsertPlaceholders is true only in EditTemplate binding mode, so template design
            // shows placeholders where contact data is absent.
            var missingContactParameter = new Dictionary<string, object> { { "Cmd", command }, { "LCID", documentPart.LCID }, { "Prefix", "" }, { "InsertPlaceholders", documentPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate } };
            var missingAdressParameter = new Dictionary<string, object> { { "InsertPlaceholders", documentPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate }, { "LCID", documentPart.LCID } };

            var dimensions = GetDimensions(configuration);
            if (dimensions != null)
            {
                var templateConfiguration = GetTemplateConfiguration(configuration);
                // Item1 is rows and Item2 is columns. A grid of 3 rows and 2 columns produces
                // groups for label numbers 0 to 5.
                for (var labelNumber = 0; labelNumber < dimensions.Item1 * dimensions.Item2; labelNumber++)
                {
                    ContactItem contact = null;
                    if (contactsPart != null)
                        contact = contactsPart.Contacts.SingleOrDefault(x => x.Labels.Contains(labelNumber));
                    labelSection.DataNodeGroups.Add(CreateNodeGroup(
                        contact,
                        labelNumber,
                        converterContact,
                        converterContactLabel,
                        missingContactParameter,
                        missingAdressParameter,
                        templateConfiguration,
                        documentPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate,
                        profileSection));
                }
            }

            // The new section goes to the end of Sections, after any Profile or other sections.
            documentPart.Sections.Add(labelSection);
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Wraps one label's data nodes in a group whose Id is "Label_" plus the label number.
        /// </summary>
        private static CustomDataNodeGroup CreateNodeGroup(ContactItem contact,
            int labelNumber,
            ContactListToCustomXmlPartConverter converterContact, 
            AddressBlockGenerator converterContactLabel, 
            Dictionary<string, object> contactParameters, 
            Dictionary<string, object> adressParameters,
            XElement templateConfiguration,
            bool isDesignMode,
            CustomContentSection profileSection = null)
        {
            var nodeGroup = new CustomDataNodeGroup { Id = "Label_" + labelNumber };

            var section = CreateDataNodes(contact, contactParameters, adressParameters, converterContact, converterContactLabel, isDesignMode, templateConfiguration, profileSection);
            if (section != null)
                nodeGroup.DataNodes.AddRange(section.DataNodes);

            // Prefixes every node id with its group id, so label 3's address node becomes
            // "Label_3.Person.Anschrift" and ids stay unique across the sheet.
            nodeGroup.DataNodes.ForEach(x => { x.Id = "Label_" + labelNumber + "." + x.Id; });

            return nodeGroup;
        }

        /// <summary>
        /// Produces one label's nodes in this order: the converted contact fields, the address
        /// block under "Person.Anschrift", the profile nodes, then whatever the Init script writes
        /// to a Scripting section. Returns null if the converter does not yield a
        /// CustomContentSection.
        /// </summary>
        private static CustomContentSection CreateDataNodes(ContactItem contact,
            Dictionary<string, object> contactParameters,
            Dictionary<string, object> addressParameters,
            ContactListToCustomXmlPartConverter converterContact,
            AddressBlockGenerator converterContactLabel,
            bool isDesignMode,
            XElement templateConfiguration,
            CustomContentSection profileSection = null)
        {
            var contactList = new ContactList();
            // A missing contact is replaced by an empty ContactItem, so empty labels still carry
            // the same node ids as filled ones.
            contactList.ContactItems.Add(contact ?? new ContactItem());
            var contactSection = converterContact.Convert(contactList, typeof(CustomContentSection), contactParameters, null) as CustomContentSection;
            if (contactSection == null)
                return null;

            var dataNodes = contactSection.DataNodes;

            dataNodes.Add(new TextNode
            {
                Id = "Person.Anschrift",
                Label = Resources.Resources.LabelDataModuleSalutation,
                Text = converterContactLabel.GenerateAddressBlock(contact ?? new ContactItem(), addressParameters)
            });

            if (profileSection != null)
            {
                // Profile nodes are cloned for real contacts. Without a contact, CreateNew builds
                // fresh nodes instead. Either way, the profile section's own nodes are never added
                // to a label.
                profileSection.DataNodes.ForEach(x => contactSection.DataNodes.Add(
                    contact == null ? x.CreateNew(isDesignMode) : (CustomDataNode)x.Clone()));
            }

            // A throwaway document part holds the section while the Init script runs, and only the
            // Scripting section's nodes are copied back.
            var documentPart = new JalneTroDocumentPart();
            contactSection.Name = "Labels";

            documentPart.Sections.Add(contactSection);
            BaseDocumentFunctionModule.ProceedScript(documentPart, "Init", templateConfiguration);
            var section = documentPart.Sections.SingleOrDefault(x => x.Name == "Scripting");
            if (section != null)
                contactSection.DataNodes.AddRange(section.DataNodes);

            return contactSection;
        }

        /// <summary>
        /// Returns a (rows, columns) tuple read from the first Columns and Rows elements under
        /// LabelTemplate. It returns null when the template element is missing, either value is
        /// missing or not an integer, or either is zero. For example, Rows 7 and Columns 3 give (7,
        /// 3).
        /// </summary>
        internal static Tuple<int, int> GetDimensions(Configuration configuration)
        {
            XElement templateConfiguration = GetTemplateConfiguration(configuration);
            if (templateConfiguration == null)
                return null;

            var xelColumns = templateConfiguration.Descendants("Columns").FirstOrDefault();
            int columns;
            if (xelColumns == null || !int.TryParse(xelColumns.Value, out columns))
            {
                Trace.TraceError("Missing columns element in label configuration");
                return null;
            }

            var xelRows = templateConfiguration.Descendants("Rows").FirstOrDefault();
            int rows;
            if (xelRows == null || !int.TryParse(xelRows.Value, out rows))
            {
                Trace.TraceError("Missing rows element in label configuration");
                return null;
            }

            if (columns == 0 || rows == 0)
                return null;

            return new Tuple<int, int>(rows, columns);
        }

        private static XElement GetTemplateConfiguration(Configuration configuration)
        {
            // Takes the first LabelTemplate element at any depth of the configuration XML. A null
            // configuration gives null.
            return configuration?.Xml.Descendants("LabelTemplate").FirstOrDefault();
        }

        private static XElement GetDialogConfiguration(Configuration configuration)
        {
            // Takes the first LabelDialog element at any depth. A null configuration gives null.
            return configuration?.Xml.Descendants("LabelDialog").FirstOrDefault();
        }
    }
}
