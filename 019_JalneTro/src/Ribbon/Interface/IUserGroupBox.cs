namespace JalneTro.Ribbon.Interface
{
    public interface IUserGroupBox : IRibbonGroupBox
    {

        /// <summary>
        /// Gets or sets the save button.
        /// </summary>
        IRibbonButton SaveButton { get; set; }

        /// <summary>
        /// Gets or sets the cancel button.
        /// </summary>
        IRibbonButton CancelButton { get; set; }
    }
}
