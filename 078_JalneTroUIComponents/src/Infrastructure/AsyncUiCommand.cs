using System;
using System.Threading.Tasks;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// A <see cref="UiCommand{T}"/> whose work is a task; ExecuteAsync lets the caller await it.
	/// </summary>
	public class AsyncUiCommand<T> : UiCommand<T>, IAsyncCommand
	{
		private readonly Func<T, Task> _executeMethod;

		public AsyncUiCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod = null)
			: base(async parameter => await executeMethod(parameter), canExecuteMethod)
		{
			_executeMethod = executeMethod;
		}

		public Task ExecuteAsync(object parameter)
		{
			return _executeMethod((T)parameter);
		}
	}
}
