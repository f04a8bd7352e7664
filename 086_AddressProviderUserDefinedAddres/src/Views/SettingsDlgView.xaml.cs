/*
 * A window exported for composition, with a new instance per import, edits the
 * SettingsDlgViewModel set as its DataContext. OK closes it with a true result, the read button
 * reloads the view model's input data from its configuration, and delete removes the configuration
 * and closes it with a false result.
 */
using System.Windows;
using System.ComponentModel.Composition;
using AddressProvider.UserDefinedAddressProvider.ViewModels;

namespace AddressProvider.UserDefinedAddressProvider.Views
{
    /// <summary>
    /// Interaction logic for SettingsDlgView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SettingsDlgView : Window
    {
        /// <summary>
        /// The cast gives null when no SettingsDlgViewModel is bound, so each handler that uses it
        /// checks for null first.
        /// </summary>
        private SettingsDlgViewModel ViewModel
        {
            get
            {
                return this.DataContext as SettingsDlgViewModel;
            }
        }

        public SettingsDlgView()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void ButtonReadData_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.InputData = SearchMaskViewModel.LoadDataTable(ViewModel.Configuration);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;

            ViewModel.DeleteConfiguration();

            // The deletion happens before the window closes, so the caller sees a false result
            // after the configuration is already removed.
            this.DialogResult = false;
        }
    }
}
