using System.Windows.Controls;

namespace AddressProvider.AbacusAddressProvider.Views
{
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            InitializeComponent();
        }
    }
}
