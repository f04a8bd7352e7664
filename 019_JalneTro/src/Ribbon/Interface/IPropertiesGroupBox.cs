namespace JalneTro.Ribbon.Interface
{
    public interface IPropertiesGroupBox : IRibbonGroupBox
    {

        /// <summary>
        /// Gets or sets the save document button.
        /// </summary>
        IRibbonButton SaveDocumentButton { get; set; }

        /// <summary>
        /// Gets or sets the cancel document button.
        /// </summary>
        IRibbonButton CancelDocumentButton { get; set; }
    }
}
