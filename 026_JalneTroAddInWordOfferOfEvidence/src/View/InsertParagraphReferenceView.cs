/*
 * Dialog around InsertParagraphReferenceViewModel for searching paragraphs and confirming one to
 * insert as a reference. A search starts from the search image or the Return key, and focus then
 * moves to the result list. The OK button, the Insert button, or a double-click while a paragraph
 * is selected sets DialogResult to true. Every close first cancels any running search in the view
 * model.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.Core.Helper;
using System.Windows.Input;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// Insert paragraph reference view.
    /// </summary>
    public partial class InsertParagraphReferenceView : System.Windows.Window
    {
        private InsertParagraphReferenceViewModel viewModel = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertParagraphReferenceView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public InsertParagraphReferenceView(InsertParagraphReferenceViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = this.viewModel = viewModel;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            // Moving focus to the next element puts it on the first focusable control, and the
            // Topmost toggle then brings the window to the front.
            this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));

            var isTopmost = Topmost;
            Topmost = true;
            Topmost = isTopmost;
        }

        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void SearchImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            viewModel.Search();
            ResultList.Focus();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            viewModel.CancelSearch();
            base.OnClosing(e);
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking Return as handled keeps it from bubbling further up the element tree
                // after it has started a search.
                e.Handled = true;
                viewModel.Search();
                ResultList.Focus();
            }
        }

        private void InsertButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no paragraph selected leaves the dialog open.
            if (viewModel.HasSelectedParagraph)
            {
                DialogResult = true;
                this.Close();
            }
        }
    }
}
