/*
 * Tree-view menu that takes item selection over from the TreeView so a listener can veto it. Left
 * or right mouse presses in the preview phase call Select on the item's MenuTreeViewItemViewModel,
 * after first raising the cancellable PreviewSelection. Return key presses on an item call Select
 * the same way. Unselect clears IsSelected on every view model in the tree, recursively.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using JalneTro.Controls.Helper;
using JalneTro.Shell.ViewModels;

namespace JalneTro.Shell.Views
{
	/// <summary>
	/// Interaktionslogik für MenuTreeViewPanel.xaml
	/// </summary>
	public partial class MenuTreeViewPanel : UserControl
	{
		public event CancelEventHandler PreviewSelection;

		public MenuTreeViewPanel()
		{
			this.InitializeComponent();

		    // Preview events arrive before the TreeView's own selection logic, which lets the
		    // handler mark them handled; right presses share it so right-clicking an item selects
		    // it too.
		    treeView.PreviewMouseDown += this.treeView_PreviewMouseDown;
		    treeView.PreviewMouseRightButtonDown += this.treeView_PreviewMouseDown;
		    treeView.KeyDown += this.treeView_KeyDown;
		}

	    private void treeView_KeyDown(object sender, KeyEventArgs e)
	    {
	        // Return selects the focused item directly, without raising PreviewSelection as mouse
	        // presses do.
	        if (e.Key == Key.Return)
		    {
		        var treeViewItem = e.OriginalSource as TreeViewItem;
                var menuItem = treeViewItem?.DataContext as MenuTreeViewItemViewModel;
                menuItem?.Select();
            }
	    }

	    private void treeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			this.HandleSelectionChange(sender, e);
		}

		private void HandleSelectionChange(object sender, InputEventArgs e)
		{
			// Used to filter out the Expander
		    if (e.OriginalSource is Border originalSource && originalSource.Child is Path)
		    {
		        // Expander toggle clicks keep their default handling, so expanding or collapsing
		        // leaves selection unchanged.
		        return;
            }

			// Clicks on inner content such as text are walked up to the enclosing TreeViewItem.
			var item = e.OriginalSource as TreeViewItem ?? (e.OriginalSource as DependencyObject)?.TryFindParent<TreeViewItem>();
		    var menuTreeViewItemViewModel = item?.DataContext as MenuTreeViewItemViewModel;
		    // Clicking the already selected item does nothing and leaves the event unhandled.
		    if (menuTreeViewItemViewModel != null && !menuTreeViewItemViewModel.IsSelected)
		    {
		        // Listeners set Cancel to keep the current selection; with no subscribers the
		        // selection goes ahead.
		        var oldSelectionItem = new CancelEventArgs();
                this.PreviewSelection?.Invoke(this, oldSelectionItem);

		        e.Handled = true; //prevents that a new item is selected in the tree
		        if (!oldSelectionItem.Cancel)
		        {
		            menuTreeViewItemViewModel.Select();
		        }
		    }
		}

		/// <summary>
		/// Clears IsSelected on each root item and, through UnselectItems, on all descendants
		/// depth-first; each root must be a MenuTreeViewItemViewModel because the cast result is
		/// used directly.
		/// </summary>
		public void Unselect()
		{
		    var testView = this.treeView;

			if (testView != null)
			{
				foreach (var item in testView.Items)
				{
					var menuItem = item as MenuTreeViewItemViewModel;
					menuItem.IsSelected = false;
					this.UnselectItems(menuItem);
				}
			}
		}

		private void UnselectItems(MenuTreeViewItemViewModel item)
		{
			foreach (MenuTreeViewItemViewModel childItem in item.Children)
			{
				childItem.IsSelected = false;
				UnselectItems(childItem);
			}
		}
	}
}
