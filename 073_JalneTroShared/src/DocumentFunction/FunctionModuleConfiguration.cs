/*
 * Pairs a module id with its configuration string. Both shorter constructors chain to the full one
 * with Guid.Empty.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
	public class FunctionModuleConfiguration
	{
		public Guid Id { get; set; }
		public string Configuration { get; set; }

		public FunctionModuleConfiguration() : this(Guid.Empty, null)
		{
		}

		public FunctionModuleConfiguration(string configuration) : this(Guid.Empty, configuration)
		{
		}

		public FunctionModuleConfiguration(Guid id, string configuration)
		{
			this.Id = id;
			this.Configuration = configuration;
		}
	}
}
