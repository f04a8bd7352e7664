namespace JalneTro.Shared.Document
{
    
    public enum JalneTroDocumentModeEnum
    {
        /// <summary>
        /// Convert unnecessary JalneTro content controls into locked file styles and edit it.
        /// </summary>
        
        EditTemplate = 0,

        /// <summary>
        /// Create a new document from template.
        /// </summary>
        
        NewDocument = 1,

        /// <summary>
        /// Open a saved document.
        /// </summary>
        
        SavedDocument = 2
    }
}
