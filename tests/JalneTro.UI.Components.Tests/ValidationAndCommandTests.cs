using System;
using System.Threading.Tasks;
using System.Windows.Input;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Shared.MessageBox;
using Xunit;

namespace JalneTro.UI.Components.Tests
{
    public class ValidationAndCommandTests
    {
        [Fact]
        public void OptionValidityFollowsItsValidationAndIsAnnounced()
        {
            var option = new TextboxMessageBoxOptions
            {
                Validation = s => string.IsNullOrWhiteSpace(s) ? "empty" : string.Empty,
                Value = ""
            };
            var announced = 0;
            option.React(nameof(option.IsValid), () => announced++);
            Assert.False(option.IsValid);

            option.Value = "name";
            Assert.True(option.IsValid);
            option.Value = "other";
            Assert.Equal(1, announced);

            var date = new DatepickerMessageBoxOptions { Validation = d => d > DateTime.Today ? "future" : null };
            date.Value = DateTime.Today.AddDays(1);
            Assert.False(date.IsValid);
            Assert.Equal(DateTime.Today.AddDays(1), date.GetValue<DateTime>());
        }

        [Fact]
        public void UiCommandAsksItsPredicateAndHandsOnItsParameter()
        {
            string received = null;
            var command = new UiCommand<string>(s => received = s, s => s != null) { Text = "OK" };

            Assert.False(((ICommand)command).CanExecute(null));
            Assert.True(command.CanExecute("a"));
            ((ICommand)command).Execute("a");

            Assert.Equal("a", received);
        }

        [Fact]
        public async Task AsyncUiCommandCanBeAwaited()
        {
            var done = false;
            var command = new AsyncUiCommand<int>(async n => { await Task.Delay(n); done = true; }, n => n > 0);

            Assert.False(command.CanExecute(0));
            await command.ExecuteAsync(10);

            Assert.True(done);
        }
    }
}
