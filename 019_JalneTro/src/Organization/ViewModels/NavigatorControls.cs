using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.Classes;
using JalneTro.Ribbon;

namespace JalneTro.Organization.ViewModels
{
    /// <summary>
    /// Enumaration for identifying wich element of the menu is selected.
    /// </summary>
    public enum NavigatorControls
    {
        /// <summary>
        /// Order follows the menu entries; the underlying values are 0, 1 and 2.
        /// </summary>
        OrganizationUnits, User, Profiles
    }
}
