/*
 * Publishes the keys of the inherited keyword map, sorted, to the document function module
 * register. The constructor subscribes to change events for GlobalConfiguration tables, and any
 * change carrying data objects reruns InitializeKeywords, which calls the base version first and
 * then copies the keys under a read lock.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.GlobalConfigurationProvider
{
    /// <inheritdoc />
    [ModuleExport("GlobalConfigurationProvider", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class GlobalConfigurationProviderModule : Server.GlobalConfigurationProvider.GlobalConfigurationProviderModule
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// MEF fills this field after the importing constructor returns.
        /// </summary>
        [Import]
        private IDocumentFunctionModuleRegister _moduleRegister;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="GlobalConfigurationProviderModule"/> Klasse.
        /// </summary>
        /// <param name="eventAggregator">Der Event-Aggregator.</param>
        [ImportingConstructor]
        public GlobalConfigurationProviderModule(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalConfiguration, Guid>>().Subscribe(arg =>
            {
                // A null or empty set of data objects gives false here, so such events leave the
                // published keywords unchanged.
                if (arg.GetDataObjects()?.Any() == true)
                {
                    InitializeKeywords();
                }
            });
        }

        /// <inheritdoc />
        protected override void InitializeKeywords()
        {
            base.InitializeKeywords();

            // The read lock keeps the copied keys consistent with concurrent writers.
            using (KeywordMapLock.AcquireReadLock())
            {
                // The register receives this sorted copy, not a live view of the map.
                var keywords = KeywordMap.Keys.ToList();
                keywords.Sort();
                _moduleRegister.ConfigurationProviderKeywords = keywords;
            }
        }
    }
}
