namespace JalneTro.OutputManagement.Mail.View
{
    using System.Windows;
    using JalneTro.OutputManagement.Mail.ViewModel;

    /// <summary>
    /// The mail dialog; OK marks the view model as confirmed and closes, Cancel only closes.
    /// </summary>
    public partial class MailDialog : Window
    {
        public MailDialog()
        {
            this.InitializeComponent();
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            ((MailViewModel)this.DataContext).DialogResult = true;
            this.DialogResult = true;
        }
    }
}
