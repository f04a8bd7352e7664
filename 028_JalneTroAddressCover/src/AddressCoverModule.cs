/*
 * Builds address cover pages in Word documents from the document's contact list, and lets the user
 * pick contacts to start a new cover document from another template. Execute reads the command and
 * parses the configuration. For documents made from the address cover meta-template, it runs
 * BuildCovers. BuildCovers clones the template page once per contact, rewrites the Cover_N XPath
 * bindings and rebuilds a "Covers" section that holds one node group per page. CreateDataNodes is
 * shared by cover building and label previews: it turns one contact into data nodes, adds an
 * address block node and appends the nodes made by the "Init" script. EditAddressCover shows a
 * dialog and, when the user confirms, starts a background thread that creates the new document
 * with the selected contacts as arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.AddressCover.Resources;
using JalneTro.AddressCover.ViewModel;
using JalneTro.Core.Connect;
using JalneTro.Core.DialogService;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Connect;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;
using DataBinding = DocumentFormat.OpenXml.Wordprocessing.DataBinding;
using Exception = System.Exception;
using Configuration = JalneTro.Shared.DocumentFunction.Configuration;
using DocumentFunction = JalneTro.Shared.Connect.DocumentFunction;

namespace JalneTro.AddressCover
{
    /// <summary>
    /// Exported both as a Prism module and as an IFunctionModule, so MEF finds it among the
    /// function modules.
    /// </summary>
    [ModuleExport("AddressCover", typeof(IFunctionModule)), Export(typeof(IFunctionModule))]
    public class AddressCoverModule : BaseRecipientDocumentFunctionModule
    {
        #region private  members
        /// <summary>
        /// Same text as the literal in the ModuleExport attribute; the Name property returns it.
        /// </summary>
        private const string ModuleName = "AddressCover";

        /// <summary>
        /// Set by MEF during composition and null before that. ReadAddressCoverTemplates and
        /// EditAddressCover use it for template lookups, and it is also handed to the dialog view
        /// model and the connect executer.
        /// </summary>
        [Import]
        private IRepositoryProxy repositoryProxy;

        [Import]
        private IDialogService dialogService;

        #endregion

        #region public members

        /// <summary>
        /// ReadAddressCoverTemplates compares each template's DocumentFunctionId with this value to
        /// find this function's configuration on that template.
        /// </summary>
        public override Guid Id => Guid.Parse("084DD611-7B3C-41C3-BE57-67F2EE5FE495");

        public override int FontAwesomeIcon => 0xF003;

        public override string Name => ModuleName;

        public override string DisplayName => Resources.Resources.DisplayName;

        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";

        /// <summary>
        /// Execute builds covers only when the source meta-template is WordAddressCoverTemplate.
        /// For the other listed meta-templates, only EditAddressCover does any work.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[] {
            WordStyleTemplate.ID, WordLayoutTemplate.ID, WordTemplate.ID, WordVirtualTemplate.ID, WordAddressCoverTemplate.ID
        };

        public override string DefaultConfiguration
        {
            // Expression-bodied getter, so the embedded resource is read again through the base
            // helper on every access.
            get => GetDefaultConfigurationFromResource("JalneTro.AddressCover.Configuration.defaultconfig.xml");
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns OK and leaves the content untouched when there is no command. Configuration
        /// problems are merged into the result, and then no command runs and the data is not
        /// written back.
        /// </summary>
        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
        {
            var result = ExecutionResult.OK();

            var command = GetCommand(context);
            if (command == null)
            {
                Trace.TraceWarning($"{Name}: Missing command");
                return result;
            }

            var data = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);

            var cfg = CreateConfiguration(GetCurrentConfiguration(configuration));
            // Merging passes the parser's warnings and errors on to the caller before the OK check
            // below decides whether any command runs.
            result.Merge(cfg, "");

            if (cfg.GetResultType(true) == ExecutionResultType.OK)
            {
                switch (command)
                {
                    case "InitialData":
                    case "SilentInitialData":
                        // Covers are built only in documents made from the address cover
                        // meta-template; the command is ignored for other templates.
                        if (context.SourceTemplate.MetaTemplate.Id == WordAddressCoverTemplate.ID.ToString())
                        {
                            BuildCovers(data.Document, cfg.Value);
                        }
                        break;
                    case "DesignData":
                        if (context.SourceTemplate.MetaTemplate.Id == WordAddressCoverTemplate.ID.ToString())
                        {
                            BuildCovers(data.Document, cfg.Value);
                        }
                        break;
                    case "EditAddressCover":
                        // The context must be a ServiceContainer, or the cast throws
                        // InvalidCastException. The merged result carries Cancelled whenever the
                        // dialog was confirmed.
                        result.Merge(EditAddressCover(data.Document, ((ServiceContainer)context).GetService<IDocumentFunctionArgs>(), cfg.Value));
                        break;
                    // special command for updating covers when address data was changed
                    case "ChangeRecipientAddress":
                        if (context.SourceTemplate.MetaTemplate.Id == WordAddressCoverTemplate.ID.ToString())
                        {
                            BuildCovers(data.Document, cfg.Value);
                        }
                        break;
                    default:
                        Trace.WriteLine($"{Name}: Command '{command}' not handled");
                        break;
                }

                // Writes the container back for every command, including unhandled ones, once the
                // configuration was OK.
                content.SetCurrentTemplateData(data);
            }

            return result;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Sets each contact's LabelPreview from the text nodes listed under RecipientPreview in
        /// the template configuration. A null list does nothing. A contact whose conversion yields
        /// no section, or whose listed nodes are all blank, gets null. Example: preview ids A and
        /// B, where A has text "  Main St 1 " and B is empty, gives "Main St 1\n".
        /// </summary>
        internal static void InitializeLabelPreviews(IEnumerable<ContactItem> contacts, Configuration configuration, int lcId, bool isDesignMode = false)
        {
            if (contacts == null)
            {
                return;
            }

            var converterContact = new ContactListToCustomXmlPartConverter(
                GetSalutationsConfiguration(configuration),
                GetLetterSalutationsConfiguration(configuration),
                GetGreetingFormulasConfiguration(configuration));

            var converterContactLabel = new AddressBlockGenerator();

            // Cmd and Prefix stay empty here. The same dictionaries are reused for every contact
            // in the loop.
            var contactParameters = new Dictionary<string, object>
            {
                {"Cmd", ""},
                {"LCID", lcId},
                {"Prefix", ""},
            };
            // In design mode the address block is generated with placeholders instead of leaving
            // fields blank.
            var adressParameters = new Dictionary<string, object>
            {
                {"InsertPlaceholders", isDesignMode},
                {"LCID", lcId},
            };

            foreach (var contact in contacts)
            {
                // Read again on each pass, but the result is the same element every time.
                var templateConfiguration = GetTemplateConfiguration(configuration);
                var section = CreateDataNodes(contact, contactParameters, adressParameters, converterContact, converterContactLabel, templateConfiguration);

                if (section == null)
                {
                    contact.LabelPreview = null;
                    continue;
                }

                var labelPreview = "";
                var previewConfiguration = templateConfiguration?.Descendants("RecipientPreview").FirstOrDefault();

                if (previewConfiguration != null)
                {
                    foreach (var node in previewConfiguration.Descendants("DataNode"))
                    {
                        // Preview lines follow the order of the RecipientPreview DataNode
                        // elements. SingleOrDefault throws if two section nodes share an id. Only
                        // text nodes with non-blank text contribute, and each is trimmed and ends
                        // with a newline.
                        if (section.DataNodes.SingleOrDefault(x => x.Id == (string) node.Attribute("id")) is TextNode textNode && !string.IsNullOrWhiteSpace(textNode.Text))
                        {
                            labelPreview += textNode.Text.Trim() + "\n";
                        }
                    }
                }

                contact.LabelPreview = string.IsNullOrWhiteSpace(labelPreview) ? null : labelPreview;
            }
        }

        /// <summary>
        /// Ensures one cover page per contact when there are several contacts and the document is
        /// not in EditTemplate mode. It then rebuilds the Covers section and stores the document
        /// part back in the package.
        /// </summary>
        private void BuildCovers(WordprocessingDocument document, Configuration configuration)
        {
            var documentPart = document.GetCxml<JalneTroDocumentPart>();
            documentPart.CreateSections();

            var contactsPart = document.GetCxml<JalneTroContactsPart>();
            if (contactsPart?.Contacts.Count > 1 && documentPart.BindingMode != JalneTroDocumentModeEnum.EditTemplate)
            {
                // Pages are cloned only when no Covers section exists yet, so a repeated run such
                // as ChangeRecipientAddress does not multiply pages. In that case
                // FillCoversSection takes the page count from the existing groups.
                if (documentPart.Sections.All(x => x.Name != "Covers"))
                {
                    GenerateCoverPages(document, contactsPart.Contacts.Count);
                }
            }

            // "GetInitialData" becomes the Cmd parameter of the contact converter.
            FillCoversSection(contactsPart, documentPart, "GetInitialData", configuration);

            // Without UpdateCxml the rebuilt sections stay in memory and never reach the document
            // package.
            documentPart.CreateContent();
            document.UpdateCxml(documentPart);
        }

        private void GenerateCoverPages(WordprocessingDocument doc, int numberOfPages)
        {
            // The callback runs for each cloned page and points that page's bindings at its own
            // cover group.
            TemplateHelper.CloneTemplatePage(doc, numberOfPages, (section, page) =>
            {
                // replace the number in the xpath expression of the old into the new(cloned) objects.
                foreach (var dataBinding in section.Items.SelectMany(item => item.Descendants<DataBinding>()))
                {
                    if (dataBinding.XPath.HasValue && dataBinding.XPath.Value.Contains("@id='Cover"))
                    {
                        // Only the "Cover_<digits>." prefix changes. Example: a binding holding
                        // "@id='Cover_0.Person.Anschrift'" and a page value of 2 becomes
                        // "@id='Cover_2.Person.Anschrift'", which matches the ids that
                        // CreateNodeGroup gives cover 2.
                        dataBinding.XPath.Value = new Regex(@"Cover_\d+\.").Replace(dataBinding.XPath.Value, $"Cover_{page}.");
                    }
                }
            });

            DocumentEngine.Documents.Word.WordProcessing.UpdateIds(doc, 1);

            doc.MainDocumentPart.Document.Save();

            doc.MainDocumentPart.Document.Save();
        }

        /// <summary>
        /// Replaces the Covers section. The page count is the group count of an existing Covers
        /// section, otherwise the contact count, otherwise 1. Example: an existing section with 3
        /// groups and 2 contacts gives 3 groups; the third is built from an empty ContactItem. A
        /// null document part does nothing.
        /// </summary>
        private static void FillCoversSection(JalneTroContactsPart contactsPart, JalneTroDocumentPart documentPart, string command, Configuration configuration)
        {
            if (documentPart == null)
            {
                return;
            }

            var numberOfPages = 1;
            documentPart.CreateSections();

            var section = documentPart.Sections.FirstOrDefault(s => s.Name == "Covers");
            if (section != null)
            {
                numberOfPages = section.DataNodeGroups.Count;
                // Removing the old section before the rebuilt one is added leaves exactly one
                // section named Covers.
                documentPart.Sections.Remove(section);
            }
            else if (contactsPart != null && contactsPart.Contacts.Count > 0)
            {
                numberOfPages = contactsPart.Contacts.Count;
            }

            section = new CustomContentSection {Name = "Covers"};

            var converterContact = new ContactListToCustomXmlPartConverter(
                GetSalutationsConfiguration(configuration),
                GetLetterSalutationsConfiguration(configuration),
                GetGreetingFormulasConfiguration(configuration));

            var converterContactLabel = new AddressBlockGenerator();

            // Placeholders are on for covers, unlike label previews outside design mode. Both
            // dictionaries are shared by every page.
            var contactParameters = new Dictionary<string, object>
            {
                {"Cmd", command},
                {"LCID", documentPart.LCID},
                {"Prefix", ""},
                {"InsertPlaceholders", true},
            };
            var adressParameters = new Dictionary<string, object>
            {
                {"InsertPlaceholders", true},
                {"LCID", documentPart.LCID},
            };

            var templateConfiguration = GetTemplateConfiguration(configuration);
            for (var pos = 0; pos < numberOfPages; pos++)
            {
                // Pages beyond the contact list still get nodes, built from a blank contact.
                var contact = contactsPart != null && pos < contactsPart.Contacts.Count ? contactsPart.Contacts[pos] : new ContactItem();

                section.DataNodeGroups.Add(CreateNodeGroup(contact, pos, converterContact, converterContactLabel, contactParameters, adressParameters, templateConfiguration));
            }

            documentPart.Sections.Add(section);
        }

        /// <summary>
        /// Gives the group the id Cover_{n} and prefixes every node id the same way. Example: node
        /// "Person.Anschrift" on cover 1 becomes "Cover_1.Person.Anschrift", the form that the
        /// XPath rewrite in GenerateCoverPages expects. If conversion yields no section, the group
        /// stays empty.
        /// </summary>
        private static CustomDataNodeGroup CreateNodeGroup(
            ContactItem contact,
            int coverNumber,
            ContactListToCustomXmlPartConverter converterContact,
            AddressBlockGenerator converterContactLabel,
            Dictionary<string, object> contactParameters,
            Dictionary<string, object> adressParameters,
            XElement templateConfiguration
            )
        {
            var group = new CustomDataNodeGroup
            {
                Id = $"Cover_{coverNumber}"
            };

            var section = CreateDataNodes(contact, contactParameters, adressParameters, converterContact, converterContactLabel, templateConfiguration);

            if (section != null)
            {
                group.DataNodes.AddRange(section.DataNodes);
            }

            // This renames the node objects taken from the converted section in place.
            group.DataNodes.ForEach(x => x.Id = $"Cover_{coverNumber}.{x.Id}");

            return group;
        }

        /// <summary>
        /// Needs both the contacts part and the document part in the document. The dialog is modal.
        /// After confirmation, document creation runs on its own thread and the method returns
        /// Cancelled without waiting. If the user cancels, the result holds only the warnings from
        /// reading the templates.
        /// </summary>
        private ExecutionResult EditAddressCover(WordprocessingDocument doc, IDocumentFunctionArgs arguments, Configuration configuration)
        {
            var result = ExecutionResult.OK();

            var contactsPart = doc.GetCxml<JalneTroContactsPart>();
            var documentPart = doc.GetCxml<JalneTroDocumentPart>();

            // Null when the configuration has no AddressCoverDialog element; that value goes
            // straight to the view model.
            var documentTemplates = ReadAddressCoverTemplates(configuration, result, documentPart.LCID);

            var vm = new AddressCoverDlgViewModel(dialogService, repositoryProxy, documentPart.LCID, contactsPart.Contacts, documentTemplates, GetSalutationsConfiguration(configuration), GetShippingMethodsConfiguration(configuration), true, false);

            var dialogResult = dialogService.ShowDialog(vm, arguments.WindowHandle);
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // With no selected template, Guid.Empty is looked up. A null template skips
                // starting the thread but still returns Cancelled.
                var template = repositoryProxy.GetTemplate(TemplateIds.Published(vm.SelectedAddressCoverTemplate?.Id ?? Guid.Empty), CreationMode.Published);
                if (!(template is null))
                {
                    // A background thread keeps the dialog caller from blocking, and IsBackground
                    // lets the process exit without waiting for it. RunSync blocks only this
                    // thread.
                    new Thread(() =>
                    {
                        Trace.TraceInformation("AddressCoverModule: Starting new thread to open address cover template '{0}'", template.GetName());

                        // Only contacts marked Selected are serialized and sent to the new
                        // document as an XML Arguments element.
                        var selectedContactList = new ContactList
                        {
                            ContactItems = contactsPart.Contacts.Where(x => x.Selected).ToList()
                        };
                        var argument = XElement.Parse(XmlHelper.Serialize(selectedContactList));
                        var args = new XElement("Arguments");
                        args.Add(argument);

                        try
                        {
                            AsyncHelpers.RunSync(() =>
                            {
                                var executer = new ClientSideConnectExecuter(repositoryProxy, arguments.WindowHandle);
                                // Creates a new document from the chosen template, using the
                                // current language and profile and the default UI commands plus
                                // Silent.
                                return executer.HandleSingleConnectAsync(null, false, false, new ClientSideConnectCommander(), new JalneTroConnectAnalyser.ConnectAnalysis
                                {
                                    Action = JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.CreateNewDocument,
                                    Connect = new JalneTroConnect
                                    {
                                        Arguments = new Arguments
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
                                                // The selected contacts go to this document function
                                                // as its Arguments, with its ShowDialog setting set
                                                // to false.
                                                Id = Guid.Parse("b9e8ec94-bec0-418a-b985-c565ac3bec23"),
                                                Settings = new List<SettingValue>
                                                {
                                                    new SettingValue
                                                    {
                                                        Key = "ShowDialog",
                                                        Value = "false",
                                                    },
                                                },
                                                Arguments = args,
                                            }
                                        },
                                    },
                                });
                            });
                        }
                        catch (Exception ex)
                        {
                            // Errors are only traced, because the caller has already received its
                            // result.
                            Trace.TraceError("AddressCoverModule: Opening address cover template failed: {0}", ex);
                        }
                    })
                    {
                        IsBackground = true
                    }.Start();
                }

                // Reports Cancelled once the dialog was confirmed, whether or not a template was
                // found.
                result.Merge(ExecutionResult.Cancelled());
            }

            return result;
        }

        /// <summary>
        /// Returns null when there is no dialog configuration. Otherwise each Template element's id
        /// is looked up. A template that is missing, lacks the document's language or lacks this
        /// function adds a warning to executionResult and is skipped.
        /// </summary>
        private List<AddressCoverTemplateItem> ReadAddressCoverTemplates(Configuration configuration, ExecutionResult executionResult,
            int documentLcid)
        {
            // get all  address cover templates that can be used with current document

            var templateElement = GetDialogConfiguration(configuration);

            if (templateElement == null)
            {
                // no templates defined
                return null;
            }

            var templates = new List<AddressCoverTemplateItem>();

            foreach (var templateId in templateElement.Descendants("Template").Select(x =>
            {
                var id = (string)x.Attribute("id");
                // A blank id becomes Guid.Empty. Text that is not a GUID makes Guid.Parse throw a
                // FormatException.
                return !string.IsNullOrWhiteSpace(id) ? Guid.Parse(id) : Guid.Empty;
            }))
            {
                var template = repositoryProxy.GetTemplate(TemplateIds.Published(templateId), CreationMode.Published);
                if (template is null)
                {
                    string warning = string.Format("Template not found {0}", templateId);
                    executionResult.AddWarning(warning, warning);
                }
                else if (!template.SupportedLanguages.Contains(documentLcid))
                {
                    var warning = $"Template {templateId} does not support document language {documentLcid}.";
                    executionResult.AddWarning(warning, warning);
                }
                else
                {
                    var df = new AddressCoverTemplateItem
                    {
                        Id = templateId,
                        Name = template.GetName()
                    };

                    // SingleOrDefault throws if the template carries this function more than once.
                    var docfunc = template.DocumentFunctions.SingleOrDefault(x => x.DocumentFunctionId == Id);
                    if (docfunc is null)
                    {
                        string warning = string.Format("Documentfunction not found {0}", Id);
                        executionResult.AddWarning(warning, warning);
                        continue;
                    }

                    // Each template's own configuration for this function is parsed, and its
                    // messages are merged into the result. It is stored with the item so the
                    // dialog can use it.
                    var configurationAddressCover = CreateConfiguration(GetCurrentConfiguration(
                        docfunc.Configuration));
                    executionResult.Merge(configurationAddressCover);
                    df.Configuration = configurationAddressCover.Value;
                    templates.Add(df);
                }
            }

            return templates;
        }

        /// <summary>
        /// create data nodes to convert contact and labelpreview
        /// </summary>
        private static CustomContentSection CreateDataNodes(ContactItem contact,
            Dictionary<string, object> contactParameters,
            Dictionary<string, object> addressParameters,
            ContactListToCustomXmlPartConverter converterContact,
            AddressBlockGenerator converterContactLabel,
            XElement templateConfiguration
        )
        {
            var contactList = new ContactList();
            // The converter takes a list, so the single contact is wrapped in a one-item list.
            contactList.ContactItems.Add(contact);

            // convert contact
            var section = converterContact.Convert(contactList, typeof(CustomContentSection), contactParameters, null) as CustomContentSection;

            // Null also when the converter returns something other than a CustomContentSection.
            if (section == null)
            {
                return null;
            }

            var nodes = section.DataNodes;
            const string nodeId = "Person.Anschrift";
            var tableLabel = Resources.Resources.LabelDataModuleSalutation;
            // The address block is added as an extra text node with a fixed id and a localized
            // label, next to the converted contact fields.
            var addressBlock = converterContactLabel.GenerateAddressBlock(contact, addressParameters, null);
            var node = new TextNode { Id = nodeId, Label = tableLabel, Text = addressBlock };
            nodes.Add(node);

            // A temporary document part holds the section under the name "Labels" so the Init
            // script can see its nodes. Nodes the script produces come back in a "Scripting"
            // section and are appended to the returned section.
            var documentPart = new JalneTroDocumentPart();
            section.Name = "Labels";
            documentPart.Sections.Add(section);

            BaseDocumentFunctionModule.ProceedScript(documentPart, "Init", templateConfiguration, 2);

            // add scripted nodes
            var valueSection = documentPart.Sections.SingleOrDefault(x => x.Name == "Scripting");
            if (valueSection != null)
            {
                section.DataNodes.AddRange(valueSection.DataNodes);
            }

            return section;
        }

        private static XElement GetTemplateConfiguration(Configuration configuration)
        {
            // First AddressCoverTemplate element at any depth. Null when the configuration is null
            // or has no such element.
            return configuration?.Xml.Descendants("AddressCoverTemplate").FirstOrDefault();
        }

        private static XElement GetDialogConfiguration(Configuration configuration)
        {
            // First AddressCoverDialog element at any depth; a null result makes
            // ReadAddressCoverTemplates return null.
            return configuration?.Xml.Descendants("AddressCoverDialog").FirstOrDefault();
        }
        #endregion
    }
}
