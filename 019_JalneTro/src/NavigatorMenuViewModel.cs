using System.Collections.Generic;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Classes;

namespace JalneTro
{
    /// <summary>
    /// The items of the navigator; each navigation to it brings the list to show.
    /// </summary>
    public class NavigatorMenuViewModel : NotificationObject, INavigationAware
    {
        private List<NavigationExpanderItem> expanderControlList = new List<NavigationExpanderItem>();

        public List<NavigationExpanderItem> ExpanderControlList
        {
            get { return expanderControlList; }
            private set
            {
                expanderControlList = value;
                RaisePropertyChanged(() => ExpanderControlList);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Uri is NavigationUri<NavigatorMenu, List<NavigationExpanderItem>> uri)
            {
                ExpanderControlList = uri.Context;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The one navigator shows every list.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
