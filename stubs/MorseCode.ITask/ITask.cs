// Stand-in for MorseCode.ITask, which no registry serves: a covariant task interface that can be awaited.

namespace MorseCode.ITask
{
    /// <summary>
    /// A task whose result type is covariant, so an ITask&lt;Derived&gt; can be used as an ITask&lt;Base&gt;.
    /// </summary>
    /// <typeparam name="TResult">Type of the result.</typeparam>
    public interface ITask<out TResult>
    {
        ITaskAwaiter<TResult> GetAwaiter();
    }
}
