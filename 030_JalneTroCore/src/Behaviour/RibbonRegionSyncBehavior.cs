namespace JalneTro.Core.Behaviour
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.Windows;

    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// Keeps the tabs of a ribbon (the host control) in step with the views of its region: views
    /// added to or removed from the region become or stop being tabs, and the activated view
    /// becomes the selected tab. The ribbon is reached through its "Tabs" and "SelectedTabItem"
    /// properties, so any ribbon control with these works.
    /// </summary>
    public class RibbonRegionSyncBehavior : RegionBehavior
    {
        /// <summary>
        /// The ribbon the region is attached to.
        /// </summary>
        public DependencyObject HostControl { get; set; }

        /// <summary>
        /// Takes over the views already in the region, then follows its changes.
        /// </summary>
        protected override void OnAttach()
        {
            var tabs = this.Tabs;
            if (tabs == null)
            {
                return;
            }

            foreach (var view in this.Region.Views)
            {
                if (!tabs.Contains(view))
                {
                    tabs.Add(view);
                }
            }

            this.Region.Views.CollectionChanged += this.OnViewsChanged;
            this.Region.ActiveViews.CollectionChanged += this.OnActiveViewsChanged;
        }

        private IList Tabs => this.HostControl?.GetType().GetProperty("Tabs")?.GetValue(this.HostControl, null) as IList;

        private void OnViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var tabs = this.Tabs;
            if (e.OldItems != null)
            {
                foreach (var view in e.OldItems)
                {
                    tabs.Remove(view);
                }
            }

            if (e.NewItems != null)
            {
                foreach (var view in e.NewItems)
                {
                    if (!tabs.Contains(view))
                    {
                        tabs.Add(view);
                    }
                }
            }
        }

        private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count == 0)
            {
                return;
            }

            var selected = this.HostControl.GetType().GetProperty("SelectedTabItem");
            var view = e.NewItems[e.NewItems.Count - 1];
            if (selected != null && selected.PropertyType.IsInstanceOfType(view))
            {
                selected.SetValue(this.HostControl, view, null);
            }
        }
    }
}
