using System.ComponentModel.Composition;

namespace JalneTro.Organization.Views
{
    /// <summary>
    /// The content region's view while no organisation unit, user or profile is selected.
    /// </summary>
    [Export]
    public partial class EmptyOrganizationView
    {
        public EmptyOrganizationView()
        {
            InitializeComponent();
        }
    }
}
