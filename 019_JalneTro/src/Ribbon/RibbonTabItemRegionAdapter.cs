/*
 * Mirrors a Prism region's views into the groups of a Fluent ribbon tab. Adapt subscribes to the
 * region's view collection, and each view that is added or removed is added to or removed from the
 * tab's Groups. AllActiveRegion keeps every view in the region active at the same time.
 */
using System.Collections.Specialized;

using Fluent;

using Microsoft.Practices.Prism.Regions;

namespace JalneTro.Ribbon
{
    public class RibbonTabItemRegionAdapter : RegionAdapterBase<RibbonTabItem>
    {
        public RibbonTabItemRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, RibbonTabItem regionTarget)
        {
            region.Views.CollectionChanged += (sender, args) =>
                                              ViewsOnCollectionChanged(regionTarget, args);
        }

        private static void ViewsOnCollectionChanged(RibbonTabItem regionTarget, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled. Replace, Move and Reset changes leave the tab's
            // groups as they were.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    foreach (object newItem in e.NewItems)
                    {
                        // Every view must be a Fluent.RibbonGroupBox; any other type throws an
                        // InvalidCastException here.
                        regionTarget.Groups.Add((Fluent.RibbonGroupBox)newItem);
                    }

                    regionTarget.BringIntoView();
                    break;
                }

                case NotifyCollectionChangedAction.Remove:
                {
                    foreach (object oldItem in e.OldItems)
                    {
                        regionTarget.Groups.Remove((Fluent.RibbonGroupBox)oldItem);
                    }

                    break;
                }
            }
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }
}
