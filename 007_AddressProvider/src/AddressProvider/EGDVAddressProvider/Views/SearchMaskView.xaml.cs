using System.Windows.Controls;

namespace AddressProvider.EGDVAddressProvider.Views;

public partial class SearchMaskView : UserControl
{
    public SearchMaskView()
    {
        InitializeComponent();
    }
}
