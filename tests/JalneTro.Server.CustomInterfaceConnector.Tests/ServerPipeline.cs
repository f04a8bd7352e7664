namespace JalneTro.Server
{
    internal static partial class ServerPipeline
    {
        private static System.Reflection.Assembly ModuleAssembly => typeof(global::JalneTro.Server.CustomInterfaceConnector.CustomInterfaceConnectorModule).Assembly;
    }
}
