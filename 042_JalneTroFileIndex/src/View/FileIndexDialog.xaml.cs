using System.Windows;

namespace JalneTro.FileIndex.View
{
    /// <summary>
    /// The file index dialog; OK closes it with true, Cancel with false.
    /// </summary>
    public partial class FileIndexDialog : Window
    {
        public FileIndexDialog()
        {
            InitializeComponent();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
