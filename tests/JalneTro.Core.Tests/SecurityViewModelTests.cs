using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Security.ViewModels;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class SecurityViewModelTests
    {
        [Fact]
        public void PeoplePickerSearchesOnlyOnlineAndListsTheFoundAccountsByName()
        {
            var online = false;
            var asked = new List<string>();
            var viewModel = new JalneTroPeoplePickerViewModel(() => online, true, false, (term, max, users, groups) =>
            {
                asked.Add($"{term}|{users}|{groups}");
                return new[] { new SecurityAccount { Name = "Zoe" }, new SecurityAccount { Name = "Ann" } };
            });
            viewModel.SearchText = "  an ";

            Assert.False(viewModel.SearchCommand.CanExecute());

            online = true;
            viewModel.SearchCommand.Execute();

            Assert.Equal(new[] { "an|True|False" }, asked);
            Assert.Equal(new[] { "Ann", "Zoe" }, viewModel.Results.Select(a => a.Name));
        }
    }
}
