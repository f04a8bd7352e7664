using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.Server.DocumentProtection
{
	/// <summary>
	/// Hands the protection settings of the document (its configuration, a serialized
	/// <see cref="JalneTro.Shared.Document.DocumentProtectionSettings"/>) to the caller in the
	/// "protection" setting.
	/// </summary>
	[ModuleExport("Server.DocumentProtection", typeof(IServerFunctionModule))]
	[Export(typeof(IServerFunctionModule))]
	public class DocumentProtectionModule : BaseDocumentFunctionModule, IServerFunctionModule
	{
		public const string ModuleName = DocumentFunctionCommands.DocumentProtectionFunctionName;

		public override Guid Id => Guid.Parse("02c918cc-c241-4e88-b6c6-5a88225d6ca3");

		public override string Name => ModuleName;

		public override int FontAwesomeIcon => 0xF023;

		public override string DisplayName => Resources.Resources.DisplayName;

		public override string Description => Resources.Resources.Description;

		public override string Version => "1.0";

		public override Guid[] MetaTemplateIds => new[] { WordTemplate.ID, WordLayoutTemplate.ID, WordCampaignTemplate.ID, WordAddressCoverTemplate.ID, WordLabelTemplate.ID };

		public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.Server.DocumentProtection.Configuration.defaultconfig.xml", true, typeof(DocumentProtectionModule));

		public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
		{
			string command = GetCommand(context);
			if (command == null)
			{
				Trace.TraceWarning(Name + ": Missing command");
				return ExecutionResult.OK();
			}

			switch (command)
			{
				case DocumentFunctionCommands.RetrieveDocumentProtectionSettings:
					var args = context.GetService<IDocumentFunctionArgs>();
					args.Settings = args.Settings ?? new Dictionary<string, string>();
					args.Settings["protection"] = GetCurrentConfiguration(configuration);
					break;

				default:
					Trace.WriteLine(Name + ": Command '" + command + "' not handled");
					break;
			}

			return ExecutionResult.OK();
		}
	}
}
