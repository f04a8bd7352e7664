using System.Windows;

namespace JalneTro.OutputManagement.Print.View
{
    /// <summary>
    /// The printer priorities; OK stores them through the view model's command and closes.
    /// </summary>
    public partial class UserConfigDialog : Window
    {
        public UserConfigDialog()
        {
            InitializeComponent();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
