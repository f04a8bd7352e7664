// Stand-in for MorseCode.ITask, which no registry serves: a covariant task interface that can be awaited.

using System.Runtime.CompilerServices;

namespace MorseCode.ITask
{
    /// <summary>
    /// Awaiter of an <see cref="ITask{TResult}"/>, so that <c>await</c> works on it.
    /// </summary>
    /// <typeparam name="TResult">Type of the result.</typeparam>
    public interface ITaskAwaiter<out TResult> : ICriticalNotifyCompletion
    {
        bool IsCompleted { get; }

        TResult GetResult();
    }
}
