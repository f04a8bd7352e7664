using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Organization.ViewModels;

namespace JalneTro.Organization.Views
{
	[Export,
	PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class SignatureProfileSearchDialog : Window
	{
		public SignatureProfileSearchDialog()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// This hack must be done according to a WPF-Bug. On first showing a Window which is marked as Topmost, the
			// Windows will be shown always at the top of the GUI hierarchy even if another Window comes up later.
			bool isTopmost = Topmost;
			Topmost = true;
			Topmost = isTopmost;
		}

		#region Events
		/// <summary>
		/// The binding is added to each row as it loads, so double-clicking a row runs the view
		/// model command and obeys its CanExecute.
		/// </summary>
		private void ProfileSearchDataGridRowLoaded(object sender, RoutedEventArgs e)
		{
			if (sender is DataGridRow row)
			{
				if (DataContext is ISignatureProfileSearchDialogViewModel viewModel)
				{
					// Add an input binding to the viewmodel command and use left double click as gesture.
					row.InputBindings.Add(new MouseBinding(viewModel.AddToSignatureListCommand, new MouseGesture { MouseAction = MouseAction.LeftDoubleClick }));
				}
			}
		}

		private void ProfileSearchDataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			// This is attached per row through the row style, so the sender is the row. The manual
			// check mirrors the command's CanExecute, which the direct call bypasses.
			if (sender is DataGridRow && e.Key == Key.Return)
			{
				var viewModel = (SignatureProfileSearchDialogViewModel)DataContext;
				if (viewModel.CanAddToSignatureList())
				{
					viewModel.AddToSignatureList();
				}
			}
		}

		/// <summary>
		/// Hands the multi-selection to the view model, which adds those profiles to the signer list.
		/// </summary>
		private void ProfileDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (DataContext is SignatureProfileSearchDialogViewModel viewModel)
			{
				((ICommand)viewModel.ProfileListSelectionChangedCommand).Execute(ProfileDataGrid.SelectedItems);
			}
		}

		private void SignaturesDataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			// Each row item in the signature grid is expected to be a
			// SignatureProfileItemViewModel.
			if (sender is DataGridRow row && e.Key == Key.Delete)
			{
				((SignatureProfileSearchDialogViewModel)DataContext).RemoveSignatureFromList((SignatureProfileItemViewModel)row.Item);
			}
		}

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			// valid more than once, because the user can see and try to close the window by clicking the Ok-Button.
			if (DataContext is IDialogViewModel viewModel)
			{
				// The click is marked handled even when CanClose refuses, so the window stays
				// open.
				e.Handled = true;

				if (viewModel.CanClose() == true)
				{
					// set dialog result to true for ok
					DialogResult = true;

					viewModel.Close();
					Close();

					return;
				}
			}
		}
		#endregion
	}
}
