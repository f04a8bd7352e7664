using System.Windows;

namespace JalneTro.Document.Views
{
    /// <summary>
    /// Asks for the file of an external template and a preview file; its DataContext is an
    /// ImportExternalTemplateDlgViewModel. OK closes it with true.
    /// </summary>
    public partial class ImportExternalTemplateDlgView
    {
        public ImportExternalTemplateDlgView()
        {
            InitializeComponent();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
