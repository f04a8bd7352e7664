using System;
using System.Threading.Tasks;
using MorseCode.ITask;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Runs an <see cref="ITask{TResult}"/> synchronously.
    /// </summary>
    public static class AsyncHelpersITask
    {
        /// <summary>
        /// Starts the task on the thread pool, so its continuations never need the caller's
        /// synchronization context, and blocks until it has finished. An exception of the task is
        /// thrown as it is, not wrapped.
        /// </summary>
        public static T RunSync<T>(Func<ITask<T>> task)
        {
            return Task.Run(async () => await task()).GetAwaiter().GetResult();
        }
    }
}
