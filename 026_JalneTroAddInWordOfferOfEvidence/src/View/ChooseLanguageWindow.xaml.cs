/*
 * Code-behind for a language-choice dialog that binds to a ChooseLanguageViewModel and closes with
 * a true result only once a language is selected.
 */
using System.Windows;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
	/// <summary>
	/// Interaction logic for ChooseLanguageWindow.xaml
	/// </summary>
	public partial class ChooseLanguageWindow : Window
	{
		private ChooseLanguageViewModel dialogViewModel;

		public ChooseLanguageWindow(ChooseLanguageViewModel dialogViewModel)
		{
			InitializeComponent();
			this.dialogViewModel = dialogViewModel;
			this.DataContext = dialogViewModel;
		}

		/// <summary>
		/// With no selection the click leaves DialogResult unset, so the dialog stays open.
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if (dialogViewModel.SelectedLanguage != null)
			{
				this.DialogResult = true;
			}
		}
	}
}
