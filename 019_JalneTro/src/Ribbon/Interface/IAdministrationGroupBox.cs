namespace JalneTro.Ribbon.Interface
{
    public interface IAdministrationGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the new template button.
        /// </summary>
        IRibbonButton NewTemplateButton { get; set; }

        /// <summary>
        /// Gets or sets the edit template button.
        /// </summary>
        IRibbonButton EditTemplateButton { get; set; }

        /// <summary>
        /// Gets or sets the delete template button.
        /// </summary>
        IRibbonButton DeleteTemplateButton { get; set; }

        /// <summary>
        /// Gets or sets the move/copy template button.
        /// </summary>
        IRibbonButton CopyMoveTemplateButton { get; set; }

        /// <summary>
        /// Gets or sets the edit folder button.
        /// </summary>
        IRibbonButton EditGroupButton { get; set; }

        /// <summary>
        /// Gets or sets the template up button.
        /// </summary>
        IRibbonButton TemplateUpButton { get; set; }

        /// <summary>
        /// Gets or sets the template down button.
        /// </summary>
        IRibbonButton TemplateDownButton { get; set; }

        /// <summary>
        /// Gets or sets the distribute templates button.
        /// </summary>
        IRibbonButton DistributeTemplates { get; set; }

        /// <summary>
        /// Gets or sets the group permissions button.
        /// </summary>
        IRibbonButton GroupPermissionsButton { get; set; }
    }
}
