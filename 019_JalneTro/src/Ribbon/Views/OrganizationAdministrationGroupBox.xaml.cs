/*
 * Code-behind for the organization administration ribbon group box; the constructor only loads its
 * XAML-defined content.
 */
using Fluent;

namespace JalneTro.Ribbon.Views
{
    /// <summary>
    /// Interaction logic for OrganizationAdministrationGroupBox.xaml
    /// </summary>
    public partial class OrganizationAdministrationGroupBox : Fluent.RibbonGroupBox
    {
        public OrganizationAdministrationGroupBox()
        {
            InitializeComponent();
        }
    }
}
