using System.Windows;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// Dialog that edits the text filter of the lawyer pane together with its date filter.
    /// </summary>
    public partial class AdvancedFilterView : Window
    {
        public AdvancedFilterView()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
