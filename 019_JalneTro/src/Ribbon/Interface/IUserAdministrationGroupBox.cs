namespace JalneTro.Ribbon.Interface
{
    public interface IUserAdministrationGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the assign AD user button.
        /// </summary>
        IRibbonButton AssignAdUserButton { get; set; }

        /// <summary>
        /// Gets or sets the new user button.
        /// </summary>
        IRibbonButton NewUserButton { get; set; }

        /// <summary>
        /// Gets or sets the copy user button.
        /// </summary>
        IRibbonButton CopyUserButton { get; set; }

        /// <summary>
        /// Gets or sets the delete user button.
        /// </summary>
        IRibbonButton DeleteUserButton { get; set; }
    }
}
