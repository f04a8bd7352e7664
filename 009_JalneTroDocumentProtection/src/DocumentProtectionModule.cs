/*
 * Publishes the inherited Server.DocumentProtection module to MEF and Prism under the name
 * "DocumentProtection", adding no behaviour.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.DocumentProtection
{
    /// <summary>
    /// The empty body means all behaviour comes from the base class.
    /// </summary>
    [Export(typeof(IFunctionModule))]
    [ModuleExport("DocumentProtection", typeof(IFunctionModule))]
    public class DocumentProtectionModule : Server.DocumentProtection.DocumentProtectionModule
    {
    }
}
