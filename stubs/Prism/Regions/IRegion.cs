// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: region contracts.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// A named place in the UI that holds views, some of them active (shown).
    /// </summary>
    public interface IRegion
    {
        string Name { get; set; }

        /// <summary>All views of the region, ordered by <see cref="ViewSortHintAttribute"/>.</summary>
        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionBehaviorCollection Behaviors { get; }

        void Add(object view);

        void Activate(object view);
    }

    /// <summary>
    /// A read-only, observable list of views.
    /// </summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    /// <summary>
    /// The behaviors attached to a region, by key.
    /// </summary>
    public interface IRegionBehaviorCollection
    {
        /// <summary>Attaches the behavior to the region and keeps it under the key.</summary>
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);
    }

    /// <summary>
    /// The regions of a region manager, by name.
    /// </summary>
    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);
    }
}
