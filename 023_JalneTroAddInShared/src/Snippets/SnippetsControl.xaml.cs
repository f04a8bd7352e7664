using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalneTro.AddIn.Shared.Snippets.ViewModel;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.Snippets {
    /// <summary>
    /// Interaction logic for SnippetsControl.xaml
    /// </summary>
    public partial class SnippetsControl {
        public SnippetsControl() {
            InitializeComponent();

            var theme = new JalneTroThemeHelper(Resources);
            theme.ApplyActiveTheme();

            DataContextChanged += SnippetsControl_DataContextChanged;
        }

        /// <summary>
        /// Unsubscribing from the old view model first keeps the handler attached only to the
        /// current DataContext.
        /// </summary>
        private void SnippetsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // PropertyChanged
            if (e.OldValue is System.ComponentModel.INotifyPropertyChanged oldVm) {
                oldVm.PropertyChanged -= DataContext_PropertyChanged;
            }
            
            if (e.NewValue is System.ComponentModel.INotifyPropertyChanged newVm) {
                newVm.PropertyChanged += DataContext_PropertyChanged;
            }
        }

        private void DataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(MainSnippetViewModel.IsSearching)) {
                var vm = (MainSnippetViewModel)DataContext;
                // Only when searching stops and the search term is empty is the remembered item
                // scrolled back into view.
                if (!vm.IsSearching && string.IsNullOrEmpty(vm.SearchTerm)) {
                    // Reselect current item
                    var proposedItem = SnippetTreeView.Tag as TreeViewItem;
                    proposedItem?.BringIntoView();
                }
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e) {
            // The template's OverflowGrid is collapsed, so the toolbar shows no overflow button.
            if (sender is ToolBar toolBar && toolBar.Template.FindName("OverflowGrid", toolBar) is FrameworkElement overflowGrid) {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A right-click on an item focuses it and marks the event handled. A right-click on empty
        /// tree space instead opens the tree's context menu, using the last top-level item as its
        /// DataContext if none is set.
        /// </summary>
        private void TreeView_RightMouseButtonClickFocus(object sender, MouseButtonEventArgs e) {
            if (VisualUpwardSearch(e.OriginalSource as DependencyObject) is TreeViewItem treeViewItem) {
                //move focus
                treeViewItem.Focus();
                e.Handled = true;
            } else if (e.Source is TreeView tv && tv.ContextMenu != null) {
                if (tv.ContextMenu.DataContext == null && tv.Items.Count > 0) {
                    // In case we right click treeview itself - sent the latest item as a fallback
                    tv.ContextMenu.DataContext = tv.Items[tv.Items.Count - 1] as SnippetGroupViewModel;
                }

                tv.ContextMenu.SetResourceReference(StyleProperty, typeof(ContextMenu)); // HACK - workaround to for issue with contextmenu not showing
                tv.ContextMenu.IsOpen = true;
            }
        }

        private void TreeView_KeyDown(object sender, KeyEventArgs e) {
            // on enter or ctrl+i insert selected item
            if (e.Key == Key.Return || Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.I) {
                if (e.OriginalSource is TreeViewItem) {
                    ((MainSnippetViewModel)DataContext).ManageInsert();
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element and returns the first TreeViewItem, or
        /// null at the root.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source) {
            while (source != null && !(source is TreeViewItem)) {
                source = VisualTreeHelper.GetParent(source);
            }

            return source as TreeViewItem;
        }

        /// <summary>
        /// The TreeViewItem stored in Tag here is what DataContext_PropertyChanged reads back from
        /// SnippetTreeView.Tag.
        /// </summary>
        private void TreeView_Selected(object sender, RoutedEventArgs e) {
            TreeView tree = (TreeView)e.Source;
           
            tree.Tag = e.OriginalSource as TreeViewItem;
        }
    }
}
