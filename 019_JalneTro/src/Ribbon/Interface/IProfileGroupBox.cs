using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Ribbon.Interface
{
    /// <summary>
    /// Unlike the other group boxes it does not extend IRibbonGroupBox, so it has no Header,
    /// Visibility or IsEnabled.
    /// </summary>
    public interface IProfileGroupBox
    {
        /// <summary>
        /// Gets or sets the save button.
        /// </summary>
        IRibbonButton SaveButton { get; set; }

        /// <summary>
        /// Gets or sets the cancel button.
        /// </summary>
        IRibbonButton CancelButton { get; set; }

        /// <summary>
        /// Gets or sets the assign organization unit button.
        /// </summary>
        IRibbonButton AssignOrganizationUnitButton { get; set; }

        /// <summary>
        /// Gets or sets the new profile button.
        /// </summary>
        IRibbonButton NewProfileButton { get; set; }

        /// <summary>
        /// Gets or sets the copy profile button.
        /// </summary>
        IRibbonButton CopyProfileButton { get; set; }

        /// <summary>
        /// Gets or sets the delete profile button.
        /// </summary>
        IRibbonButton DeleteProfileButton { get; set; }

        /// <summary>
        /// Button for marking a profile as the default e-mail profile.
        /// </summary>
        IRibbonButton DefaultEmailProfileButton { get; set; }
    }
}
