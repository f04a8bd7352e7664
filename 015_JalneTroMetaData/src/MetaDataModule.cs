/*
 * Publishes the inherited Server.MetaData.MetaDataModule through MEF and Prism, adding no members
 * of its own.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.MetaData
{
	/// <summary>
	/// ModuleExport registers it with Prism as module "MetaData"; Export also lets plain
	/// IFunctionModule imports receive it.
	/// </summary>
	[ModuleExport("MetaData", typeof(IFunctionModule))]
	[Export(typeof(IFunctionModule))]
	public class MetaDataModule : Server.MetaData.MetaDataModule
	{
	}
}
