using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace JalneTro.Core.Helper
{
    public static class ThreadHelper
    {
        /// <summary>
        /// Runs the action on a thread-pool thread without waiting for it.
        /// </summary>
        public static void RunBackground(Action action)
        {
            Task.Run(action);
        }

        /// <summary>
        /// Runs the function on a new STA thread (Office and WPF objects need one) and waits for
        /// it; an exception of the function is rethrown here.
        /// </summary>
        public static T ExecuteAsSTA<T>(Func<T> function)
        {
            T result = default;
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            error?.Throw();
            return result;
        }
    }
}
