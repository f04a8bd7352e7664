/*
 * A module exported through MEF for Word templates, whose Execute returns OK without acting; its
 * logic is in configuration handling. The default configuration is an empty Configuration
 * serialized to XML, and the schema is read from an embedded resource. ModuleSpecificValidation
 * parses the text with ParseConfiguration, checks each save location and adds errors and warnings
 * to the same parse result it returns.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.CoreDocumentFunctions.Resources;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.ComponentModel.Composition;

namespace JalneTro.CoreDocumentFunctions.GenericDMS
{
    [ModuleExport("GenericDMSModule", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class GenericDMSModule : BaseDocumentFunctionModule
    {
        public static readonly Guid ModuleId = Guid.Parse("1E5A1189-C146-4491-83EB-9A3023C66676");
        public const string ModuleName = "GenericDMSModule";

        public override Guid Id => ModuleId;
        public override string Name => ModuleName;
        public override string Version => "0.9";
        public override string DisplayName => Resource.GenericDMS_ModuleDisplayName;
        public override string Description => Resource.GenericDMS_ModuleDescription;
        public override Guid[] MetaTemplateIds => new Guid[] { WordTemplate.ID, WordVirtualTemplate.ID, WordLayoutTemplate.ID };
        public override int FontAwesomeIcon => 0xF187;
        /// <summary>
        /// Serializing a fresh Configuration yields a root with no SaveLocation elements, because
        /// its list starts empty.
        /// </summary>
        public override string DefaultConfiguration => XmlHelper.Serialize(new Configuration());

        /// <summary>
        /// The resource name is this namespace plus the file name, giving
        /// "JalneTro.CoreDocumentFunctions.GenericDMS.ConfigurationSchema.xsd".
        /// </summary>
        public override string ConfigurationSchema => GetDefaultConfigurationFromResource(typeof(GenericDMSModule).Namespace + ".ConfigurationSchema.xsd", false);

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
             return ExecutionResult.OK();
        }

        public override ExecutionResult ModuleSpecificValidation(string configuration)
        {
            var deserializeResult = ParseConfiguration(configuration);
            // The per-location checks run only when parsing succeeded; otherwise the parse result
            // is returned with its own messages.
            if (deserializeResult.GetResultType(true) == ExecutionResultType.OK)
            {
                foreach (var saveLocation in deserializeResult.Value.SaveLocations)
                {
                    // A display name that is null, empty or only spaces is an error.
                    if (String.IsNullOrWhiteSpace(saveLocation.DisplayName))
                    {
                        deserializeResult.AddError($"{Name}.Config.DisplayName", "DisplayName for each DMS cannot be whitespace.");
                    }
                    // A fixed file name and a document element are exclusive: FileName "a.docx"
                    // with FileNameElement "Title" is an error, while both being empty passes.
                    if (!String.IsNullOrWhiteSpace(saveLocation.FileName) && !String.IsNullOrWhiteSpace(saveLocation.FileNameElement))
                    {
                        deserializeResult.AddError($"{Name}.Config.FileName", "FileName & FileNameElement: You can either set an explicit value or an element from the document part. Not both at once.");
                    }
                    if (!String.IsNullOrWhiteSpace(saveLocation.Path) && !String.IsNullOrWhiteSpace(saveLocation.PathElement))
                    {
                        deserializeResult.AddError($"{Name}.Config.Path", "Path & PathElement: You can either set an explicit value or an element from the document part. Not both at once.");
                    }
                    // A missing icon only adds a warning and does not fail validation.
                    if (String.IsNullOrWhiteSpace(saveLocation.Icon))
                    {
                        deserializeResult.AddWarning($"{Name}.Config.Icon", "Icon is empty.");
                    }
                }
            }
            return deserializeResult;
        }

        /// <summary>
        /// Static, so callers can read a configuration without a module instance.
        /// </summary>
        public static ExecutionResult<Configuration> ParseConfiguration(string configuration) => XmlHelper.Deserialize<Configuration>(configuration);
    }
}
