using System.Windows;
using System.Windows.Controls;
using AddressProvider.VertecAddressProvider.ViewModels;

namespace AddressProvider.VertecAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }

        private void ResetLogin_Click(object sender, RoutedEventArgs e)
        {
            ((SearchMaskViewModel)DataContext).ResetVertecLogin();
        }
    }
}
