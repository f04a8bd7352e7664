using System.ComponentModel.Composition;
using JalneTro.Organization.ViewModels;

namespace JalneTro.Organization.Views
{
    /// <summary>
    /// The user and profile administration before a user or profile is selected.
    /// </summary>
    [Export]
    public partial class EmptyUserProfileAdministrationView
    {
        public EmptyUserProfileAdministrationView()
        {
            InitializeComponent();
        }

        [Import]
        public EmptyUserProfileAdministrationViewModel ViewModel
        {
            get { return DataContext as EmptyUserProfileAdministrationViewModel; }
            set { DataContext = value; }
        }
    }
}
