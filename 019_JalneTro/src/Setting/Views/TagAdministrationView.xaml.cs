/*
 * Lists tags sorted by name, moves newly added tags to the top, and shows a tag's remove-colour
 * control while the mouse is over its colour picker. Setting the imported view model subscribes to
 * its TagAdded event. The handler rebuilds the list's sort descriptions so the is-new column sorts
 * first, descending, ahead of the previous keys. The colour picker mouse handlers toggle
 * IsRemoveColorVisible on the row's TagItemViewModel, which is reached through the picker's
 * DataContext.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using JalneTro.Controls.Wpf.Util;
using JalneTro.Setting.ViewModels;
using Xceed.Wpf.Toolkit;
using TextBlock = System.Windows.Controls.TextBlock;
using ColorPicker = JalneTro.Controls.ColorControls.ColorPicker;

namespace JalneTro.Setting.Views
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class TagAdministrationView : UserControl
	{
		public TagAdministrationView()
		{
			this.InitializeComponent();

			var property = GridViewSort.GetPropertyName(this.NameColumn);
			if (string.IsNullOrEmpty(property))
			{
				return;
			}
			this.AvailableTagsList.Items.SortDescriptions.Add(
			new SortDescription(property, ListSortDirection.Ascending));
		}

		[Import]
		public TagAdministrationsViewModel ViewModel
		{
			get { return this.DataContext as TagAdministrationsViewModel; }
			set
			{
				this.DataContext = value;

				// Reads back through the getter, so the handler is attached only when a non-null
				// model was assigned.
				if (this.ViewModel != null)
				{
					this.ViewModel.TagAdded += this.ViewModel_TagAdded;
				}
			}
		}

		private void ViewModel_TagAdded(object sender, EventArgs e)
		{
			var propertyIsNew = GridViewSort.GetPropertyName(this.IsNewColumn);
			if (string.IsNullOrEmpty(propertyIsNew))
			{
				return;
			}

			// Copies the current order so it can be rebuilt with the is-new key first; e.g. [Name
			// asc] becomes [IsNew desc, Name asc], and an earlier IsNew entry is removed so it
			// appears once. If none exists, removing the default value changes nothing.
			var sortDescriptions = this.AvailableTagsList.Items.SortDescriptions.ToList();
			var isNewDescription = sortDescriptions.FirstOrDefault(x => x.PropertyName == propertyIsNew);

			// The collection is cleared and refilled rather than inserted into, so the new first
			// key and the remaining keys apply in the rebuilt order.
			this.AvailableTagsList.Items.SortDescriptions.Clear();
			sortDescriptions.Remove(isNewDescription);
			sortDescriptions.Insert(0, new SortDescription(propertyIsNew, ListSortDirection.Descending));

			this.AvailableTagsList.Items.SortDescriptions.AddRange(sortDescriptions);
		}

		private void ColorPicker_MouseEnter(object sender, MouseEventArgs e)
		{
			var colorPicker = sender as ColorPicker;

			if (colorPicker == null)
			{
				return;
			}

			System.Diagnostics.Trace.WriteLine("ColorPicker MouseEnter");
			// The picker's DataContext is the row's item, so only that tag's remove control is
			// shown.
			var viewModel = colorPicker.DataContext as TagItemViewModel;

			if (viewModel == null)
			{
				return;
			}

			viewModel.IsRemoveColorVisible = true;
		}

		private void ColorPicker_MouseLeave(object sender, MouseEventArgs e)
		{
			// hovering over the remove button will raise this event, which we don't want to be called
			if (e.Device.Target is TextBlock)
			{
				return;
			}

			var colorPicker = sender as ColorPicker;

			if (colorPicker == null)
			{
				return;
			}

			System.Diagnostics.Trace.WriteLine("ColorPicker MouseLeave");
			var viewModel = colorPicker.DataContext as TagItemViewModel;

			if (viewModel == null)
			{
				return;
			}

			viewModel.IsRemoveColorVisible = false;
		}
	}
}
