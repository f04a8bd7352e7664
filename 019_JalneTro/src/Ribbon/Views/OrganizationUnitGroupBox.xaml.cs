using Fluent;

namespace JalneTro.Ribbon.Views
{
    /// <summary>
    /// Interaction logic for OrganizationUnitGroupBox.xaml
    /// </summary>
    public partial class OrganizationUnitGroupBox : Fluent.RibbonGroupBox
    {
        /// <summary>
        /// Code-behind for the organisation unit editing buttons; it holds no logic. Its own name
        /// scope lets the navigation find this group's Save and Cancel.
        /// </summary>
        public OrganizationUnitGroupBox()
        {
            InitializeComponent();
        }
    }
}
