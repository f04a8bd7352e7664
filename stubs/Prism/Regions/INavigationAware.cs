// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: navigation contracts.
using System;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// What a navigation is about: the URI handed to RequestNavigate, the same instance.
    /// </summary>
    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// A view, or a view's DataContext, that takes part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>Whether this existing view is to be shown again for the navigation.</summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// An active view, or its DataContext, that may hold a navigation away from it back.
    /// </summary>
    public interface IConfirmNavigationRequest : INavigationAware
    {
        /// <summary>Calls <paramref name="continuationCallback"/> with true to go on, false to stop the navigation.</summary>
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }
}
