using System.Linq;
using System.Windows;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Security.Views;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public partial class SnippetPropertiesViewModel
    {
        /// <summary>
        /// Picks JalneTro users and groups, searched through the client program.
        /// </summary>
        private void AddJalneTroAccount(Window window)
        {
            var viewModel = new JalneTroPeoplePickerViewModel(() => IsOnline, true, true, (searchTerm, maxCount, includeUsers, includeGroups) =>
            {
                using (var client = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()))
                {
                    return client.Service.FindJalneTroUserOrGroups(searchTerm, maxCount, includeUsers, includeGroups).ToList();
                }
            });
            var view = new JalneTroPeoplePicker { DataContext = viewModel, Owner = window };
            if (view.ShowDialog() != true)
            {
                return;
            }

            foreach (var account in viewModel.SelectedResults.Where(x => x != null).ToList())
            {
                AddPermission(account);
            }
        }
    }
}
