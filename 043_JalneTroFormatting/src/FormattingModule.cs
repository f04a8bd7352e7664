/*
 * Registers a document function module through MEF and applies it to the template data of a
 * document being built. Execute reads the formatting custom XML part from the current template
 * data and hands it, together with the function arguments, to ExecuteWithPart. That method handles
 * only the first command: the three initial or design data commands load the configuration and
 * store its XML root in the part, while a missing or other command is traced and reported as OK.
 * Execute then writes the part back into the template data and reassigns that data to the content.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.Diagnostics;
using System.Linq;
using JalneTro.Formatting.Resources;

namespace JalneTro.Formatting
{
    /// <summary>
    /// The class is exported twice: as a Prism module under ModuleName and as a plain MEF export of
    /// IFunctionModule.
    /// </summary>
    [ModuleExport(ModuleName, typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class FormattingModule : BaseDocumentFunctionModule, IDocumentFunction
    {
        public const string ModuleName = "Formatting";

        public override Guid Id => Guid.Parse("C50EBD08-51B4-4316-B3D2-F2D7393BE980");
        /// <summary>
        /// The explicit interface member returns the same Guid as a string, using Guid's default
        /// hyphenated lowercase format.
        /// </summary>
        string IDocumentFunction.Id => Id.ToString();

        public override string Name => ModuleName;
        public override int FontAwesomeIcon => 0xF1DC;
        public override string DisplayName => Resources.Resources.DisplayName;
        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";

        public override Guid[] MetaTemplateIds => new[]
            {WordStyleTemplate.ID, WordLayoutTemplate.ID, WordTemplate.ID, WordVirtualTemplate.ID, OutlookMessageTemplate.ID, OutlookSignatureTemplate.ID};

        public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.Formatting.Configuration.defaultconfig.xml", true);
        public override string ConfigurationSchema => GetDefaultConfigurationFromResource("JalneTro.Formatting.Configuration.schema.xsd", false);

        private ExecutionResult ExecuteWithPart(IDocumentFunctionArgs args, JalneTroFormattingPart formattingPart, string configuration)
        {
            // Only the first command is considered. A null args or a null Commands list gives a
            // null command, which is traced as a warning and still returns success.
            var command = args?.Commands?.FirstOrDefault();
            if (command == null)
            {
                Trace.TraceWarning($"{Name}: Missing command");
                return ExecutionResult.OK();
            }

            switch (command)
            {
                case "InitialData":
                case "DesignData":
                case "SilentInitialData":
                {
                    // With invalidAsError false, a configuration that fails to load is not
                    // replaced by the default, and the part then gets a null Configuration.
                    var createResult = CreateConfiguration(GetCurrentConfiguration(configuration), invalidAsError: false);
                    formattingPart.Configuration = createResult.Value?.Xml.Root;
                    // The creation result is returned so a load failure reaches the caller, while
                    // Execute still writes back the part.
                    return createResult;
                }
                default:
                    Trace.WriteLine($"{Name}: Command '{command}' not handled");
                    return ExecutionResult.OK();
            }
        }

        public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
        {
            return ExecutionResult.OK();
        }

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            // The part is fetched before any command runs, so ExecuteWithPart changes this same
            // instance.
            var templateData = content.GetCurrentTemplateData<ICustomXmlStore>(true);
            var part = templateData.GetCustomXmlPart<JalneTroFormattingPart>();

            var result = ExecuteWithPart(context.GetService<IDocumentFunctionArgs>(), part, configuration);

            // The write-back runs for every command, handled or not, and ignores whether the
            // result failed.
            templateData.UpdateOrCreateCustomXmlPart(part);
            content.SetCurrentTemplateData(templateData);

            return result;
        }
    }
}
