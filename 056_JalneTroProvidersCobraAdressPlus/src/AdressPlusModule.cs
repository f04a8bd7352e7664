/*
 * Adds contact data to Word documents as a document-function module in a template pipeline.
 * Execute reads the command from the creation context and, on "GenerateDocument", builds a
 * configuration and hands it to DoWork. DoWork takes the custom file properties of the current
 * Word content and runs them through an embedded XSLT to get a contact list. It converts that list
 * into data nodes of a "Contact" section, adds an address block built from the first contact, and
 * stores the resulting document part back into the content container as a custom XML part.
 * Failures inside DoWork come back as warnings, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Xsl;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using ContactList = JalneTro.Shared.Contact.ContactList;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.Providers.Cobra.AdressPlus
{ 
    /// <summary>
    /// Exported both as a Prism module under the same name that ModuleName holds and as a plain MEF
    /// export of IFunctionModule, so either discovery path can find it.
    /// </summary>
    [ModuleExport("AddressPlus", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class AdressPlusModule : BaseRecipientDocumentFunctionModule
    {
        public const string ModuleName = "AddressPlus";

        /// <summary>
        /// The Guid is parsed from the same literal on every access, so every read yields an equal
        /// value.
        /// </summary>
        public override Guid Id { get { return Guid.Parse("00EBB5F9-EF88-4AB7-B22A-CB28D9D1655A"); } }

        public override string Name { get { return AdressPlusModule.ModuleName; } }

        public override string DisplayName { get { return Resources.Resources.DisplayName; } }

        public override string Description { get { return Resources.Resources.Description; } }

        public override string Version { get { return "1.0"; } }

        public override Guid[] MetaTemplateIds
        {
            // A new array is created on each read, so callers cannot change the module's list of
            // supported meta templates.
            get { return new[] { WordTemplate.ID, WordVirtualTemplate.ID }; }
        }

        public override string DefaultConfiguration
        {
            get
            {
                // The full manifest resource name includes the namespace and folder, so renaming
                // either without changing this string makes the default configuration lookup fail.
                return GetDefaultConfigurationFromResource(
                    "JalneTro.Providers.Cobra.AdressPlus.Configuration.defaultconfig.xml");
            }
        }

        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
        {
            var result = ExecutionResult.OK();
            var command = (GetCommand(context));

            // A missing command is not treated as an error: only a warning is traced and the
            // untouched OK result is returned.
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return result;
            }

            switch (command)
            {
                case "GenerateDocument":
                    {
                        var currentConfiguration = GetCurrentConfiguration(configuration);
                        // The configuration from CreateConfiguration is passed through result, and
                        // the value returned is what DoWork receives.
                        var actualConfiguration = result.MergeAndReturnValue<Shared.DocumentFunction.Configuration>(CreateConfiguration(currentConfiguration, false), "");

                        // DoWork's result is merged in with +=, so warnings from a failed run
                        // reach the caller while Execute itself returns normally.
                        result += DoWork(context, content, actualConfiguration);

                        break;
                    }
                default:
                    // Any other command is only traced and still yields OK.
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Scripts need no handling in this module, so this always reports success.
        /// </summary>
        public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
        {
            return ExecutionResult.OK();
        }

        /// <summary>
        /// Every exception thrown in the body is caught and turned into a warning, so this never
        /// throws. If the published template is not found, nothing is changed and OK is returned.
        /// </summary>
        private ExecutionResult DoWork(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, Shared.DocumentFunction.Configuration configuration)
        {
            var result = ExecutionResult.OK();

            try
            {
                Trace.TraceInformation("TemplateId {0} requested", context.SourceTemplate.Id);
                var repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();

                // The context is cast to ServiceContainer to reach the function arguments; a
                // context of another type makes the cast throw, which lands in the catch.
                var documentFunctionArgs = ((ServiceContainer)context).GetService<IDocumentFunctionArgs>();

                var template = repositoryProxy.GetTemplate(documentFunctionArgs.TemplateId, CreationMode.Published);

                if (template != null)
                {
                    // The merged bytes depend on the published template id, the document language,
                    // the profile and the context version. MetaTemplateId is copied onto the
                    // arguments because the new document part takes it from there.
                    var mergedWordTemplateData = repositoryProxy.GetMergedTemplateData(TemplateIds.Published(template.Id), documentFunctionArgs.DocumentLanguageId, documentFunctionArgs.Profile.ProfileId, CreationMode.Published, context.Version);
                    documentFunctionArgs.MetaTemplateId = template.MetaTemplateId;

                    // The bytes are copied into an expandable MemoryStream because the package is
                    // opened for editing. The position is reset to 0 so that reading starts at the
                    // beginning.
                    var memoryStreamOrigin = new MemoryStream();
                    memoryStreamOrigin.Write(mergedWordTemplateData, 0, mergedWordTemplateData.Length);
                    memoryStreamOrigin.Position = 0;

                    Trace.TraceInformation("Opening Template");

                    //Open template
                    var wordDocument = WordprocessingDocument.Open(memoryStreamOrigin, true);


                    var xslt = new XslCompiledTransform();

                    Trace.TraceInformation("Loading stylesheet");
                    //Initialize the XSLT document and compile it.
                    var xmlTransform = XDocument.Load(Assembly.GetCallingAssembly().GetManifestResourceStream(Assembly.GetCallingAssembly().GetName().Name + ".Stylesheet.CobraToJalneTro.xsl"));
                    xslt.SafeLoadWithEmbeddedImportFiles(xmlTransform.CreateReader());

                    Trace.TraceInformation("Transforming document");
                    //Perform a transformation and store the results in the 
                    //StringWriter
                    var wordProcessingDocContainer = content.GetCurrentTemplateData<WordProcessingDocContainer>();
                    // The XSLT input is the custom file properties of the current content's
                    // document, not of the template opened above. If that part is absent, this
                    // chain throws.
                    var adrDoc = XDocument.Parse(wordProcessingDocContainer.Document.CustomFilePropertiesPart.Properties.OuterXml);
                    
                    var writer = new StringWriter();
                    // The transformed output accumulates in the StringWriter and is later
                    // deserialized as a ContactList.
                    xslt.Transform(adrDoc.CreateReader(), new XsltArgumentList(), writer);

                    //Get JalneTroDocumentPart
                    Trace.TraceInformation("Loading JalneTroDocumentPart");
                    var lcid = documentFunctionArgs.DocumentLanguageId;
                    // Each run gets a new document id, which is stored on the arguments and
                    // becomes the part's Id.
                    documentFunctionArgs.DocumentId = Guid.NewGuid();

                    var jalneTroDocumentPart = new JalneTroDocumentPart
                    {
                        Name = template.GetName(),
                        BindingMode = JalneTroDocumentModeEnum.NewDocument,
                        Id = documentFunctionArgs.DocumentId,
                        TemplateId = documentFunctionArgs.TemplateId.TemplateId.Value,
                        InternalTemplateId = template.Id,
                        MetaTemplateId = documentFunctionArgs.MetaTemplateId,
                        LCID = lcid
                    };

                    //Create default content
                    Trace.TraceInformation("Creating contact section");
                    // The lookup after this handles both cases, whether or not CreateSections
                    // produced a "Contact" section. When several sections share that name, only
                    // the first is used.
                    jalneTroDocumentPart.CreateSections();


                    var contactSection =
                        jalneTroDocumentPart.Sections.FirstOrDefault(
                            s => s.Name == "Contact");


                    if (contactSection == null)
                    {
                        contactSection = new CustomContentSection { Name = "Contact" };
                        jalneTroDocumentPart.Sections.Add(contactSection);
                    }


                    //Contacts

                    Trace.TraceInformation("Transforming contact");

                    // The three converter settings all come from the merged configuration built in
                    // Execute.
                    var converter = new ContactListToCustomXmlPartConverter(GetSalutationsConfiguration(configuration),
                        GetLetterSalutationsConfiguration(configuration),
                        GetGreetingFormulasConfiguration(configuration));

                    var adrDocCol = XmlHelper.DeserializeNotStrict<ContactList>(writer.ToString());

                    var parameters = new Dictionary<string, object>
                    {
                        {"Cmd", "GetInitialData"},
                        {"LCID", lcid },
                        {"Prefix", "Contact."}
                    };

                    Trace.TraceInformation("Adding contact");
                    // Existing nodes of the section are dropped, including any from
                    // CreateSections, so the section ends up holding only the converted contacts
                    // and the address block.
                    contactSection.DataNodes.Clear();
                    // If the converter returns something other than a CustomContentSection, no
                    // contact nodes are added, but the address block below still is.
                    var customContentSection = converter.Convert(adrDocCol, typeof(CustomContentSection), parameters, (CultureInfo)null) as CustomContentSection;
                    if (customContentSection != null)
                    {
                        contactSection.DataNodes.AddRange(customContentSection.DataNodes);
                    }

                    var generator = new AddressBlockGenerator();

                    // The address block uses only the first contact; with an empty list,
                    // FirstOrDefault passes null to the generator.
                    contactSection.DataNodes.Add(new TextNode
                    {
                        Id = "Person.Anschrift",
                        Label = Resources.Resources.AdressPlusModuleSalutation,
                        Text = generator.GenerateAddressBlock(adrDocCol.ContactItems.FirstOrDefault(), new Dictionary<string, object>
                        {


                                { "LCID", lcid }
                        })
                    });

                    //Setting contacts while no custom xml part
                    Trace.TraceInformation("Loading JalneTroContactsPart");
                    new JalneTroContactsPart { Contacts = adrDocCol.ContactItems };


                    //////// Saving
                    Trace.TraceInformation("Saving document");
                    // The main document is saved, then the custom properties are emptied and the
                    // document is saved again.
                    wordDocument.MainDocumentPart.Document.Save();

                    if (wordDocument.CustomFilePropertiesPart != null)
                    {
                        wordDocument.CustomFilePropertiesPart.Properties.RemoveAllChildren();
                        wordDocument.MainDocumentPart.Document.Save();
                    }

                    Trace.TraceInformation("Packaging document");
                    // Flush writes the package parts into the underlying memory stream.
                    wordDocument.Package.Flush();


                    //Create xml files
                    Trace.TraceInformation("Serializing new parts");
                    // The part is serialized first, then written into the container. The container
                    // is then set back as the current template data so later pipeline steps see
                    // the new custom XML part.
                    jalneTroDocumentPart.CreateContent();
                    wordProcessingDocContainer.UpdateOrCreateCustomXmlPart(jalneTroDocumentPart);
                    content.SetCurrentTemplateData(wordProcessingDocContainer);
                }
            }
            catch (Exception ex)
            {
                // The stack trace is appended to the message, and the same text is passed as both
                // arguments of AddWarning.
                var message = "Cobra function failed with '" + ex.Message + "' " + ex.StackTrace;
                result.AddWarning(message, message);
            }

            return result;
        }
    }
}
