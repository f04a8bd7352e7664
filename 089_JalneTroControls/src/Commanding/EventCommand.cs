using System;
using System.Windows.Input;

namespace JalneTro.Controls.Commanding
{
    /// <summary>
    /// A command that can always execute and hands its execution on to the subscribers of
    /// <see cref="Executed"/>, so a controller can handle a command bound in a view model.
    /// </summary>
    public class EventCommand : ICommand
    {
        public event EventHandler<EventCommandExecutedArgs> Executed;

        // Never raised: the command can always execute.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            Executed?.Invoke(this, new EventCommandExecutedArgs(parameter));
        }
    }
}
