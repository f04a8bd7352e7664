using System.Windows;
using System.Windows.Controls;
using AddressProvider.UserDefinedAddressProvider.ViewModels;

namespace AddressProvider.UserDefinedAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            ((SearchMaskViewModel)DataContext).OpenSettingsWindow();
        }
    }
}
