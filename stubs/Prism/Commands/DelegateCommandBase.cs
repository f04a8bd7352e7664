// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: DelegateCommandBase.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// An <see cref="ICommand"/> whose Execute and CanExecute are delegates.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;
        private readonly List<EventHandler> canExecuteChangedHandlers = new List<EventHandler>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null) throw new ArgumentNullException(nameof(executeMethod));

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { lock (this.canExecuteChangedHandlers) this.canExecuteChangedHandlers.Add(value); }
            remove { lock (this.canExecuteChangedHandlers) this.canExecuteChangedHandlers.Remove(value); }
        }

        /// <summary>
        /// Tells the listeners to ask CanExecute again. Called on another thread than the one that made
        /// the command, the listeners are posted to that thread's synchronization context.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler[] handlers;
            lock (this.canExecuteChangedHandlers)
            {
                handlers = this.canExecuteChangedHandlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                if (this.synchronizationContext != null && this.synchronizationContext != SynchronizationContext.Current)
                {
                    this.synchronizationContext.Post(state => handler(this, EventArgs.Empty), null);
                }
                else
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        protected void Execute(object parameter)
        {
            this.executeMethod(parameter);
        }

        protected bool CanExecute(object parameter)
        {
            return this.canExecuteMethod == null || this.canExecuteMethod(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            this.Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return this.CanExecute(parameter);
        }
    }
}
