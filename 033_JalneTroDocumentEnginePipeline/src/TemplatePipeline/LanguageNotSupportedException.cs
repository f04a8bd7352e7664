/*
 * Defines the error raised when a document's language LCID is not among a template's supported
 * LCIDs; it keeps both values for callers and builds a readable message from them and the two
 * template ids.
 */
namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline
{
    public class LanguageNotSupportedException : System.Exception
    { 
        public LanguageNotSupportedException(int documentLanguageLcid, System.Collections.Generic.IEnumerable<int> supportedLanguageLcids, System.Guid internalTemplateId, System.Guid templateId)
            :base(GenerateExceptionMessage(documentLanguageLcid, supportedLanguageLcids, internalTemplateId, templateId))
        {
            DocumentLanguageLcid = documentLanguageLcid;
            SupportedLanguageLcids = supportedLanguageLcids;
        }

        public int DocumentLanguageLcid { get; }

        public System.Collections.Generic.IEnumerable<int> SupportedLanguageLcids { get; }

        private static string GenerateExceptionMessage(int documentLanguageLcid, System.Collections.Generic.IEnumerable<int> supportedLcids, System.Guid internalTemplateId, System.Guid templateId)
        {
            // The placeholders take, in order, internalTemplateId, templateId, the LCID, its
            // English culture name and the comma-joined supported LCIDs. CultureInfo throws
            // CultureNotFoundException for an LCID it does not know, so such an LCID raises that
            // exception instead of this one.
            return string.Format(
                "Cannot generate a new document from template '{0}' (template id: {1}) with language {2} ({3}) because this language is not among the supported languages of this template (supported languages are: {4})",
                internalTemplateId,
                templateId,
                documentLanguageLcid,
                new System.Globalization.CultureInfo(documentLanguageLcid).EnglishName,
                string.Join(", ", supportedLcids));
        }
    }
}
