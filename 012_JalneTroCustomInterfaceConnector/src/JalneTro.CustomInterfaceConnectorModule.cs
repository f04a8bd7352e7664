namespace JalneTro.CustomInterfaceConnector
{
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Server.CustomInterfaceConnector;

    /// <summary>
    /// A module class exporting the custom interface connector as a function module.
    /// </summary>
    [ModuleExport("ConnectInterfaceDefinition", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class CustomInterfaceConnectorModule : Server.CustomInterfaceConnector.CustomInterfaceConnectorModule
    {
    }
}
