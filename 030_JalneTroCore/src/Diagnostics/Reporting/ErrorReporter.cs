using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Microsoft.Win32;

namespace JalneTro.Core.Diagnostics.Reporting
{
    /// <summary>
    /// When the pending error dumps are sent.
    /// </summary>
    public enum ErrorReportingTime
    {
        /// <summary>
        /// Right after an error, without asking: to the automatic receiver.
        /// </summary>
        Immediately,

        /// <summary>
        /// Because the user asked for it: to the manual receiver.
        /// </summary>
        Now
    }

    /// <summary>
    /// Mails the pending error dumps with the mail server settings the sync stored in
    /// HKCU\Software\JalneTro; without host or receiver nothing is sent.
    /// </summary>
    public static class ErrorReporter
    {
        public static void ReportPendingErrors(ErrorReportingTime time)
        {
            try
            {
                var pending = Directory.Exists(ExceptionDumper.PendingDir) ? Directory.GetFiles(ExceptionDumper.PendingDir) : new string[0];
                if (pending.Length == 0)
                    return;

                string host, sender, password, receiver;
                int port;
                using (var key = Registry.CurrentUser.OpenSubKey(KnownRegistryKeys.PathToJalneTroKey))
                {
                    host = key?.GetValue(KnownRegistryKeys.ErrorReporterHost) as string;
                    sender = key?.GetValue(KnownRegistryKeys.ErrorReporterSender) as string;
                    password = key?.GetValue(KnownRegistryKeys.ErrorReporterSenderPassword) as string;
                    receiver = key?.GetValue(time == ErrorReportingTime.Now ? KnownRegistryKeys.ErrorReporterManualReceiver : KnownRegistryKeys.ErrorReporterAutomaticReceiver) as string;
                    port = int.TryParse(key?.GetValue(KnownRegistryKeys.ErrorReporterPort) as string, out var p) ? p : 25;
                }

                if (string.IsNullOrWhiteSpace(host) || string.IsNullOrWhiteSpace(receiver) || string.IsNullOrWhiteSpace(sender))
                {
                    Trace.TraceInformation("Error reporting is not configured; {0} reports stay pending.", pending.Length);
                    return;
                }

                using (var message = new MailMessage(sender, receiver, $"JalneTro error report ({Environment.UserName}@{Environment.MachineName})", string.Join(Environment.NewLine + Environment.NewLine, pending.Select(File.ReadAllText))))
                using (var client = new SmtpClient(host, port))
                {
                    if (!string.IsNullOrEmpty(password))
                        client.Credentials = new NetworkCredential(sender, password);
                    client.Send(message);
                }

                foreach (var file in pending)
                    File.Delete(file);
            }
            catch (Exception e)
            {
                Trace.TraceError("Error reporting failed: {0}", e.Message);
            }
        }
    }
}
