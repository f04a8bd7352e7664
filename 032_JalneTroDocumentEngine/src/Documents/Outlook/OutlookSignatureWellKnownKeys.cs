/*
 * Holds the suffix used to name part directories, as in "Sig-Parts".
 */
namespace JalneTro.DocumentEngine.Documents.Outlook
{
    public static class OutlookSignatureWellKnownKeys
    {
        public static string PartDirectoryName = "Parts";
    }
}
