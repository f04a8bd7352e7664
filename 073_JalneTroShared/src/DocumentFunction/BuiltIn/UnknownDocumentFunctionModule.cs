/*
 * A placeholder server function module, exported through MEF and Prism. It stands in for a
 * document function whose real module is absent. Execute only returns OK, with no meta templates
 * and an empty configuration and schema.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.DocumentFunction.BuiltIn
{
	[ModuleExport("Server." + ModuleName, typeof(IServerFunctionModule))]
	[Export(typeof(IServerFunctionModule))]
	public class UnknownDocumentFunctionModule : BaseDocumentFunctionModule, IServerFunctionModule
	{
		/// <summary>
		/// Created per instance, so two unconfigured instances report different Ids.
		/// </summary>
		private readonly Guid _fallbackId = Guid.NewGuid();

		private Guid? _id;

		public const string ModuleName = "UnknownDocumentFunction";

		/// <summary>
		/// Returns the id given to SetId; until SetId is called, it returns the random fallback.
		/// </summary>
		public override Guid Id => _id ?? _fallbackId;

		/// <summary>
		/// Returns this so the call can be chained right after construction.
		/// </summary>
		public UnknownDocumentFunctionModule SetId(Guid id)
		{
			_id = id;
			return this;
		}

		public override string Name => ModuleName;

		public override string DisplayName => "Unknown DocumentFunction";

		public override string Description => "A basic implementation which does absolutely nothing. Is used to keep configuration of unknown document functions.";

		public override string Version => "1.0";

		public override Guid[] MetaTemplateIds => new Guid[0];

		public override string DefaultConfiguration => "";

		public override string ConfigurationSchema => string.Empty;

		public override ExecutionResult Execute(CreationContext context, ContentContainer content, string configuration)
		{
			return ExecutionResult.OK();
		}

		public void LoadData()
		{
			// nothing to do
		}
	}
}
