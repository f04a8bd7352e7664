using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.ServiceAdapter;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// Finds JalneTro users and groups by name through a search function, which needs the service;
    /// offline nothing is searched. The view keeps SelectedResults in step with its selection.
    /// </summary>
    public class JalneTroPeoplePickerViewModel : NotificationObject
    {
        private const int MaxResults = 50;

        private readonly Func<bool> _isOnline;
        private readonly bool _includeUsers;
        private readonly bool _includeGroups;
        private readonly Func<string, int, bool, bool, IEnumerable<SecurityAccount>> _search;
        private string _searchText;

        public JalneTroPeoplePickerViewModel(Func<bool> isOnline, bool includeUsers, bool includeGroups, Func<string, int, bool, bool, IEnumerable<SecurityAccount>> search)
        {
            _isOnline = isOnline;
            _includeUsers = includeUsers;
            _includeGroups = includeGroups;
            _search = search;
            Results = new ObservableCollection<SecurityAccount>();
            SelectedResults = new ObservableCollection<SecurityAccount>();
            SearchCommand = new DelegateCommand(Search, CanSearch);
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaisePropertyChanged(() => SearchText);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public ObservableCollection<SecurityAccount> Results { get; }

        public ObservableCollection<SecurityAccount> SelectedResults { get; }

        public DelegateCommand SearchCommand { get; }

        /// <summary>
        /// The search of the JalneTro organization web service.
        /// </summary>
        public static IEnumerable<SecurityAccount> SearchViaOrganizationWebServiceClient(string searchTerm, int maxCount, bool includeUsers, bool includeGroups)
        {
            using (var client = WcfProxyFactory.CreateInstance<OrganizationWebServiceClient>())
            {
                return client.FindJalneTroUserOrGroups(searchTerm, maxCount, includeUsers, includeGroups) ?? new List<SecurityAccount>();
            }
        }

        private bool CanSearch()
        {
            return !string.IsNullOrWhiteSpace(SearchText) && _isOnline();
        }

        private void Search()
        {
            SelectedResults.Clear();
            Results.Clear();
            foreach (var account in _search(SearchText.Trim(), MaxResults, _includeUsers, _includeGroups).OrderBy(x => x.Name))
            {
                Results.Add(account);
            }
        }
    }
}
