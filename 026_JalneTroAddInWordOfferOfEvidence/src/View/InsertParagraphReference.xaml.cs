using System.ComponentModel;
using System.Windows;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// Insert paragraph reference window.
    /// </summary>
    public partial class InsertParagraphReferenceWindow : Window
    {
        private readonly InsertParagraphReferenceViewModel viewModel;

        public InsertParagraphReferenceWindow(InsertParagraphReferenceViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Search();
        }

        private void FocusFilterInputBox(object sender, RoutedEventArgs e)
        {
            FilterInputBox.Focus();
        }

        private void Insert(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Stops any search still running so it does not go on after the dialog closes.
            viewModel.CancelSearch();
        }
    }
}
