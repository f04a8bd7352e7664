// Stand-in for MorseCode.ITask, which no registry serves: a covariant task interface that can be awaited.

using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MorseCode.ITask
{
    public static class TaskInterfaceExtensions
    {
        /// <summary>
        /// Wraps a task as an <see cref="ITask{TResult}"/>; awaiting it awaits the task.
        /// </summary>
        public static ITask<TResult> AsITask<TResult>(this Task<TResult> task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            return new TaskWrapper<TResult>(task);
        }

        private sealed class TaskWrapper<TResult> : ITask<TResult>
        {
            private readonly Task<TResult> task;

            public TaskWrapper(Task<TResult> task)
            {
                this.task = task;
            }

            public ITaskAwaiter<TResult> GetAwaiter()
            {
                return new TaskAwaiterWrapper<TResult>(task.GetAwaiter());
            }
        }

        private sealed class TaskAwaiterWrapper<TResult> : ITaskAwaiter<TResult>
        {
            private readonly TaskAwaiter<TResult> awaiter;

            public TaskAwaiterWrapper(TaskAwaiter<TResult> awaiter)
            {
                this.awaiter = awaiter;
            }

            public bool IsCompleted
            {
                get { return awaiter.IsCompleted; }
            }

            public TResult GetResult()
            {
                return awaiter.GetResult();
            }

            public void OnCompleted(Action continuation)
            {
                awaiter.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation)
            {
                awaiter.UnsafeOnCompleted(continuation);
            }
        }
    }
}
