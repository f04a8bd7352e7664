namespace JalneTro.Shared.DocumentFunction
{
    /// <summary>
    /// Contract under which the server-side function modules are exported (MEF and Prism module
    /// export).
    /// </summary>
    public interface IServerFunctionModule : IFunctionModule
    {
    }
}
