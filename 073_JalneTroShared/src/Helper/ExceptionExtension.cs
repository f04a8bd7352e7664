using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Text forms of an exception and its inner exceptions, for logs and messages.
    /// </summary>
    public static class ExceptionExtension
    {
        /// <summary>
        /// The messages of the exception and all inner exceptions, outermost first, joined by " --> ".
        /// </summary>
        public static string ToMessageStack(this Exception exception)
        {
            return string.Join(" --> ", GetChain(exception).Select(x => x.Message));
        }

        /// <summary>
        /// Type and stack trace of the exception and all inner exceptions, outermost first, one block each.
        /// </summary>
        public static string ToFullStackTrace(this Exception exception)
        {
            return string.Join(Environment.NewLine, GetChain(exception).Select(x => $"{x.GetType().FullName}:{Environment.NewLine}{x.StackTrace}"));
        }

        private static IEnumerable<Exception> GetChain(Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                yield return current;
            }
        }
    }
}
