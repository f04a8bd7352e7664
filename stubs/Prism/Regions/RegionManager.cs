// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: IRegionManager and RegionManager.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds the application's regions, fills them with registered views and navigates them.
    /// </summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// Puts a view of the type into the region, now if the region exists, else when it is made.
        /// The view is resolved through the service locator.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        /// <summary>
        /// Shows in the region the view named by the URI (its type's name or full name): an existing
        /// view that accepts the navigation, else a new one from the service locator.
        /// </summary>
        void RequestNavigate(string regionName, Uri source);
    }

    /// <summary>
    /// The region manager. Controls declare regions with the attached RegionName; a region is made by
    /// the control type's adapter and added to the region manager set on the control or an ancestor.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), null);

        private static readonly List<DependencyObject> PendingRegionTargets = new List<DependencyObject>();

        private readonly RegionCollection regions;
        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();
        private readonly Dictionary<IRegion, object> currentNavigation = new Dictionary<IRegion, object>();

        public RegionManager()
        {
            this.regions = new RegionCollection(this);
        }

        public IRegionCollection Regions
        {
            get { return this.regions; }
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>
        /// Makes the regions of the declared controls that can now find their region manager.
        /// </summary>
        public static void UpdateRegions()
        {
            foreach (var target in PendingRegionTargets.ToList())
            {
                TryCreateRegion(target);
            }
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            List<Type> types;
            if (!this.registeredViews.TryGetValue(regionName, out types))
            {
                types = new List<Type>();
                this.registeredViews.Add(regionName, types);
            }

            types.Add(viewType);

            IRegion region;
            if (this.regions.TryGet(regionName, out region))
            {
                region.Add(ServiceLocator.Current.GetInstance(viewType));
            }

            return this;
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            IRegion region;
            if (!this.regions.TryGet(regionName, out region))
            {
                Trace.TraceWarning("Navigation to {0} failed: the region manager has no region {1}.", source, regionName);
                return;
            }

            var context = new NavigationContext(source);
            var attempt = new object();
            this.currentNavigation[region] = attempt;

            try
            {
                this.ConfirmAndNavigate(region, context, attempt, region.ActiveViews.SelectMany(ViewAndDataContext).ToArray(), 0);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Navigation to {0} in region {1} failed: {2}", source, regionName, ex);
            }
        }

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (PendingRegionTargets.Contains(target))
            {
                return;
            }

            PendingRegionTargets.Add(target);
            var element = target as FrameworkElement;
            if (element != null)
            {
                element.Loaded += OnRegionTargetLoaded;
            }

            TryCreateRegion(target);
        }

        private static void OnRegionTargetLoaded(object sender, RoutedEventArgs e)
        {
            TryCreateRegion((DependencyObject)sender);
        }

        private static void TryCreateRegion(DependencyObject target)
        {
            if (!PendingRegionTargets.Contains(target))
            {
                return;
            }

            IRegionManager regionManager = FindRegionManager(target);
            if (regionManager == null)
            {
                return;
            }

            PendingRegionTargets.Remove(target);
            var element = target as FrameworkElement;
            if (element != null)
            {
                element.Loaded -= OnRegionTargetLoaded;
            }

            IRegionAdapter adapter = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(target.GetType());
            regionManager.Regions.Add(adapter.Initialize(target, GetRegionName(target)));
        }

        private static IRegionManager FindRegionManager(DependencyObject target)
        {
            for (DependencyObject current = target; current != null;)
            {
                IRegionManager regionManager = GetRegionManager(current);
                if (regionManager != null)
                {
                    return regionManager;
                }

                current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
            }

            return null;
        }

        /// <summary>
        /// The view itself and, for an element, its DataContext: both take part in navigation.
        /// </summary>
        private static IEnumerable<object> ViewAndDataContext(object view)
        {
            yield return view;
            object dataContext = (view as FrameworkElement)?.DataContext;
            if (dataContext != null && dataContext != view)
            {
                yield return dataContext;
            }
        }

        /// <summary>
        /// Asks the active views and their DataContexts one after another; the navigation goes on when all
        /// agreed and no later navigation of the region has started meanwhile.
        /// </summary>
        private void ConfirmAndNavigate(IRegion region, NavigationContext context, object attempt, object[] participants, int index)
        {
            for (; index < participants.Length; index++)
            {
                var confirming = participants[index] as IConfirmNavigationRequest;
                if (confirming != null)
                {
                    int next = index + 1;
                    confirming.ConfirmNavigationRequest(context, canNavigate =>
                    {
                        if (canNavigate && this.currentNavigation[region] == attempt)
                        {
                            this.ConfirmAndNavigate(region, context, attempt, participants, next);
                        }
                    });
                    return;
                }
            }

            foreach (var navigationAware in region.ActiveViews.SelectMany(ViewAndDataContext).OfType<INavigationAware>().ToList())
            {
                navigationAware.OnNavigatedFrom(context);
            }

            object view = LoadView(region, context);
            region.Activate(view);

            foreach (var navigationAware in ViewAndDataContext(view).OfType<INavigationAware>().ToList())
            {
                navigationAware.OnNavigatedTo(context);
            }
        }

        /// <summary>
        /// The view the URI names: an existing one of that type whose navigation-aware parts accept the
        /// navigation, else a new one resolved by that name and added to the region.
        /// </summary>
        private static object LoadView(IRegion region, NavigationContext context)
        {
            string contract = context.Uri.OriginalString;
            int queryStart = contract.IndexOf('?');
            if (queryStart >= 0)
            {
                contract = contract.Substring(0, queryStart);
            }

            foreach (var view in region.Views.Where(v => v.GetType().Name == contract || v.GetType().FullName == contract).ToList())
            {
                if (ViewAndDataContext(view).OfType<INavigationAware>().All(n => n.IsNavigationTarget(context)))
                {
                    return view;
                }
            }

            object newView = ServiceLocator.Current.GetInstance<object>(contract);
            if (!region.Views.Contains(newView))
            {
                region.Add(newView);
            }

            return newView;
        }

        /// <summary>
        /// The regions by name; a region added gets the views registered for its name.
        /// </summary>
        private sealed class RegionCollection : IRegionCollection
        {
            private readonly RegionManager owner;
            private readonly Dictionary<string, IRegion> regions = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager owner)
            {
                this.owner = owner;
            }

            public IRegion this[string regionName]
            {
                get
                {
                    IRegion region;
                    if (!this.regions.TryGetValue(regionName, out region))
                    {
                        throw new KeyNotFoundException("The region manager does not contain the " + regionName + " region.");
                    }

                    return region;
                }
            }

            public void Add(IRegion region)
            {
                this.regions.Add(region.Name, region);

                List<Type> types;
                if (this.owner.registeredViews.TryGetValue(region.Name, out types))
                {
                    foreach (var type in types)
                    {
                        region.Add(ServiceLocator.Current.GetInstance(type));
                    }
                }
            }

            public bool TryGet(string regionName, out IRegion region)
            {
                return this.regions.TryGetValue(regionName, out region);
            }
        }
    }
}
