namespace JalneTro.AddIn.Shared.AddInCommunication
{
    using System;
    using System.Threading;

    /// <summary>
    /// Simplifies the process of serializing coordination with a <see cref="Mutex"/> through the use of the <c>using</c> statement
    /// </summary>
    internal class MutexLock : IDisposable
    {
        /// <summary>
        /// The constructor blocks until the mutex is acquired, so the object exists only while the
        /// lock is held.
        /// </summary>
        public MutexLock(Mutex mutex)
        {
            this.Mutex = mutex;
            mutex.WaitOne();
        }

        public Mutex Mutex { get; private set; }

        /// <summary>
        /// Must run on the thread that constructed this object, because a mutex can only be
        /// released by the thread that owns it.
        /// </summary>
        public void Dispose()
        {
            this.Mutex.ReleaseMutex();
        }
    }
}
