/*
 * Adds a Value to the base result and hides the factories, Add, ThrowOnError and Merge with
 * versions that call the base member and return this as ExecutionResult<T>, so fluent chains keep
 * T. Since they are hidden with new rather than overridden, a call through an
 * ExecutionResult-typed reference gets the base version and its untyped return.
 */
using System;

// ReSharper disable once CheckNamespace
namespace JalneTro.Shared.NetStandard.Infrastructure
{
    /// <summary>
    /// Represents the result of a method and may hold additional information, like warnings, messages etc.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ExecutionResult<T> : ExecutionResult
    {
        protected ExecutionResult(T value, bool isCancelled, bool isUnknown) : base(isCancelled, isUnknown)
        {
            Value = value;
        }

        public T Value { get; }

        public static ExecutionResult<T> OK(T value)
        {
            return new ExecutionResult<T>(value, false, false);
        }

        public static new ExecutionResult<T> Error(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            // The value is default(T), e.g. null for reference types or 0 for int.
            return OK(default (T)).AddError(internalMessage, message, helpLink, exception, context);
        }

        /// <summary>
        /// A value can be kept with a cancelled result, but GetResultType still reports Cancelled.
        /// </summary>
        public static new ExecutionResult<T> Cancelled(T value = default (T))
        {
            return new ExecutionResult<T>(value, true, false);
        }

        public static new ExecutionResult<T> Unknown(T value = default (T))
        {
            return new ExecutionResult<T>(value, false, true);
        }
        

        public new ExecutionResult<T> AddWarning(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            base.AddWarning(internalMessage, message, helpLink, exception, context);
            return this;
        }

        public new ExecutionResult<T> AddInfo(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            base.AddInfo(internalMessage, message, helpLink, exception, context);
            return this;
        }

        public new ExecutionResult<T> AddError(string internalMessage, string message, string helpLink = null, Exception exception = null, string context = null)
        {
            base.AddError(internalMessage, message, helpLink, exception, context);
            return this;
        }

        public new ExecutionResult<T> ThrowOnError(bool treatWarningsAsErrors = false)
        {
            // The thrown exception refers to this typed instance.
            base.ThrowOnError(treatWarningsAsErrors);
            return this;
        }

        public new ExecutionResult<T> Merge(ExecutionResult other, string contextPrefix = "")
        {
            base.Merge(other, contextPrefix);
            return this;
        }

        public new ExecutionResult<T> MergeIfNotNull(ExecutionResult otherOrNull, string contextPrefix = "")
        {
            base.MergeIfNotNull(otherOrNull, contextPrefix);
            return this;
        }
    }
}
