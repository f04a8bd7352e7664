using System.Windows.Controls;

namespace JalneTro.Organization.Controller
{
    /// <summary>
    /// Interface for the organization controller.
    /// </summary>
    public interface IOrganizationController
    {
        /// <summary>
        /// Gets or sets if the actual data is valid/saveable.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Gets if the ribbon menu is in administration mode.
        /// </summary>
        /// <remarks>Administration mode is if user clicked on edit the data.</remarks>
        bool IsAdminMode { get; }

        /// <summary>
        /// Gets or sets the active view.
        /// </summary>
        /// <remarks>The active view is the view which is shown at the right side.</remarks>
        UserControl ActiveView { get; set; }

        /// <summary>
        /// Raises the changed event for detecting if the view has been changed.
        /// </summary>
        void RaiseChanged();

        /// <summary>
        /// Checks if the buttons have to be enabled or disabled.
        /// </summary>
        void CheckFieldOptionButtons();
    }

    /// <summary>
    /// Interface for the selectable controller.
    /// </summary>
    public interface ISelectableController
    {
        /// <summary>
        /// Unselects
        /// </summary>
        void Unselect();

        /// <summary>
        /// Counterpart to Unselect; marks the controller as the selected one.
        /// </summary>
        void SetSelectedStatus();
    }
}
