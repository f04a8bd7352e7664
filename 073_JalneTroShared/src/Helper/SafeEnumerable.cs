/*
 * Wraps a sequence so that each enumeration holds a Monitor lock on a shared object from
 * GetEnumerator until the enumerator is disposed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    public class SafeEnumerable<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> m_Inner;

        private readonly object m_Lock;

        public SafeEnumerable(IEnumerable<T> inner, object @lock)
        {
            m_Lock = @lock;
            m_Inner = inner;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Each call takes the lock at once, in the SafeEnumerator constructor.
            return new SafeEnumerator<T>(m_Inner.GetEnumerator(), m_Lock);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
