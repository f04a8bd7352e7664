/*
 * Static logging front end: each public level method puts the current identity and the caller's
 * member, file name and line in front of the message, then passes it to a private writer. The
 * writers for Info, Debug, Warning and Error first raise OnLogEventCreated with a level label and
 * local timestamp, then send the text to NLog. Trace goes only to NLog. The identity is worked out
 * again from the thread's claims on every call.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Threading;
using NLog;

using System.Linq;

namespace JalneTro.Shared.Utilities
{
    public static class Logger
    {
        /// <summary>
        /// Because Debug is called from here, the recorded caller is this method in this file, not
        /// the code that called Perf. Milliseconds are truncated, so 1.9 ms logs as 1 ms.
        /// </summary>
        public static void Perf(string context, TimeSpan elapsedTime)
        {
            Debug($"[Perf-Log] for {context} - ElapsedTime: {(long)elapsedTime.TotalMilliseconds} ms");
        }

        public delegate void LogEventHandler(DateTime timestamp, string logLevel, string message);

        private static string Identifier
        {
            get
            {
                var currentPrinciple = Thread.CurrentPrincipal as ClaimsPrincipal;

                if (currentPrinciple != null)
                {
                    var claims = ClaimsPrincipal.Current.Claims.ToList();
                    var upn = claims.FirstOrDefault(x => x.Type == ClaimTypes.Upn);
                    var accountName = claims.FirstOrDefault(x => x.Type == "http://schema.jalnetro.com/ws/2013/04/multitenancy/identity/claims/accountEmail");
                    var name = claims.FirstOrDefault(x => x.Type == ClaimTypes.Name);

                    // Claims are tried in order: Upn, then account email, then Name, and the first
                    // non-blank value wins. For example, a blank Upn with Name 'bob' gives
                    // [Identity: Name 'bob'].
                    if (upn != null && !string.IsNullOrWhiteSpace(upn.Value))
                    {
                        return $"[Identity: Upn '{upn.Value}']";
                    }
                    if (accountName != null && !string.IsNullOrWhiteSpace(accountName.Value))
                    {
                        return $"[Identity: Account '{accountName.Value}']";
                    }
                    if (name != null && !string.IsNullOrWhiteSpace(name.Value))
                    {
                        return $"[Identity: Name '{name.Value}']";
                    }
                   
                    return "[Identity: n/a]";
                }
                else
                {
                    return "[Identity: n/a (no Claims)]";
                }
            }
        }

        /// <summary>
        /// A null or blank path is kept as it is; otherwise only the file name is kept. For
        /// example, ("Save", 42, "/src/Repo.cs") gives [Caller: Save in 'Repo.cs' (Ln: 42)].
        /// </summary>
        public static string Caller(string memberName, int number, string filePath)
        {
            var file = filePath;
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                file = Path.GetFileName(filePath);
            }
            return $"[Caller: {memberName} in '{file}' (Ln: {number})]";
        }

        /// <summary>
        /// The compiler fills in the caller parameters at each call site, so callers pass only the
        /// message. The final text is identity, caller and message joined by single spaces.
        /// </summary>
        public static void Info(string message, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0, [CallerFilePath] string callerFile = "")
        {
            WriteInfo(Identifier + " " + Caller(callerMemberName, callerLineNumber, callerFile) + " " + message);
        }

        public static void Debug(string message, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerNumber = 0, [CallerFilePath] string callerFile = "")
        {
            WriteDebug(Identifier + " " + Caller(callerMemberName, callerNumber, callerFile) + " " + message);
        }

        public static void Trace(string message, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerNumber = 0, [CallerFilePath] string callerFile = "")
        {
            WriteTrace(Identifier + " " + Caller(callerMemberName, callerNumber, callerFile) + " " + message);
        }

        /// <summary>
        /// GetCurrentClassLogger returns the logger for this Logger class, so the result follows
        /// NLog's rules for Logger, not for the code that calls it; the same logger serves every
        /// write below.
        /// </summary>
        public static bool IsDebugEnabled()
        {
            return LogManager.GetCurrentClassLogger().IsDebugEnabled;
        }

        public static void Error(string message, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerNumber = 0, [CallerFilePath] string callerFile = "")
        {
            WriteError(Identifier + " " + Caller(callerMemberName, callerNumber, callerFile) + " " + message);
        }

        public static void Warning(string message, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerNumber = 0, [CallerFilePath] string callerFile = "")
        {
            WriteWarning(Identifier + " " + Caller(callerMemberName, callerNumber, callerFile) + " " + message);
        }

        /// <summary>
        /// Unlike the other writers, this raises no event, so subscribers never receive trace
        /// messages.
        /// </summary>
        private static void WriteTrace(string message)
        {
            LogManager.GetCurrentClassLogger().Trace(message);
        }

        private static void WriteDebug(string message)
        {
            // The event fires before NLog filters anything, so subscribers get debug messages even
            // when NLog has the Debug level disabled.
            FireEvent("DEBUG", message);
            
            LogManager.GetCurrentClassLogger().Debug(message);
        }

        private static void WriteError(string message)
        {
            FireEvent("ERROR", message);

            LogManager.GetCurrentClassLogger().Error(message);
        }

        private static void WriteInfo(string message)
        {
            FireEvent("INFO", message);

            LogManager.GetCurrentClassLogger().Info(message);
        }

        private static void WriteWarning(string message)
        {
            FireEvent("WARN", message);
            LogManager.GetCurrentClassLogger().Warn(message);
        }

        /// <summary>
        /// When no handler is attached, the null-conditional call does nothing. Handlers run
        /// synchronously on the logging thread, and an exception thrown by one reaches the caller
        /// of the logging method.
        /// </summary>
        private static void FireEvent(string logLevel, string message)
        {
            OnLogEventCreated?.Invoke(DateTime.Now, logLevel, message);
        }

        /// <summary>
        /// A static event, so a handler stays subscribed until it is removed.
        /// </summary>
        public static event LogEventHandler OnLogEventCreated;
    }
}
