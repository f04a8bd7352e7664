/*
 * Plugs barcode generation into the document pipeline as an exported function module. Execute
 * reads the command from the creation context and, only for the listed data, profile and recipient
 * commands, loads the custom XML store, runs DoWork and sets the store back into the content
 * container; any other command, or none, returns OK without changes. DoWork builds the document
 * part's sections, lets CustomSectionGenerator append the barcode section, rebuilds the content
 * and saves the part to the store.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.QRCodeGenerator.Resource;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.QRCodeGenerator
{
    [ModuleExport(ModuleName, typeof(IFunctionModule))]
    [System.ComponentModel.Composition.Export(typeof(IFunctionModule))]
    public class QRCodeModule : BaseDocumentFunctionModule
    {
        public const string ModuleName = "QRCodeGenerator";

        public override Guid Id
        {
            get { return Guid.Parse("CD7414FB-752B-4010-B427-C1017E7BC587"); }
        }

        public override string Name
        {
            get { return ModuleName; }
        }

        public override int FontAwesomeIcon
        {
            get { return 61481; }
        }

        public override string DisplayName
        {
            get { return Resources.DisplayName; }
        }

        public override string Description
        {
            get { return Resources.Description; }
        }

        public override string Version
        {
            get { return "1.0"; }
        }


        public override string DefaultConfiguration
        {
            get { return GetDefaultConfigurationFromResource("JalneTro.QRCodeGenerator.DefaultConfiguration.DefaultConfiguration.xml"); }
        }

        public override Guid[] MetaTemplateIds
        {
            get { return new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordStyleTemplate.ID, WordLayoutTemplate.ID }; }
        }

        public override ExecutionResult Execute(
            TemplatePipeline.CreationContext context,
            TemplatePipeline.ContentContainer content,
            string configuration)
        {
            var subResult = ExecutionResult.OK();

            // With no command the method returns before the configuration is parsed, so a
            // malformed configuration only throws from Parse once a command is present.
            var command = GetCommand(context);
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return subResult;
            }

            var configXml = XDocument.Parse(GetCurrentConfiguration(configuration));

            if (command != null)
            {
                switch (command)
                {
                    case "InitialData":
                    case "DesignData":
                    case "SilentInitialData":
                    case "ChangeDocumentParameter":
                    case "NextRecipientAddressAction":
                    case "PreviousRecipientAddressAction":
                    case "ChangeRecipientAddress":
                    case "ChangeProfileData":
                    case "ProfileData":

                        // The store is set back into the container after DoWork so the container
                        // holds the updated document part; DoWork's result is combined into
                        // subResult.
                        var store = content.GetCurrentTemplateData<ICustomXmlStore>(true);
                        subResult += DoWork(store, configXml);
                        content.SetCurrentTemplateData(store);
                        break;

                    default:
                        Trace.TraceInformation(Name + ": Command '" + command + "' not handled");
                        break;
                }
            }
            return subResult;
        }

        private ExecutionResult DoWork(ICustomXmlStore store, XDocument configuration)
        {
            Trace.TraceInformation(Name + ": START QR-Code generation");

            // Order matters: CreateSections runs before the generator appends to Sections, and
            // CreateContent runs after it, so the new section is in place when the content is
            // rebuilt and the part is stored.
            var documentPart = store.GetCustomXmlPart<JalneTroDocumentPart>();
            documentPart.CreateSections();

            var generator = new CustomSectionGenerator(ModuleName);
            var subResult = generator.CreateCustomSection(documentPart, configuration);

            documentPart.CreateContent();
            store.UpdateOrCreateCustomXmlPart(documentPart);

            Trace.TraceInformation(Name + ": FINISH QR-Code generation");

            return subResult;
        }
    }
}
