// Stand-in for Prism 4 (Microsoft.Practices.Prism.MefExtensions), which no registry serves: the Prism services
// MefBootstrapper adds to the catalog when the application exports none of its own.
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism.MefExtensions
{
    [Export(typeof(IRegionManager))]
    internal sealed class MefRegionManager : RegionManager
    {
    }

    [Export(typeof(IEventAggregator))]
    internal sealed class MefEventAggregator : EventAggregator
    {
    }

    [Export(typeof(RegionAdapterMappings))]
    internal sealed class MefRegionAdapterMappings : RegionAdapterMappings
    {
    }

    [Export(typeof(IRegionBehaviorFactory))]
    internal sealed class MefRegionBehaviorFactory : RegionBehaviorFactory
    {
    }
}
