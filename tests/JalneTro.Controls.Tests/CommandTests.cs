using System.Collections.Generic;
using System.Windows.Input;
using JalneTro.Controls.Commanding;
using JalneTro.Controls.Controls;
using JalneTro.Controls.Prism;
using Xunit;

namespace JalneTro.Controls.Tests
{
    public class CommandTests
    {
        [Fact]
        public void DelegateCommandAsksItsPredicateAndRuns()
        {
            var canSearch = false;
            var searches = 0;
            var command = new DelegateCommand(() => searches++, () => canSearch);
            var notified = 0;
            command.CanExecuteChanged += (s, e) => notified++;

            Assert.False(((ICommand)command).CanExecute(null));
            canSearch = true;
            command.RaiseCanExecuteChanged();
            Assert.True(((ICommand)command).CanExecute(null));
            ((ICommand)command).Execute(null);

            Assert.Equal(1, notified);
            Assert.Equal(1, searches);
            Assert.True(((ICommand)new DelegateCommand(() => { })).CanExecute(null));
        }

        [Fact]
        public void ParameterCommandsHandOnTheirParameter()
        {
            var received = new List<object>();
            ICommand delegateCommand = new DelegateCommand<string>(received.Add, s => s != null);
            ICommand relayCommand = new RelayCommand<string>(received.Add, s => s == "window");

            Assert.False(delegateCommand.CanExecute(null));
            Assert.True(relayCommand.CanExecute("window"));
            Assert.False(relayCommand.CanExecute("other"));
            delegateCommand.Execute("a");
            relayCommand.Execute("window");

            Assert.Equal(new object[] { "a", "window" }, received);
        }

        [Fact]
        public void EventCommandRaisesExecutedWithTheParameter()
        {
            var command = new EventCommand();
            object sender = null;
            EventCommandExecutedArgs args = null;
            command.Executed += (s, e) => { sender = s; args = e; };

            Assert.True(command.CanExecute(null));
            command.Execute(42);

            Assert.Same(command, sender);
            Assert.Equal(42, args.Parameter);
        }
    }
}
