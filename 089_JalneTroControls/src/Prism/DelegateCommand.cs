using System;
using Microsoft.Practices.Prism.Commands;

namespace JalneTro.Controls.Prism
{
    /// <summary>
    /// A command without parameter; without a can-execute delegate it can always execute.
    /// RaiseCanExecuteChanged comes from <see cref="DelegateCommandBase"/>.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
            : base(o => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod())
        {
            if (executeMethod == null) throw new ArgumentNullException(nameof(executeMethod));
        }
    }

    /// <summary>
    /// A command whose parameter is of type <typeparamref name="T"/>.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
            : base(o => executeMethod((T)o), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod((T)o))
        {
            if (executeMethod == null) throw new ArgumentNullException(nameof(executeMethod));
        }
    }
}
