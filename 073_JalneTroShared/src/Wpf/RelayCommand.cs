namespace JalneTro.Shared.Wpf {
    using System;
    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// A command over a delegate; without a can-execute predicate it can always execute.
    /// </summary>
    public class RelayCommand : DelegateCommandBase {
        public RelayCommand(Action execute)
            : base(o => execute(), null) {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute == null ? (Func<object, bool>)null : o => canExecute(o)) {
        }
    }
}
