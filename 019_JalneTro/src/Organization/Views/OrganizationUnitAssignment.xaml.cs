using System.Linq;
using JalneTro.Organization.ViewModels;

namespace JalneTro.Organization.Views
{
    /// <summary>
    /// List of the organization units a profile can be assigned to; its DataContext is an
    /// <see cref="OrganizationUnitAssignmentDialogViewModel"/>.
    /// </summary>
    public partial class OrganizationUnitAssignment
    {
        public OrganizationUnitAssignment()
        {
            InitializeComponent();
        }

        private OrganizationUnitAssignmentDialogViewModel ViewModel => DataContext as OrganizationUnitAssignmentDialogViewModel;

        /// <summary>
        /// A unit the current user can use is selected.
        /// </summary>
        public bool IsValid => ViewModel?.SelectedListItem?.UserCanUse == true;

        /// <summary>
        /// There is no unit to choose from.
        /// </summary>
        public bool IsImpossible => ViewModel != null && !ViewModel.ListItems.Any();
    }
}
