using System.Windows;

namespace JalneTro.Organization.Views
{
    /// <summary>
    /// Picks the organisation unit of a profile; its DataContext is an
    /// AssignOrganizationToProfileDialogViewModel. OK closes it with true.
    /// </summary>
    public partial class AssignOrganizationToProfileDialog
    {
        public AssignOrganizationToProfileDialog()
        {
            InitializeComponent();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
