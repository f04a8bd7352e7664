using System.Windows.Controls;

namespace AddressProvider.ExchangeAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }
    }
}
