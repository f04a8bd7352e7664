/*
 * Declares a server document function for the host to discover through MEF and Prism. It describes
 * itself with a fixed identity, resource-backed display text, an embedded configuration schema and
 * default configuration, and the Word, Outlook, Excel and PowerPoint template kinds it applies to.
 * Execute ignores its inputs and returns success.
 */
using System;
using System.ComponentModel.Composition;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Server.Scripts.Resources;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace JalneTro.Server.Scripts
{

    /// <summary>
    /// ModuleExport lets Prism load the class as the module "Server.Scripts", and Export lets MEF
    /// importers of IServerFunctionModule receive it.
    /// </summary>
    [ModuleExport("Server.Scripts", typeof(IServerFunctionModule))]
    [Export(typeof(IServerFunctionModule))]
    public class ScriptsModule : BaseDocumentFunctionModule, IServerFunctionModule, IDocumentFunction
    {

        #region Constants
        public const string ModuleName = "Scripts";
        #endregion


        public override Guid Id
        {
            // The literal is parsed on each read, so Id is the same on every call and run, and the
            // string Id below depends on it.
            get { return Guid.Parse("A5F87C27-82E7-44D7-8C07-0EF5CC647BDB"); }
        }

        public override string Name
        {
            get { return ModuleName; }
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
            get { return 0xf121; }
        }


        public override string ConfigurationSchema
        {
            // typeof(ScriptsModule) picks the assembly to read from, so the resource name must
            // match an embedded resource in that assembly.
            get { return GetDefaultConfigurationFromResource("JalneTro.Server.Scripts.Configuration.schema.xsd", false, typeof(ScriptsModule)); }
        }

        public override string Version
        {
            get { return "1.0"; }
        }

        public override Guid[] MetaTemplateIds
        {
            get
            {
                // A new array is built on each read, so callers that change it do not affect later
                // reads.
                return new[]
                {
                    WordTemplate.ID, WordStyleTemplate.ID, WordLayoutTemplate.ID, WordVirtualTemplate.ID,
                    WordAddressCoverTemplate.ID, WordLabelTemplate.ID, WordCampaignTemplate.ID,
                    OutlookMessageTemplate.ID, OutlookSignatureTemplate.ID, OutlookCampaignTemplate.ID,
                    OutlookDisclaimerTemplate.ID, ExcelTemplate.ID, PowerPointTemplate.ID
                };
            }
        }

        public override string DefaultConfiguration
            => GetDefaultConfigurationFromResource("JalneTro.Server.Scripts.Configuration.defaultconfig.xml", false, typeof(ScriptsModule));


        /// <summary>
        /// IDocumentFunction sees the same identity as the Guid Id, in string form.
        /// </summary>
        string IDocumentFunction.Id => Id.ToString();

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            // Returns OK without reading the context, content or configuration.
            return ExecutionResult.OK();
        }


    }
}
