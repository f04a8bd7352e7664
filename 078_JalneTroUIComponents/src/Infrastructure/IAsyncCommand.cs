/*
 * A command that can also be run with a parameter and awaited as a Task.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace JalneTro.UI.Components.Infrastructure
{
	public interface IAsyncCommand : ICommand
	{
		Task ExecuteAsync(object parameter);
	}
}
