/*
 * Holds the names of the custom properties that store signature and subject or recipient pattern
 * settings on a mail item.
 */
namespace JalneTro.AddIn.Outlook.Class
{
  public static class MailItemKnownUserPropertyKeys
  {
    public static string SignatureToggle = "JalneTroSignature";
    public static string SignatureSelectedLcid = "JalneTroSignatureSelectedLcid";
    public static string SignatureSelectedProfileId = "JalneTroSignatureSelectedProfileId";
    public static string SubjectPattern = "JalneTroSubjectPattern";
    public static string ToPattern = "JalneTroToPattern";
    public static string CCPattern = "JalneTroCCPattern";
    public static string BCCPattern = "JalneTroBCCPattern";
  }
}
