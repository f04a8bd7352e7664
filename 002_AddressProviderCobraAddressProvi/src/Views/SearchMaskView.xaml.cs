/*
 * WPF user control whose content comes entirely from its XAML markup; the class adds no logic.
 */
using System.Windows.Controls;
using JalneTro.Extensions.AddressProvider;

namespace AddressProvider.CobraAddressProvider.Views
{
    /// <summary>
    /// Interaktionslogik für SearchMaskView.xaml
    /// </summary>
    public partial class SearchMaskView : UserControl
    {
        public SearchMaskView()
        {
            // Loads the XAML-defined elements; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
