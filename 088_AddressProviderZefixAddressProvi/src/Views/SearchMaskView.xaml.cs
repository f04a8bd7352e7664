using System.Windows.Controls;

namespace AddressProvider.ZefixAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }
    }
}
