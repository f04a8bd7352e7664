/*
 * Replaces a mail item's To, CC and BCC with the given strings, does nothing when all three
 * already match, and resolves the new addresses afterwards.
 */
using System.Diagnostics;
using NetOffice.OutlookApi;

namespace JalneTro.AddIn.Outlook.Class
{
  public static class MailItemExtensions
  {
    public static void SetRecipients(this MailItem mailItem, string mailTo, string mailCc, string mailBcc)
    {
      if (mailItem == null)
      {
        Trace.TraceWarning("MailItemExntesions - SetRecipients: MailItem is null, do nothing...");
        return;
      }
      
      if (mailItem.To == mailTo && mailItem.CC == mailCc && mailItem.BCC == mailBcc)
        return;

      // Always removes index 1 because the Recipients collection is one-based and shifts down
      // after each removal.
      while (mailItem.Recipients.Count > 0)
      {
        mailItem.Recipients.Remove(1);
      }

      mailItem.To = mailTo;
      mailItem.CC = mailCc;
      mailItem.BCC = mailBcc;

      mailItem.Recipients.ResolveAll();
    }
  }
}
