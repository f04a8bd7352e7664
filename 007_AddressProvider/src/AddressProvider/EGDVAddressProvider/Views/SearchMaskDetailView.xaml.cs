using System.Windows;

namespace AddressProvider.EGDVAddressProvider.Views;

public partial class SearchMaskDetailView : Window
{
    public SearchMaskDetailView()
    {
        InitializeComponent();
    }
}
