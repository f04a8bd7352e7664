using System;
using System.Threading.Tasks;

namespace JalneTro.Shared
{
    /// <summary>
    /// Runs asynchronous work synchronously.
    /// </summary>
    public static class AsyncHelpers
    {
        /// <summary>
        /// Starts the task on the thread pool, so its continuations never need the caller's
        /// synchronization context, and blocks until it has finished. An exception of the task is
        /// thrown as it is, not wrapped.
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> task)
        {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }
}
