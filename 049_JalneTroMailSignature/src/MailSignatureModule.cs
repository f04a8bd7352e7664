/*
 * Declares a document function for Outlook mail signatures and exports it through MEF for Prism
 * module discovery. Its identity, its single Outlook signature meta-template and its configuration
 * XML and schema, read from embedded resources, are exposed as properties; Execute returns success
 * without using its arguments.
 */
using System;
using System.ComponentModel.Composition;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace JalneTro.MailSignature
{
    /// <summary>
    /// The literal here must match ModuleName.
    /// </summary>
    [ModuleExport("MailSignature", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class MailSignatureModule : BaseDocumentFunctionModule
    {
        public const string ModuleName = "MailSignature";
        /// <summary>
        /// Parsed on every read, giving an equal value each time.
        /// </summary>
        public override Guid Id => Guid.Parse("03B565F9-2F3D-47E4-BB8C-9FD1523599FF");

        public override string Name => ModuleName;

        public override string DisplayName => MailSignature.Resources.Resources.DisplayName;

        public override string Description => Resources.Resources.Description;

        public override string Version => "1.0";

        /// <summary>
        /// Each read returns a new one-element array.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[] { OutlookSignatureTemplate.ID };

        /// <summary>
        /// The resource name is built from ModuleName, giving
        /// "JalneTro.MailSignature.Configuration.defaultconfig.xml", so renaming the module changes
        /// which resource is loaded.
        /// </summary>
        public override string DefaultConfiguration => GetDefaultConfigurationFromResource($"JalneTro.{ModuleName}.Configuration.defaultconfig.xml", false, null);

        public override string ConfigurationSchema => GetDefaultConfigurationFromResource($"JalneTro.{ModuleName}.Configuration.schema.xsd", false, null);

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            return ExecutionResult.OK();
        }
    }
}
