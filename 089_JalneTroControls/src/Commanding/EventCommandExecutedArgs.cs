using System;

namespace JalneTro.Controls.Commanding
{
    /// <summary>
    /// Arguments of <see cref="EventCommand.Executed"/>: the command parameter.
    /// </summary>
    public class EventCommandExecutedArgs : EventArgs
    {
        public EventCommandExecutedArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}
