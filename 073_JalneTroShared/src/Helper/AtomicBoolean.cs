using System;
using System.Diagnostics;
using System.Threading;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// A boolean value that can be updated atomically. Reads and writes to a boolean
    /// value are atomic by default and so the volatile keyword is not needed on non 64bit
    /// fields.
    /// </summary>
    [DebuggerDisplay("AtomicBool:{ToString()}")]
    public class AtomicBoolean
    {
        /// <summary>
        /// Stored as int because Interlocked.CompareExchange has no bool overload; only 0 and 1 are
        /// ever stored.
        /// </summary>
        private const int FalseValue = 0;
        private const int TrueValue = 1;
        private int _value;

        /// <summary>
        /// Creates a new AtomicBoolean with the given initial value.
        /// </summary>
        /// <param name="initialValue">the initial value</param>
        public AtomicBoolean(bool initialValue)
        {
            _value = initialValue ? 1 : 0;
        }

        /// <summary>
        /// True or false.
        /// </summary>
        public bool Value
        {
            get
            {
                return _value == 1;
            }
            set
            {
                _value = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Sets variable to true if it is false.
        /// </summary>
        /// <returns>True if was false</returns>
        public bool SetToTrue()
        {
            // CompareExchange returns the prior value, so only the one caller that saw 0 and
            // stored 1 gets true; racing callers get false.
            return Interlocked.CompareExchange(ref _value, TrueValue, FalseValue) == FalseValue;
        }

        /// <summary>
        /// Sets variable to false if it is true.
        /// </summary>
        /// <returns>True if was true</returns>
        public bool SetToFalse()
        {
            // Same as SetToTrue in reverse: true only for the caller that moved 1 to 0; if already
            // false, nothing changes.
            return Interlocked.CompareExchange(ref _value, FalseValue, TrueValue) == TrueValue;
        }

        /// <summary>
        /// Get the bool value of the AtomicBoolean
        /// </summary>
        public static implicit operator Boolean (AtomicBoolean x)
        {
            return x.Value;
        }

        ///<summary>
        /// Get an AtomicBoolean instance with wrapped in the bool
        ///</summary>
        public static implicit operator AtomicBoolean (Boolean x)
        {
            // Each conversion creates a new instance, so assigning a bool replaces the shared
            // object rather than changing it.
            return new AtomicBoolean(x);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
