// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: region adapters and their mappings.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Makes a region for a control of some type and ties the two together.
    /// </summary>
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// Base of the adapters for controls of type <typeparamref name="T"/>: creates the region, adapts the
    /// control to it, then attaches the adapter's own behaviors and the factory's default ones.
    /// </summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        private readonly IRegionBehaviorFactory regionBehaviorFactory;

        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            this.regionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            if (regionTarget == null) throw new ArgumentNullException(nameof(regionTarget));

            IRegion region = this.CreateRegion();
            region.Name = regionName;
            this.Adapt(region, regionTarget);
            this.AttachBehaviors(region, regionTarget);
            this.AttachDefaultBehaviors(region);
            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName)
        {
            return this.Initialize((T)regionTarget, regionName);
        }

        /// <summary>
        /// Attaches the adapter's own behaviors; the base attaches none.
        /// </summary>
        protected virtual void AttachBehaviors(IRegion region, T regionTarget)
        {
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();

        private void AttachDefaultBehaviors(IRegion region)
        {
            if (this.regionBehaviorFactory == null)
            {
                return;
            }

            foreach (string key in this.regionBehaviorFactory.ToList())
            {
                if (!region.Behaviors.ContainsKey(key))
                {
                    region.Behaviors.Add(key, this.regionBehaviorFactory.CreateFromKey(key));
                }
            }
        }
    }

    /// <summary>
    /// Which adapter serves which control type; a control takes the adapter of its nearest mapped base type.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null) throw new ArgumentNullException(nameof(controlType));
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));

            this.mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (this.mappings.TryGetValue(type, out adapter))
                {
                    return adapter;
                }
            }

            throw new KeyNotFoundException("No region adapter is mapped for " + controlType + ".");
        }
    }

    /// <summary>
    /// Shows the region's active view as the content of a ContentControl; the first view added is activated.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            region.ActiveViews.CollectionChanged += (sender, e) =>
            {
                regionTarget.Content = region.ActiveViews.FirstOrDefault();
            };

            region.Views.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
