namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// The ribbon control that shows the document's state: the main tab.
    /// </summary>
    public static class RibbonId
    {
        public const string RibbonControlId = "tabJalneTroWord";
    }

    /// <summary>
    /// Names of document functions, as the template assigns them.
    /// </summary>
    public static class DocumentFunctionCode
    {
        public const string PrintCopyOption = "PrintCopyOption";
    }

    /// <summary>
    /// Names of the custom document properties the add-in keeps.
    /// </summary>
    public static class DocPropConstants
    {
        /// <summary>Set while a document function works on the document.</summary>
        public const string DocumentFunctionExecutionRunning = "OODocumentFunctionExecutionRunning";
    }
}
