/*
 * Two-member enum naming the document and user-interface languages.
 */
namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
    public enum TranslationLanguage
    {
        Document,
        UserInterface
    }
}
