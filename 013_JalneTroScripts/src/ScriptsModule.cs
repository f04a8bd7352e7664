/*
 * Exposes the inherited server scripts module to MEF composition without adding any behavior of
 * its own.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Server.Scripts;
using JalneTro.Shared.DocumentFunction;
using System.ComponentModel.Composition;

namespace JalneTro.Scripts {
    /// <summary>
    /// Two exports: Prism loads the module by name "Scripts", and plain MEF imports receive it as
    /// IFunctionModule.
    /// </summary>
    [ModuleExport("Scripts", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class ScriptsModule : Server.Scripts.ScriptsModule {
    }
}
