using System.Windows.Controls;

namespace AddressProvider.OutlookAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }
    }
}
