/*
 * Enumerator that holds a Monitor lock on the given object for its whole lifetime: the lock is
 * entered in the constructor and exited in Dispose. Every member checks that it runs on the
 * creating thread, because Monitor.Exit must come from the thread that entered. Other threads
 * wanting the same lock block until disposal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    public class SafeEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator<T> inner;
        private readonly object lockObj;
        private int threadId;

        public SafeEnumerator(IEnumerator<T> inner, object @lock)
        {
            this.inner = inner;
            this.lockObj = @lock;
            // Monitor is reentrant, so the owning thread can nest enumerations on the same lock
            // object, and each one must be disposed to release the lock fully.
            Monitor.Enter(this.lockObj);
            this.threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public void Dispose()
        {
            CheckAccess();
            Monitor.Exit(lockObj);
        }

        private void CheckAccess()
        {
            if (threadId != Thread.CurrentThread.ManagedThreadId)
            {
                throw new System.NotSupportedException("SafeEnumerator can only be used from one thread!");
            }
        }

        public bool MoveNext()
        {
            CheckAccess();
            return inner.MoveNext();
        }

        public void Reset()
        {
            CheckAccess();
            inner.Reset();
        }

        public T Current
        {
            get
            {
                CheckAccess();
                return inner.Current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                CheckAccess();
                return Current;
            }
        }
    }
}
