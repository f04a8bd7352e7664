/*
 * Wraps a NavigationItem as one node of a menu tree, building the child nodes recursively from its
 * SubNavigationItems and keeping a link to the parent. Expanding a node also expands its
 * ancestors. Selection, visibility and enablement raise change notifications only when the value
 * actually changes. Name is read through from the NavigationItem and announced again whenever that
 * item reports a Name change. Select marks the node selected when that is allowed and then asks
 * the item to navigate.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using JalneTro.Core.Classes;

namespace JalneTro.Shell.ViewModels
{
    public class MenuTreeViewItemViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private readonly ObservableCollection<MenuTreeViewItemViewModel> children;
        /// <summary>
        /// Null for a root node; IsExpanded uses it to walk upward.
        /// </summary>
        private readonly MenuTreeViewItemViewModel parent;
        private readonly NavigationItem navigationItem;

        private bool isExpanded;
        private bool isSelected;
        private bool isVisible;
        private bool isEnabled;

        public MenuTreeViewItemViewModel(NavigationItem navigationItem)
            : this(navigationItem, null)
        {
        }

        public MenuTreeViewItemViewModel(NavigationItem navigationItem, MenuTreeViewItemViewModel parent)
        {
            this.navigationItem = navigationItem;
            this.parent = parent;
            // Id, IsEnabled and IsVisible are copied once here, while the handler below forwards
            // only Name changes from the NavigationItem.
            Id = navigationItem.Id;
            IsEnabled = navigationItem.IsEnabled;
            IsVisible = navigationItem.IsVisible;
            
            navigationItem.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Name")
                    RaisePropertyChanged(() => Name);
            };
            // Each child receives this node as its parent, so the whole subtree is built eagerly
            // during this constructor call, one nested constructor per level of the item
            // hierarchy.
            this.children =
                new ObservableCollection<MenuTreeViewItemViewModel>(
                    (from child in navigationItem.SubNavigationItems
                        select new MenuTreeViewItemViewModel(child, this))
                        .ToList());
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);

                    // Expand all the way up to the root.
                    if (isExpanded && parent != null)
                        parent.IsExpanded = true;
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value.Equals(isSelected))
                    return;
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (value.Equals(isVisible))
                    return;
                isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value.Equals(isEnabled))
                    return;
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public void Select()
        {
            // Only select if this item is not yet selected and is enabled.
            if (!isSelected && isEnabled)
                IsSelected = true;

            // Navigation runs even when the item is disabled or already selected; only the
            // selection flag is guarded.
            navigationItem.Navigate();
        }

        public Guid Id { get; set; }

        /// <summary>
        /// Clears depth-first, so every descendant's collection is emptied before this node's own
        /// list is cleared.
        /// </summary>
        public void Clear()
        {
            foreach (var child in Children)
            {
                child.Clear();
            }
            Children.Clear();
        }

        public ObservableCollection<MenuTreeViewItemViewModel> Children => children;

        public string Name => navigationItem.Name;

        public MenuTreeViewItemViewModel Parent => parent;

        public NavigationItem NavigationItem => navigationItem;
    }
}
