// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: TraceLogger.
using System.Diagnostics;

namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>
    /// Writes log entries to <see cref="Trace"/>: exceptions as errors, warnings as warnings, the rest as information.
    /// </summary>
    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Exception:
                    Trace.TraceError(message);
                    break;
                case Category.Warn:
                    Trace.TraceWarning(message);
                    break;
                default:
                    Trace.TraceInformation(message);
                    break;
            }
        }
    }
}
