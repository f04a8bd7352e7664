/*
 * Lets a Fluent ribbon host a Prism region. Adapt does no work here; the region is linked to the
 * ribbon through the RibbonRegionSyncBehavior, which AttachBehaviors adds with the ribbon as its
 * host control. The region is a SingleActiveRegion, so at most one view is active at a time.
 */
using Fluent;

using Microsoft.Practices.Prism.Regions;

using JalneTro.Core.Behaviour;

namespace JalneTro.Ribbon
{
    public class RibbonRegionAdapter : RegionAdapterBase<Fluent.Ribbon>
    {
        public RibbonRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Fluent.Ribbon regionTarget)
        {
        }

        protected override void AttachBehaviors(IRegion region, Fluent.Ribbon regionTarget)
        {
            base.AttachBehaviors(region, regionTarget);

            // The key check leaves exactly one sync behavior per region, even if attachment runs
            // more than once.
            if (region.Behaviors.ContainsKey("RibbonRegionSyncBehavior") == false)
            {
                RibbonRegionSyncBehavior b = new RibbonRegionSyncBehavior { HostControl = regionTarget };
                region.Behaviors.Add("RibbonRegionSyncBehavior", b);
            }
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
