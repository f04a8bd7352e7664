/*
 * A dialog window, exported for MEF as non-shared so that each import gets a new instance, that
 * lays out one LabelControl per label in a grid sized by the selected label template and forwards
 * its buttons to LabelDlgViewModel. The view model subscription happens in SourceInitialized, so
 * the DataContext must be set before the window is shown. The grid is rebuilt whenever
 * SelectedLabelTemplate changes, and saving or creating the document sets DialogResult to true.
 */
using JalneTro.LabelData.ViewModel;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.LabelData.View
{
	/// <summary>
	/// Interaction logic for LabelDlgView.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class LabelDlgView : Window
	{
		private LabelDlgViewModel ViewModel
		{
			get { return DataContext as LabelDlgViewModel; }
		}

		public LabelDlgView()
		{
			InitializeComponent();

			SourceInitialized += OnInitialized;
            Loaded += OnLoaded;
		}

		/// <summary>
		/// If the DataContext is still null at this point, no subscription is made and later
		/// template changes never rebuild the grid.
		/// </summary>
		private void OnInitialized(object sender, EventArgs eventArgs)
		{
			if (ViewModel != null)
			{
				ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
			}

			ResetLabelGrid();
		}

	    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
	    {
	        // This is a hack to work around an issue with the WinFormsHost in scenarios where Outlook is used
	        var topmost = Topmost;

	        Topmost = true;
	        Topmost = topmost;
        }

		private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (!propertyChangedEventArgs.PropertyName.Equals(nameof(LabelDlgViewModel.SelectedLabelTemplate)))
			{
				return;
			}

			ResetLabelGrid();
		}

		private void Save_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.SaveLabels(false);
			// Setting DialogResult closes a window that was opened with ShowDialog.
			DialogResult = true;
		}

		private void AddOne_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.AddContact(true);
		}

		private void AddOneToAll_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.AddOneContactToAll();
		}

		private void AddAll_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.AddAllContacts();
		}

		private void CreateDocument_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.CreateLabelDocument();
			DialogResult = true;
		}

		private void ButtonClean_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.ClearLabels();
		}

		private void ButtonReset_OnClick(object sender, RoutedEventArgs e)
		{
			ViewModel.UnlockLabels();
		}
		
		/// <summary>
		/// Clears the children and definitions first so that a new template leaves no stale cells;
		/// when no template is selected, the grid stays empty.
		/// </summary>
		private void ResetLabelGrid()
		{
			if (ViewModel == null)
			{
				return;
			}

			LabelGrid.Children.Clear();

			LabelGrid.RowDefinitions.Clear();
			LabelGrid.ColumnDefinitions.Clear();

			if (ViewModel.SelectedLabelTemplate == null)
			{
				return;
			}

			//Add the Definitions...
			for (var col = 0; col < ViewModel.SelectedLabelTemplate.Dimensions.Item2; col++)
			{
				LabelGrid.ColumnDefinitions.Add(new ColumnDefinition());
			}

			for (var row = 0; row < ViewModel.SelectedLabelTemplate.Dimensions.Item1; row++)
			{
				LabelGrid.RowDefinitions.Add(new RowDefinition());
			}

			//Add the controls
			for (var r = 0; r < ViewModel.SelectedLabelTemplate.Dimensions.Item1; r++)
			{
				for (var c = 0; c < ViewModel.SelectedLabelTemplate.Dimensions.Item2; c++)
				{
					// Row-major index: with 3 columns, r=1 and c=2 give 1*3+2=5, so Labels must
					// hold at least rows times columns entries.
					var index = r * ViewModel.SelectedLabelTemplate.Dimensions.Item2 + c;

					var labelControl = new LabelControl(ViewModel.Labels[index]);
					Grid.SetRow(labelControl, r);
					Grid.SetColumn(labelControl, c);
					LabelGrid.Children.Add(labelControl);
				}
			}
		}
	}
}
