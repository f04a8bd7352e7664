namespace JalneTro
{
    internal static partial class ClientPipeline
    {
        private static System.Reflection.Assembly ModuleAssembly => typeof(global::JalneTro.OutputManagement.Print.PrintModule).Assembly;
    }
}
