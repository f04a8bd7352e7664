/*
 * String constants naming each kind of template content, shared as fixed labels so code can
 * compare or display them.
 */
namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content
{
    public static class  ContentTypes
    {
        public const string UnspecificTemplate = "Unspecific Template";
        public const string ExcelTemplate = "Excel Template";
        public const string WordTemplate = "Word Template";
        public const string PowerpointTemplate = "PowerPoint Template";
        public const string OutlookTemplate = "Outlook Content";
    }
}
