/*
 * Enumerates snippet language overwrite actions; the two None values differ by existence.
 */
namespace JalneTro.AddIn.Shared.Snippets
{
    public enum SnippetOverwriteLanguageAction
    {
        NoneExists,
        NoneDoesNotExist,
        Create,
        Overwrite,
        Delete
    }
}
