/*
 * Models one node of a navigation tree. Name, IsVisible and IsEnabled raise change notifications
 * through the Prism NotificationObject base, so bound views update, and each setter returns early
 * when the value is unchanged. Nodes nest through SubNavigationItems and carry a Navigate
 * delegate. NavigationUri builds a relative URI from the full type name of its Target type
 * argument and carries a context object of its second type argument.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;

namespace JalneTro.Core.Classes
{
    public class NavigationItem : NotificationObject
    {
        public NavigationItem()
        {
            SubNavigationItems = new List<NavigationItem>();

            // Defaults to a no-op, so Navigate() can be called on any item without a null check.
            Navigate = () => {};
        }
        
        private string name;
        /// <summary>
        /// New items start visible and enabled.
        /// </summary>
        private bool isVisible = true;
        private bool isEnabled = true;

        public string Name
        {
            get { return name; }
            set
            {
                if (Equals(value, name)) return;
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (Equals(value, isVisible)) return;
                isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (Equals(value, isEnabled)) return;
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public Guid Id { get; set; }

        public ICollection<NavigationItem> SubNavigationItems { get; set; }

        public Action Navigate { get; set; }
    }

    public class NavigationUri<Target, Type> : Uri
    {
        public Type Context { get; set; }

        public NavigationUri(Type context) : base(typeof(Target).FullName, UriKind.Relative)
        {
            Context = context;
        }
    }
}
