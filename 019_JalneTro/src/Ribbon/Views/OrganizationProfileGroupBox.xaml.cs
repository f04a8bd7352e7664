/*
 * Code-behind for the organization profile ribbon group box, whose constructor just loads the XAML
 * layout.
 */
using Fluent;

namespace JalneTro.Ribbon.Views
{
    /// <summary>
    /// Interaction logic for OrganizationProfileGroupBox.xaml
    /// </summary>
    public partial class OrganizationProfileGroupBox : Fluent.RibbonGroupBox
    {
        public OrganizationProfileGroupBox()
        {
            InitializeComponent();
        }
    }
}
