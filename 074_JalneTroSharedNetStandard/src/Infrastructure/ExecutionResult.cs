/*
 * Collects Information, Warning and Error log messages by type, together with cancelled and
 * unknown flags, and derives one result type from them with the precedence Unknown, Cancelled,
 * Error, OK. Results are built through static factories and chained Add calls that return the same
 * instance, and Merge folds another result's messages and flags into this one. ThrowOnError turns
 * any non-OK result into an ExecutionResultException whose text comes from RenderAsEasyText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using JalneTro.Shared.NetStandard.Collections;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.NetStandard.Localization;

// ReSharper disable once CheckNamespace
namespace JalneTro.Shared.NetStandard.Infrastructure
{
    /// <summary>
    /// Represents the result of a method and may hold additional information, like warnings, messages etc.
    /// </summary>
    public class ExecutionResult
    {
        /// <summary>
        /// Lets callers write ExecutionResult.OK(value) and get the typed result, with T inferred
        /// from the argument.
        /// </summary>
        public static ExecutionResult<T> OK<T>(T result)
        {
            return ExecutionResult<T>.OK(result);
        }

        /// <summary>
        /// Each Add call uses the message's own Type as key, which keeps the group key and
        /// LogMessage.Type in step for Contains, GetOrEmpty and RemoveAll.
        /// </summary>
        private readonly MultiValueDictionary<LogMessageType, LogMessage> _logMessages = new MultiValueDictionary<LogMessageType, LogMessage>();

        protected ExecutionResult(bool isCancelled, bool isUnknown)
        {
            IsCancelled = isCancelled;
            IsUnknown = isUnknown;
        }

        public bool IsCancelled { get; private set; }

        /// <summary>
        /// Afterwards GetResultType reports Error even without treatWarningsAsError. The warnings
        /// are copied with ToArray before RemoveAll, so the loop does not read a group that has
        /// just been removed.
        /// </summary>
        public void PromoteWarningsAsErrors()
        {
            var warnings = _logMessages.GetOrEmpty(LogMessageType.Warning).ToArray();
            _logMessages.RemoveAll(LogMessageType.Warning);

            warnings.ForEach(l =>
            {
                l.Type = LogMessageType.Error;
                _logMessages.Add(LogMessageType.Error, l);
            });
        }

        public bool IsUnknown { get; private set; }
        /// <summary>
        /// Set only through SetTreatWarningsAsErrors and never cleared; Merge does not copy it from
        /// the other result.
        /// </summary>
        public bool TreatWarningsAsErrors { get; private set; }

        public static ExecutionResult OK()
        {
            return new ExecutionResult(false, false);
        }

        public static ExecutionResult Cancelled()
        {
            return new ExecutionResult(true, false);
        }

        public static ExecutionResult Unknown()
        {
            return new ExecutionResult(false, true);
        }

        /// <summary>
        /// Starts as OK and adds one error, so GetResultType then returns Error.
        /// </summary>
        public static ExecutionResult Error(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            return OK().AddError(internalMessage, message, helpLink, exception, context);
        }
        
        /// <summary>
        /// The checks run in fixed order, so a result that is unknown and also holds errors reports
        /// Unknown. Example: a result with only one warning gives OK, but Error when either the
        /// argument or TreatWarningsAsErrors is true.
        /// </summary>
        public ExecutionResultType GetResultType(bool treatWarningsAsError = false)
        {
            treatWarningsAsError = treatWarningsAsError || TreatWarningsAsErrors;

            if (IsUnknown)
                return ExecutionResultType.Unknown;

            if (IsCancelled)
                return ExecutionResultType.Cancelled;

            if (_logMessages.Contains(LogMessageType.Error) || (treatWarningsAsError && _logMessages.Contains(LogMessageType.Warning)))
                return ExecutionResultType.Error;

            return ExecutionResultType.OK;
        }

        /// <summary>
        /// Throws for every type other than OK, so Cancelled and Unknown throw as well as Error.
        /// </summary>
        public ExecutionResult ThrowOnError(bool treatWarningsAsErrors = false)
        {
            if (GetResultType(treatWarningsAsErrors || TreatWarningsAsErrors) != ExecutionResultType.OK)
                throw new ExecutionResultException(this);

            return this;
        }

        public IEnumerable<LogMessage> GetAllMessages()
        {
            return _logMessages.Values;
        }

        public ExecutionResult AddError(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            _logMessages.Add(LogMessageType.Error, new LogMessage(LogMessageType.Error, internalMessage, message, helpLink, exception, context));
            return this;
        }

        public ExecutionResult AddInfo(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            _logMessages.Add(LogMessageType.Information, new LogMessage(LogMessageType.Information, internalMessage, message, helpLink, exception, context));
            return this;
        }

        public void SetTreatWarningsAsErrors()
        {
            TreatWarningsAsErrors = true;
        }

        public ExecutionResult AddWarning(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            _logMessages.Add(LogMessageType.Warning, new LogMessage(LogMessageType.Warning, internalMessage, message, helpLink, exception, context));
            return this;
        }

        /// <summary>
        /// The other result's LogMessage objects are added, not copied, so the prefixed Context
        /// also shows in other; with the empty default prefix a null Context becomes an empty
        /// string. Either side's cancelled or unknown flag carries over.
        /// </summary>
        public ExecutionResult Merge(ExecutionResult other, string contextPrefix = "")
        {
            if (other == null)
                throw new ArgumentNullException("other");

            if (contextPrefix == null)
                throw new ArgumentNullException("contextPrefix");

            other._logMessages.Values.ForEach(v =>
            {
                v.Context = contextPrefix + v.Context;
                _logMessages.Add(v.Type, v);

            });

            IsCancelled = IsCancelled || other.IsCancelled;
            IsUnknown = IsUnknown || other.IsUnknown;

            return this;
        }

        /// <summary>
        /// Lets callers merge an optional sub-result without their own null check.
        /// </summary>
        public ExecutionResult MergeIfNotNull(ExecutionResult otherOrNull, string contextPrefix = "")
        {
            if (otherOrNull == null)
                return this;

            return Merge(otherOrNull, contextPrefix);
        }

        public IEnumerable<LogMessage> GetMessages(LogMessageType type)
        {
            IGrouping<LogMessageType, LogMessage> collection;
            if (_logMessages.TryGet(type, out collection))
                return collection;

            return new LogMessage[0];
        }

        /// <summary>
        /// Writes the type without and then with warnings counted as errors, e.g. "OK (Error)" when
        /// only warnings are present, followed by every message in full form.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(GetResultType(false));
            builder.Append(" (");
            builder.Append(GetResultType(true));
            builder.Append(")");

            return RenderMessages(builder, true, LogMessageType.Information, _logMessages.Values);
        }

        /// <summary>
        /// Keeps messages whose Type value is at least minLevelType and orders them by descending
        /// Type value. The full form writes one line per message with its fields joined by the
        /// separator; the short form writes an optional "Context - " prefix, a localized type
        /// label, each line of the user message and a blank line, and does not use the separator.
        /// </summary>
        private static string RenderMessages(StringBuilder builder, bool full, LogMessageType minLevelType, IEnumerable<LogMessage> messages, string seperator = ";")
        {
            messages = messages.Where(v => v.Type >= minLevelType).OrderByDescending(v => v.Type);
            if (full)
            {
                foreach (var message in messages)
                {
                    builder.AppendLine();
                    builder.Append(message.Type);
                    builder.Append(seperator);
                    builder.Append(message.TimeOfOccurence);
                    builder.Append(seperator);
                    builder.Append(message.Context);
                    builder.Append(seperator);
                    builder.Append(message.InternalMessage);
                    builder.Append(seperator);
                    builder.Append(message.Message);
                    builder.Append(seperator);
                    builder.Append(message.Exception);
                    builder.Append(seperator);
                    builder.Append(message.HelpLink);
                }

                return builder.ToString();
            }

            foreach (var message in messages)
            {
                if (!string.IsNullOrEmpty(message.Context))
                    builder.Append(message.Context + " - ");

                string messageTypeString = string.Empty;

                // Known types get a localized label; any other value falls back to the enum name.
                switch (message.Type)
                {
                    case LogMessageType.Information:
                        messageTypeString = Resource.LogMessageTypeInformation;
                        break;
                    case LogMessageType.Warning:
                        messageTypeString = Resource.LogMessageTypeWarning;
                        break;
                    case LogMessageType.Error:
                        messageTypeString = Resource.LogMessageTypeError;
                        break;
                    default:
                        messageTypeString = message.Type.ToString();
                        break;
                }

                builder.AppendLine(messageTypeString);
                // Splitting on all three line-end styles makes CRLF, LF and CR text render alike.
                foreach (var part in message.Message.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
                {
                    builder.AppendLine(part);
                }

                builder.AppendLine();
            }

            return builder.ToString();
        }

        public static string RenderMessages(IEnumerable<LogMessage> messages, bool full, LogMessageType minType = LogMessageType.Warning, string seperator = ";")
        {
            return RenderMessages(new StringBuilder(), full, minType, messages, seperator);
        }

        /// <summary>
        /// Warning is the minimum, so Information messages are left out of this text.
        /// </summary>
        public string RenderAsEasyText()
        {
            return RenderMessages(new StringBuilder(), false, LogMessageType.Warning, _logMessages.Values);
        }

        /// <summary>
        /// Earlier messages stay, but GetResultType now reports Cancelled ahead of any error.
        /// </summary>
        public ExecutionResult Cancel()
        {
            IsCancelled = true;
            return this;
        }

        /// <summary>
        /// Returns Value whatever the result type, so an errored result still yields its stored
        /// value.
        /// </summary>
        public T MergeAndReturnValue<T>(ExecutionResult<T> executionResult, string contextPrefix = "")
        {
            Merge(executionResult, contextPrefix);
            return executionResult.Value;
        }

        /// <summary>
        /// Merging this into a new typed result carries messages and the cancelled and unknown
        /// flags, but not TreatWarningsAsErrors.
        /// </summary>
        public ExecutionResult<T> WithValue<T>(T value)
        {
            return ExecutionResult<T>.OK(value).Merge(this);
        }
        
        /// <summary>
        /// Changes and returns the left operand, so a + b also alters a.
        /// </summary>
        public static ExecutionResult operator +(ExecutionResult a, ExecutionResult b)
        {
            return a.Merge(b);
        }

        public bool HasError(string internalMessage)
        {
            return this.GetMessages(LogMessageType.Error).Any(l => l.InternalMessage == internalMessage);
        }

        /// <summary>
        /// Returns Information even when there are no messages.
        /// </summary>
        public LogMessageType GetMaxMessageSeverity()
        {
            if (_logMessages.Contains(LogMessageType.Error))
                return LogMessageType.Error;
            if (_logMessages.Contains(LogMessageType.Warning))
                return LogMessageType.Warning;
            return LogMessageType.Information;
        }
    }

    public class ExecutionResultException : Exception
    {
        /// <summary>
        /// The exception text holds warnings and errors only.
        /// </summary>
        internal ExecutionResultException(ExecutionResult executionResult) : base(executionResult.RenderAsEasyText())
        {
            ExecutionResult = executionResult;
        }

        public ExecutionResult ExecutionResult { get; }
    }

    [Serializable()]
    public class LogMessage
    {
        public LogMessage()
        {
            // XmlSerializer benötigt
        }

        /// <summary>
        /// Both texts must contain a non-whitespace character; the time is local time at
        /// construction.
        /// </summary>
        public LogMessage(LogMessageType type, string internalMessage, string message, string helpLink, Exception exception, string context)
        {
            if (string.IsNullOrWhiteSpace(internalMessage))
                throw new ArgumentException("internalMessage cannot be empty.", "internalMessage");

            if (string.IsNullOrWhiteSpace(message))
                throw new ArgumentException("message cannot be empty.", "message");

            Type = type;
            InternalMessage = internalMessage;
            Message = message;
            HelpLink = helpLink;
            Exception = exception;
            TimeOfOccurence = DateTime.Now;
            Context = context;
        }

        [System.Xml.Serialization.XmlAttribute]
        public LogMessageType Type { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string Context { get; set; }

        /// <summary>Message for MXL api</summary>
        [System.Xml.Serialization.XmlAttribute]
        public string InternalMessage { get; set; }
        /// <summary>Message for end user</summary>
        public string Message { get; set; }
        public string HelpLink { get; set; }

        /// <summary>Original exception. Will not be serialized.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public Exception Exception { get; set; }
        //Nur fürs Serialisieren für ExecutionResult im 3. Defaultparameter
        [System.Xml.Serialization.XmlElement("Exception")]
        public string ExceptionText { get { return (Exception?.ToString()); } set { throw new NotSupportedException(); } }

        [System.Xml.Serialization.XmlAttribute]
        public DateTime TimeOfOccurence { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Type", Type);
            info.AddValue("Context", Context);
            info.AddValue("InternalMessage", InternalMessage);
            info.AddValue("Message", Message);
            info.AddValue("HelpLink", HelpLink);
            info.AddValue("Exception", Exception);
            info.AddValue("TimeOfOccurence", TimeOfOccurence);
        }
    }
}
