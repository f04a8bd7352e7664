using System;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// Prism's command under the namespace the view models import.
	/// </summary>
	public class DelegateCommand : Microsoft.Practices.Prism.Commands.DelegateCommand
	{
		public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
			: base(executeMethod, canExecuteMethod)
		{
		}
	}

	public class DelegateCommand<T> : Microsoft.Practices.Prism.Commands.DelegateCommand<T>
	{
		public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
			: base(executeMethod, canExecuteMethod)
		{
		}
	}
}
