/*
 * Code-behind for a dialog that edits the settings of content controls in a Word selection.
 * Document and SelectedText pass straight through to the view model held in DataContext. Save
 * writes the settings to Word and then closes; Cancel closes without writing anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.Binding.ContentControlProperties
{
	public partial class ContentControlProperties
	{
		[System.ComponentModel.Composition.Import]
		public ContentControlPropertiesViewModel ViewViewModel
		{
			get { return DataContext as ContentControlPropertiesViewModel; }
			set { DataContext = value; }
		}

		public Document Document
		{
			get { return ViewViewModel.Document; }
			set { ViewViewModel.Document = value; }
		}

		public NetOffice.WordApi.Selection SelectedText
		{
			get { return ViewViewModel.SelectedText; }
			set { ViewViewModel.SelectedText = value; }
		}

		public ContentControlProperties()
		{
			// DataContext is set before InitializeComponent, so the markup's bindings start
			// against a view model; an instance supplied through the Import on ViewViewModel
			// replaces it.
			this.DataContext = new ContentControlPropertiesViewModel();
			InitializeComponent();
		    new JalneTroThemeHelper(Resources).ApplyActiveTheme();

        }

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void BtnSave_Click(object sender, RoutedEventArgs e)
		{
			ViewViewModel.UpdateContentControl();
			Close();
		}
	}
}
