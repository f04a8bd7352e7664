/*
 * Shows the available functions in a list sorted by the name column, and starts editing when a row
 * is double-clicked. The view model arrives through a MEF import and becomes the DataContext. The
 * double-click handler first climbs the visual tree from the clicked element to confirm that a
 * list row was hit. Only then does it call Edit on the view model.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalneTro.Controls.Wpf.Util;
using JalneTro.Setting.ViewModels;

namespace JalneTro.Setting.Views
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class DocumentFunctionsView : UserControl
	{
		public DocumentFunctionsView()
		{
			this.InitializeComponent();

			// The sort key comes from the property attached to the name column; if none is set,
			// the list keeps its natural order.
			var property = GridViewSort.GetPropertyName(this.NameColumn);
			if (string.IsNullOrEmpty(property))
			{
				return;
			}
			this.AvailableFunctionsList.Items.SortDescriptions.Add(
			new SortDescription(property, ListSortDirection.Ascending));
		}

		[Import]
		public DocumentFunctionsViewModel ViewModel
		{
			private get { return this.DataContext as DocumentFunctionsViewModel; }
			set
			{
				this.DataContext = value;
			}
		}

		private void AvailableFunctionsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (this.IsClickOnListViewItem(sender, e.OriginalSource))
			{
				this.ViewModel.Edit();
			}
		}

		/// <summary>
		/// Climbs parents from the clicked element until it finds a ListViewItem or reaches the
		/// list (sender); clicks on headers, scrollbars or empty space reach sender or null first
		/// and return false.
		/// </summary>
		private bool IsClickOnListViewItem(object sender, object originalSource)
		{
			var result = false;
			var currentSource = originalSource as DependencyObject;

			while (!result 
				   && currentSource != null 
				   && currentSource != sender)
			{
				if (currentSource is ListViewItem)
				{
					result = true;
				}
				else
				{
					currentSource = VisualTreeHelper.GetParent(currentSource);
				}
			}

			return result;
		}
	}
}
