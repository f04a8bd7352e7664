// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: IModule.
namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module; the bootstrapper calls <see cref="Initialize"/> once after the shell is made.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }
}
