using System;
using System.Threading;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Takes the locks of a <see cref="ReaderWriterLockSlim"/> for a <c>using</c> block.
    /// </summary>
    public static class ReaderWriterLockSlimExtensions
    {
        /// <summary>
        /// Enters the read lock; disposing the result leaves it.
        /// </summary>
        public static IDisposable AcquireReadLock(this ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterReadLock();
            return new Releaser(readerWriterLock.ExitReadLock);
        }

        /// <summary>
        /// Enters the write lock; disposing the result leaves it.
        /// </summary>
        public static IDisposable AcquireWriteLock(this ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterWriteLock();
            return new Releaser(readerWriterLock.ExitWriteLock);
        }

        private sealed class Releaser : IDisposable
        {
            private readonly Action exit;

            public Releaser(Action exit)
            {
                this.exit = exit;
            }

            public void Dispose()
            {
                this.exit();
            }
        }
    }
}
