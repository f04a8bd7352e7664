using System.Text.RegularExpressions;
using NetOffice.OutlookApi;
using JalneTro.Shared.Document;

namespace JalneTro.AddIn.Outlook.Class
{
  /// <summary>
  /// Mail fields (subject, recipients) given as patterns: "{id}" stands for the value of the
  /// document part's node with that id, e.g. "Offer {OfferNumber}".
  /// </summary>
  public static class MailItemPatternEvaluator
  {
    private static readonly Regex Placeholder = new Regex(@"\{(.*?)\}");

    /// <summary>
    /// A pattern stored under key is returned. Otherwise a value with placeholders is stored as the
    /// pattern, so later changes of the document part evaluate it again; plain text is left as is.
    /// </summary>
    public static string StoreOrLoad(string value, MailItem mailItem, string key)
    {
      var stored = mailItem.TryToGetProperty(key);
      if (stored != null)
        return stored;

      if (value != null && Placeholder.IsMatch(value))
        mailItem.AddOrUpdateProperty(key, value);

      return value;
    }

    /// <summary>
    /// Placeholders of nodes the part does not have stay as they are.
    /// </summary>
    public static string EvaluatePattern(JalneTroDocumentPart documentPart, string pattern)
    {
      if (pattern == null)
        return null;

      return Placeholder.Replace(pattern, match => documentPart.FindNode(match.Groups[1].Value)?.GetValue() ?? match.Value);
    }
  }
}
