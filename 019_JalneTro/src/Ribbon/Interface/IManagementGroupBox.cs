namespace JalneTro.Ribbon.Interface
{
    public interface IManagementGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the permission button.
        /// </summary>
        IRibbonButton PermissionButton { get; set; }

        /// <summary>
        /// Gets or sets the share profile button.
        /// </summary>
        IRibbonButton ShareProfileButton { get; set; }

        /// <summary>
        /// Gets or sets the management signature profile button.
        /// </summary>
        IRibbonButton ManageSignatureProfileButton { get; set; } 
    }
}
