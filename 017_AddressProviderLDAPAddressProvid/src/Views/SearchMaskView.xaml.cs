/*
 * A WPF user control whose visual content is declared in its XAML markup.
 */
namespace AddressProvider.LDAPAddressProvider.Views {

    using System.Windows.Controls;





    public partial class SearchMaskView : UserControl {
        public SearchMaskView() {
            // Builds the control from its XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
