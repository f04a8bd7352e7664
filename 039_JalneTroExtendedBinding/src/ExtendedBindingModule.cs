/*
 * Plugs an extended-binding function into the document pipeline by exporting itself through MEF
 * and Prism as a function module. It reads its default configuration from an embedded resource.
 * Execute reads the command from the creation context and runs the inherited DoWork only for five
 * data commands, merging that outcome into an OK result. Script execution does no work.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace JalneTro.ExtendedBinding
{
    [ModuleExport("ExtendedBinding", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class ExtendedBindingModule : JalneTro.Server.ExtendedBinding.ExtendedBindingModule
    {
        public override string DefaultConfiguration
        {
            get
            {
                return GetDefaultConfigurationFromResource("JalneTro.ExtendedBinding.Configuration.defaultconfig.xml", true);
            }
        }

        public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
        {
            ExecutionResult result = ExecutionResult.OK();
            string command = GetCommand(context);
            // A missing command is only logged as a warning and still returns the OK result, so
            // the pipeline does not see a failure.
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return result;
            }
            switch (command)
            {
                case "InitialData":
                case "SilentInitialData":
                case "DesignData":
                case "NextRecipientAddressAction":
                case "ConnectUpdate":
                    // Each listed command shares one path: DoWork receives the content and the
                    // configuration returned by GetCurrentConfiguration.
                    result.Merge(DoWork(content, GetCurrentConfiguration(configuration)));
                    break;
                // Unrecognised commands are only traced and leave the result OK.
                default:
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Always reports success without touching the document part.
        /// </summary>
        public override ExecutionResult ExecuteScripts(JalneTroDocumentPart documentPart, string command, string configuration)
        {
            return ExecutionResult.OK();
        }
    }
}
