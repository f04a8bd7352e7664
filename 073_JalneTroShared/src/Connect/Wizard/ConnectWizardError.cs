/*
 * Describes a wizard problem with a severity, an error id, a message, a document function name and
 * extra key/value details. The Error, Info and Warning factories differ only in the severity they
 * hand to Create. GetExceptionInfo turns an exception chain into key/value pairs that can be
 * passed straight into those factories as details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Connect.Wizard
{
    /// <summary>
    /// Ordered by increasing gravity: Info 0, Warning 1, Error 2.
    /// </summary>
    public enum ConnectWizardErrorSeverity
    {
        Info,
        Warning,
        Error
    }

    public class ConnectWizardError
    {
        
        public string DocumentFunction { get; set; }
        
        public string Message { get; set; }

        public string ErrorId { get; set; }

        public Dictionary<string, string> Values { get; set; }
        
        public ConnectWizardErrorSeverity Severity { get; set; }

        public static ConnectWizardError Error(string df, string errorId, string message, params (string key, string value)[] additionalInfo)
        {
            return Create(df, errorId, message, additionalInfo, ConnectWizardErrorSeverity.Error);
        }

        public static ConnectWizardError Info(string df, string errorId, string message, params (string key, string value)[] additionalInfo)
        {
            return Create(df, errorId, message, additionalInfo, ConnectWizardErrorSeverity.Info);
        }

        public static ConnectWizardError Warning(string df, string errorId, string message, params (string key, string value)[] additionalInfo)
        {
            return Create(df, errorId, message, additionalInfo, ConnectWizardErrorSeverity.Warning);
        }

        /// <summary>
        /// Values is built from the pairs with ToDictionary. A repeated key throws
        /// ArgumentException and a null key throws ArgumentNullException. A call with no extra
        /// pairs gives an empty dictionary.
        /// </summary>
        private static ConnectWizardError Create(string df, string errorId, string message, (string key, string value)[] additionalInfo, ConnectWizardErrorSeverity severity)
        {
            return new ConnectWizardError()
            {
                DocumentFunction = df,
                Message = message,
                ErrorId = errorId,
                Severity = severity,
                Values = additionalInfo.ToDictionary(k => k.key, k => k.value)
            };
        }

        /// <summary>
        /// Walks the exception and its chain of InnerException, adding three entries per level.
        /// With one inner exception the keys are ExceptionType, ExceptionMessage and
        /// ExceptionStackTrace, then Inner.ExceptionType, Inner.ExceptionMessage and
        /// Inner.ExceptionStackTrace. A second inner level gets the prefix Inner.Inner., so keys
        /// stay distinct when passed to Error.
        /// </summary>
        public static (string key, string value)[] GetExceptionInfo(Exception exception)
        {
            var result = new List<(string key, string value)>();
            AddExceptionInfo(result, exception, "");
            return result.ToArray();
        }
        internal static void AddExceptionInfo(List<(string key, string value)> result, Exception ex, string prefix)
        {
            result.Add((prefix + "ExceptionType", ex.GetType().FullName));
            result.Add((prefix + "ExceptionMessage", ex.Message));
            // StackTrace is null for an exception that was never thrown, so this value can be
            // null.
            result.Add((prefix + "ExceptionStackTrace", ex.StackTrace));

            if (ex.InnerException != null)
                AddExceptionInfo(result, ex.InnerException, prefix + "Inner.");
        }
    }
}
