using Fluent;

namespace JalneTro.Ribbon.Views
{
    /// <summary>
    /// Interaction logic for OrganizationUserGroupBox.xaml
    /// </summary>
    public partial class OrganizationUserGroupBox : Fluent.RibbonGroupBox
    {
        /// <summary>
        /// Code-behind for the user editing buttons; it holds no logic. Its own name scope lets the
        /// navigation find this group's Save and Cancel.
        /// </summary>
        public OrganizationUserGroupBox()
        {
            InitializeComponent();
        }
    }
}
