/*
 * Exposes the server-side injector, unchanged, as a Prism module discoverable through MEF.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Shared.DocumentFunction;
using System.ComponentModel.Composition;

namespace JalneTro.CustomXmlPartsInjector
{
    /// <summary>
    /// Both exports are needed: one registers a named Prism module, the other satisfies plain
    /// IFunctionModule imports.
    /// </summary>
    [ModuleExport(nameof(CustomXmlPartsInjector), typeof(IFunctionModule)), Export(typeof(IFunctionModule))]
    public class CustomXmlPartsInjector : Server.CustomXmlPartsInjector.CustomXmlPartsInjector
    {

    }
}
