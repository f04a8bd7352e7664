using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Diagnostics
{
    /// <summary>
    /// Writes exceptions into files in the log folder; those meant for the error report also go
    /// into the folder ErrorReporter sends from.
    /// </summary>
    public static class ExceptionDumper
    {
        /// <summary>
        /// Folder of the dumps not yet sent.
        /// </summary>
        internal static string PendingDir => Path.Combine(JalneTroEnvironment.LogDir, "PendingErrors");

        /// <summary>
        /// Never throws: a dump that cannot be written is only traced.
        /// </summary>
        public static void DumpException(Exception exception, bool includeInReport = true)
        {
            if (exception == null)
                return;

            try
            {
                var text = GetExceptionString(exception);
                Trace.TraceError(text);
                var fileName = $"Exception_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}.txt";
                Directory.CreateDirectory(JalneTroEnvironment.LogDir);
                File.WriteAllText(Path.Combine(JalneTroEnvironment.LogDir, fileName), text, Encoding.UTF8);
                if (includeInReport)
                {
                    Directory.CreateDirectory(PendingDir);
                    File.WriteAllText(Path.Combine(PendingDir, fileName), text, Encoding.UTF8);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Cannot dump exception: {0}", e.Message);
            }
        }

        /// <summary>
        /// Time, program, version and the whole exception with its inner exceptions and stack
        /// traces.
        /// </summary>
        public static string GetExceptionString(Exception exception)
        {
            var text = new StringBuilder();
            text.AppendLine($"Time: {DateTime.Now:O}");
            text.AppendLine($"Host: {JalneTroEnvironment.GetHost()}, Version: {JalneTroEnvironment.GetVersion()}, User: {Environment.UserName}, Machine: {Environment.MachineName}");
            text.AppendLine($"Message: {exception.ToMessageStack()}");
            text.AppendLine(exception.ToString());
            return text.ToString();
        }
    }
}
