/*
 * Reads, writes and deletes named values on a mail item through its PropertyAccessor, building
 * each property path by appending the key to the PsInternetHeaders prefix.
 */
using System.Diagnostics;
using NetOffice.OutlookApi;
using JalneTro.Core.Classes;
using JalneTro.Core.Helper;

namespace JalneTro.AddIn.Outlook.Class
{
  public static class MailItemPropertyExtension
  {
    public static void AddOrUpdateProperty(this MailItem mailitem, string key, string value)
    {
      Trace.TraceInformation("Writing to MailItem Property for '{0}' with value '{1}'", key, value);

      mailitem.PropertyAccessor.SetProperty($"{OutlookSignatureConstants.PsInternetHeaders}{key}", value);
    }

    public static string TryToGetProperty(this MailItem mailitem, string key)
    {
      try
      {
        // Any failure, including an absent property or a null value on ToString, is caught and
        // yields null instead.
        return mailitem.PropertyAccessor.GetProperty($"{OutlookSignatureConstants.PsInternetHeaders}{key}").ToString();
      }
      catch
      {
        return null;
      }
    }

    public static void TryToDeleteProperty(this MailItem mailitem, string key)
    {
      try
      {
        Trace.TraceInformation("Try to delete MailItem Property for '{0}'.", key);
        // Deleting an absent property counts as success; the failure is only logged.
        mailitem.PropertyAccessor.DeleteProperty($"{OutlookSignatureConstants.PsInternetHeaders}{key}");
      }
      catch
      {
        Trace.TraceInformation("MailItem Property for '{0}' not found or delete not working, but it should be fine.", key);
      }
    }
  }
}
