/*
 * Exposes the server snippets resolver unchanged, exporting it through MEF as a Prism module named
 * SnippetsResolver and as an IFunctionModule.
 */
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.MefExtensions.Modularity;

using JalneTro.Shared.DocumentFunction;

using SnippetsResolverModuleBase = JalneTro.Server.Snippets.Resolver.SnippetsResolverModule;

namespace JalneTro.Snippets.Resolver
{
	/// <summary>
	/// ModuleExport lets Prism's MEF module loading find it, while Export serves plain
	/// IFunctionModule imports.
	/// </summary>
	[ModuleExport("SnippetsResolver", typeof(IFunctionModule))]
	[Export(typeof(IFunctionModule))]
	public class SnippetsResolverModule : SnippetsResolverModuleBase
	{

	}
}
