/*
 * WPF window whose OK handler ends the dialog with a true result for the caller.
 */
using System.Windows;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    public partial class ParagraphNumberingSettignsView : Window
    {
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting this closes a window opened with ShowDialog, making that call return true.
            DialogResult = true;
        }

        public ParagraphNumberingSettignsView()
        {
            InitializeComponent();
        }
    }
}
