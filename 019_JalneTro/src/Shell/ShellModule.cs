/*
 * Prism module loaded through MEF; on initialization it registers the StatusBar view with the
 * region named "StatusbarRegion", so the region manager creates that view when the region appears.
 */
namespace JalneTro.Shell
{
    using System.ComponentModel.Composition;

    using Microsoft.Practices.Prism.MefExtensions.Modularity;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;

    [ModuleExport(typeof(ShellModule))]
    public class ShellModule : IModule
    {
        private readonly IRegionManager regionManager;

        [ImportingConstructor]
        public ShellModule(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            this.regionManager.RegisterViewWithRegion("StatusbarRegion", typeof(StatusBar));
        }
    }
}
