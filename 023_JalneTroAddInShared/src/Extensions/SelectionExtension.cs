using NetOffice.WordApi;

namespace JalneTro.AddIn.Shared.Extensions
{
    public static class SelectionExtension
    {
        /// <summary>
        /// Clears the character formatting of the selection but keeps its language, which Word's
        /// ClearFormatting resets too.
        /// </summary>
        public static void ClearFormattingWithoutLanguage(this Selection selection)
        {
            var languageId = selection.LanguageID;
            selection.ClearFormatting();
            selection.LanguageID = languageId;
        }
    }
}
