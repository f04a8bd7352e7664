using System.Windows.Controls;

namespace AddressProvider.CreativAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }
    }
}
