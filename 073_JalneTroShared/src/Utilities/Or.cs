/*
 * A value that holds either a T1 or a T2, set by whichever constructor or implicit conversion was
 * used. The HasT1 and HasT2 flags record which side is present.
 */
using System;

namespace JalneTro.Shared.Utilities
{
    public struct Or<T1, T2>
    {
        private readonly T1 _field1;
        private readonly T2 _field2;

        public Or(T1 t1Value)
        {
            HasT1 = true;
            HasT2 = false;
            _field1 = t1Value;
            _field2 = default(T2);
        }

        public Or(T2 t2Value)
        {
            HasT1 = false;
            HasT2 = true;
            _field1 = default(T1);
            _field2 = t2Value;
        }

        /// <summary>
        /// Reading the side that was not set throws NotSupportedException instead of returning a
        /// default.
        /// </summary>
        public T1 Field1
        {
            get
            {
                if (!HasT1)
                {
                    throw new NotSupportedException();
                }

                return _field1;
            }
        }

        public T2 Field2
        {
            get
            {
                if (!HasT2)
                {
                    throw new NotSupportedException();
                }

                return _field2;
            }
        }

        /// <summary>
        /// A default(Or) created without a constructor has both flags false, so both accessors
        /// throw.
        /// </summary>
        public bool HasT1 { get; }
        public bool HasT2 { get; }

        /// <summary>
        /// The explicit casts read through Field1 and Field2, so casting to the unset side throws.
        /// </summary>
        public static explicit operator T1(Or<T1, T2> value)
        {
            return value.Field1;
        }

        public static explicit operator T2(Or<T1, T2> value)
        {
            return value.Field2;
        }

        public static implicit operator Or<T1, T2>(T1 value)
        {
            return new Or<T1, T2>(value);
        }

        public static implicit operator Or<T1, T2>(T2 value)
        {
            return new Or<T1, T2>(value);
        }
    }
}
