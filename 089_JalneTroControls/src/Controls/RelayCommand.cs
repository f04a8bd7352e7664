using System;
using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Controls.Controls
{
    /// <summary>
    /// A command whose parameter is of type <typeparamref name="T"/>, e.g. the window bound as
    /// CommandParameter. Without a can-execute predicate it can always execute.
    /// </summary>
    public class RelayCommand<T> : DelegateCommandBase
    {
        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
            : base(o => execute((T)o), canExecute == null ? (Func<object, bool>)null : o => canExecute((T)o))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }
    }
}
