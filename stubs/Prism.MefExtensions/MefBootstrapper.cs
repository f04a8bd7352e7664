// Stand-in for Prism 4 (Microsoft.Practices.Prism.MefExtensions), which no registry serves: MefBootstrapper.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Starts a Prism application on MEF. <see cref="Run"/> makes the logger, the aggregate catalog and the
    /// container, configures them, makes and initializes the shell, then initializes the exported modules.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            this.Logger = this.CreateLogger();

            this.AggregateCatalog = new AggregateCatalog();
            this.ConfigureAggregateCatalog();
            this.RegisterDefaultTypesIfMissing();

            // Thread-safe: parts are also resolved from worker threads while the UI thread composes.
            this.Container = new CompositionContainer(this.AggregateCatalog, true);
            this.RegisterBootstrapperProvidedTypes();
            ServiceLocator.SetLocatorProvider(() => this.Container.GetExportedValue<IServiceLocator>());

            // Made here, on the thread that runs the bootstrapper, so UIThread subscribers are posted to it.
            this.Container.GetExportedValue<IEventAggregator>();

            this.ConfigureRegionAdapterMappings();
            this.ConfigureDefaultRegionBehaviors();

            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, this.Container.GetExportedValue<IRegionManager>());
                RegionManager.UpdateRegions();
                this.InitializeShell();
            }

            this.InitializeModules();
        }

        protected virtual ILoggerFacade CreateLogger()
        {
            return new TraceLogger();
        }

        /// <summary>
        /// Adds the application's catalogs to <see cref="AggregateCatalog"/>; the base adds none.
        /// </summary>
        protected virtual void ConfigureAggregateCatalog()
        {
        }

        /// <summary>
        /// Exports the logger, the service locator and the aggregate catalog from the container.
        /// </summary>
        protected virtual void RegisterBootstrapperProvidedTypes()
        {
            this.Container.ComposeExportedValue<ILoggerFacade>(this.Logger);
            this.Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(this.Container));
            this.Container.ComposeExportedValue<AggregateCatalog>(this.AggregateCatalog);
        }

        /// <summary>
        /// Maps control types to region adapters; the base maps ContentControl.
        /// </summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = this.Container.GetExportedValue<RegionAdapterMappings>();
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(this.Container.GetExportedValue<IRegionBehaviorFactory>()));
            return mappings;
        }

        /// <summary>
        /// Returns the factory of the behaviors every new region gets, for the application to add to.
        /// </summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            return this.Container.GetExportedValue<IRegionBehaviorFactory>();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>
        /// Adds to the catalog the Prism services (region manager, event aggregator, region adapter
        /// mappings, region behavior factory) whose contract no part of the application exports.
        /// </summary>
        private void RegisterDefaultTypesIfMissing()
        {
            var exported = new HashSet<string>(this.AggregateCatalog.Parts.SelectMany(p => p.ExportDefinitions).Select(e => e.ContractName));
            var defaults = new[] { typeof(MefRegionManager), typeof(MefEventAggregator), typeof(MefRegionAdapterMappings), typeof(MefRegionBehaviorFactory) };
            var missing = defaults
                .Where(t => !new TypeCatalog(t).Parts.SelectMany(p => p.ExportDefinitions).Any(e => exported.Contains(e.ContractName)))
                .ToList();
            if (missing.Count > 0)
            {
                this.AggregateCatalog.Catalogs.Add(new TypeCatalog(missing));
            }
        }

        /// <summary>
        /// Initializes every module exported with <see cref="ModuleExportAttribute"/>, once per module name,
        /// in the order of the catalogs.
        /// </summary>
        private void InitializeModules()
        {
            var initialized = new HashSet<string>();
            foreach (var export in this.Container.GetExports<IModule, IDictionary<string, object>>())
            {
                object moduleName;
                if (!export.Metadata.TryGetValue(nameof(ModuleExportAttribute.ModuleName), out moduleName) || !initialized.Add((string)moduleName))
                {
                    continue;
                }

                try
                {
                    export.Value.Initialize();
                }
                catch (Exception ex)
                {
                    this.Logger?.Log("Module " + moduleName + " failed to initialize: " + ex, Category.Exception, Priority.High);
                    throw;
                }
            }
        }
    }
}
