/*
 * Places a sub-document before or after the main document, or nowhere with None.
 */
namespace JalneTro.Shared.Document
{
    public enum SubDocumentSectionType
    {
        None = 0,
        BeforeMainDocument = 1,
        AfterMainDocument = 2
    }
}
