using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace JalneTro.Shared
{
    /// <summary>
    /// Runs asynchronous work synchronously, and work on a dispatcher's thread.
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

        public static void RunSync(Func<Task> task)
        {
            Task.Run(task).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Like <see cref="RunSync{T}"/>, but on a thread with a dispatcher (the UI thread) its
        /// messages are pumped until the task has finished, so work the task hands to that thread
        /// (a dialog, an event handler touching UI elements) still runs.
        /// </summary>
        public static T RunSyncWithMessageLoop<T>(Func<Task<T>> task)
        {
            if (Dispatcher.FromThread(Thread.CurrentThread) == null)
            {
                return RunSync(task);
            }

            var running = task();
            var frame = new DispatcherFrame();
            running.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
            Dispatcher.PushFrame(frame);
            return running.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the action at once on the dispatcher's own thread, otherwise queues it there.
        /// </summary>
        public static Task InvokeWithCheckAccessAsync(Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
                return Task.CompletedTask;
            }

            return dispatcher.InvokeAsync(action).Task;
        }

        /// <summary>
        /// Runs the action at once on the dispatcher's own thread, otherwise on that thread and waits.
        /// </summary>
        public static void InvokeWithCheckAccess(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public static Task<T> InvokeWithCheckAccessAsync<T>(Dispatcher dispatcher, Func<T> func)
        {
            return dispatcher.CheckAccess() ? Task.FromResult(func()) : dispatcher.InvokeAsync(func).Task;
        }
    }
}
