/*
 * Extension that returns a resolved recipient's SMTP address by reading a MAPI property through
 * its PropertyAccessor, or null for a null or unresolved recipient.
 */
using System;
using System.Diagnostics;
using NetOffice.OutlookApi;

namespace JalneTro.AddIn.Outlook.Class
{
    public static class OutlookRecipientExtensions
    {
        public static string GetSmtpAddress(this Recipient recip)
        {
            //addresses may be resolved by ResolveAll method against the Exchange-Server
            if (recip != null && recip.Resolved)
            {
                PropertyAccessor accessor = recip.PropertyAccessor;
                try
                {
                    // The property value is converted with ToString; any exception is logged and
                    // null returned.
                    return accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E").ToString();
                }
                catch (Exception e)
                {
                    Trace.TraceInformation("GetSmptAddress failed. " + e.ToString());
                }
            }

            return null;
        }
    }
}
