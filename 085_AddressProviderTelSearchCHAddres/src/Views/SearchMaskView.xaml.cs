using System.Windows.Controls;

namespace AddressProvider.TelSearchCHAddressProvider.Views {
    public partial class SearchMaskView : UserControl {
        public SearchMaskView () {
            InitializeComponent ();
        }
    }
}
