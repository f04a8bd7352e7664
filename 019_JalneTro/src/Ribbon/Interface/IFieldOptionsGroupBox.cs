namespace JalneTro.Ribbon.Interface
{
    public interface IFieldOptionsGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the lock button.
        /// </summary>
        IRibbonButton LockButton { get; set; }

        /// <summary>
        /// Gets or sets the option to transfer the field contents to the other fields with the same group.
        /// </summary>
        IRibbonButton TransferOfFatherButton { get; set; }

        /// <summary>
        /// Gets or sets the image field option. 
        /// </summary>
        IRibbonButton AddImageButton { get; set; }

        /// <summary>
        /// Gets or sets the image field option to delete the image.
        /// </summary>
        IRibbonButton DeleteImageButton { get; set; }
    }
}
