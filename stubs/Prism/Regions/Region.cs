// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: Region, SingleActiveRegion, AllActiveRegion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// A region whose views are activated one by one, any number at a time.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();
        private string name;

        public Region()
        {
            this.Behaviors = new RegionBehaviorCollection(this);
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != null && this.name != value)
                {
                    throw new InvalidOperationException("The name of region '" + this.name + "' cannot be changed.");
                }

                this.name = value;
            }
        }

        public IViewsCollection Views
        {
            get { return this.views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return this.activeViews; }
        }

        public IRegionBehaviorCollection Behaviors { get; private set; }

        public virtual void Add(object view)
        {
            if (this.views.Contains(view))
            {
                throw new InvalidOperationException("The view is already in region '" + this.name + "'.");
            }

            this.views.Insert(view);
        }

        public virtual void Activate(object view)
        {
            if (!this.views.Contains(view))
            {
                throw new ArgumentException("The view is not in region '" + this.name + "'.", nameof(view));
            }

            if (!this.activeViews.Contains(view))
            {
                this.activeViews.Insert(view);
            }
        }

        /// <summary>
        /// Takes the view out of the active views; it stays in the region.
        /// </summary>
        protected void Deactivate(object view)
        {
            this.activeViews.Remove(view);
        }

        /// <summary>
        /// Views kept ordered by their <see cref="ViewSortHintAttribute"/>, in adding order where hints are equal.
        /// </summary>
        private sealed class ViewsCollection : IViewsCollection
        {
            private readonly List<object> items = new List<object>();

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public bool Contains(object value)
            {
                return this.items.Contains(value);
            }

            public IEnumerator<object> GetEnumerator()
            {
                return this.items.ToList().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            internal void Insert(object view)
            {
                int index = this.items.Count;
                while (index > 0 && Compare(this.items[index - 1], view) > 0)
                {
                    index--;
                }

                this.items.Insert(index, view);
                this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, view, index));
            }

            internal void Remove(object view)
            {
                int index = this.items.IndexOf(view);
                if (index >= 0)
                {
                    this.items.RemoveAt(index);
                    this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, view, index));
                }
            }

            private static int Compare(object x, object y)
            {
                string xHint = Hint(x);
                string yHint = Hint(y);
                if (xHint == null)
                {
                    return yHint == null ? 0 : -1;
                }

                return yHint == null ? 1 : string.Compare(xHint, yHint, StringComparison.Ordinal);
            }

            private static string Hint(object view)
            {
                var attribute = (ViewSortHintAttribute)view?.GetType().GetCustomAttributes(typeof(ViewSortHintAttribute), true).FirstOrDefault();
                return attribute?.Hint;
            }
        }

        private sealed class RegionBehaviorCollection : IRegionBehaviorCollection
        {
            private readonly IRegion region;
            private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();

            public RegionBehaviorCollection(IRegion region)
            {
                this.region = region;
            }

            public void Add(string key, IRegionBehavior regionBehavior)
            {
                this.behaviors.Add(key, regionBehavior);
                regionBehavior.Region = this.region;
                regionBehavior.Attach();
            }

            public bool ContainsKey(string key)
            {
                return this.behaviors.ContainsKey(key);
            }
        }
    }

    /// <summary>
    /// A region with at most one active view: activating a view deactivates the one shown before.
    /// </summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var active in this.ActiveViews.Where(v => v != view).ToList())
            {
                this.Deactivate(active);
            }

            base.Activate(view);
        }
    }

    /// <summary>
    /// A region whose views are all active: a view is activated as it is added.
    /// </summary>
    public class AllActiveRegion : Region
    {
        public override void Add(object view)
        {
            base.Add(view);
            this.Activate(view);
        }
    }
}
