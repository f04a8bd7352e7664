/*
 * Backs an editor window that lists global configuration or translation entries, grouped by key,
 * with search, sorting, rename, duplicate, copy-id and encryption actions. GroupsAll holds every
 * loaded group and its EntriesAll. GroupsVisible and each group's EntriesVisible hold the subset
 * the current search lets through. Search_Execute, PerformSort, the rename and duplicate actions
 * and ReloadAsync all rebuild those visible lists and then restore SelectedGroup and SelectedEntry
 * by key. Repository change events either reload the data or, when there are unsaved edits, only
 * raise HasBackgroundChanges. SetUiDispatcher must run before ReloadAsync or the change
 * subscription, because both hand _uiDispatcher on to other code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using FontAwesome.WPF;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Controls.XmlEditor;
using JalneTro.Core.Helper;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.Security.Cryptography;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.Shared.MessageBox;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    /// <summary>
    /// View model for one editor window; IsTranslation chooses between translation and
    /// configuration data for its whole lifetime, and IAutoCompletionHandler supplies placeholder
    /// completion to the text editor.
    /// </summary>
    public class GlobalProviderConfigurationViewModel : ChangeViewModel, IAutoCompletionHandler
    {
        #region Fields

        /// <summary>
        /// Built from the enum names, so the prefixes are "changedsince:" and "changedby:";
        /// SearchQuery matches these and the filter dialogs build terms with the same pattern.
        /// </summary>
        private static readonly string s_changedSincePrefix = SearchTermPrefix.ChangedSince.ToString().ToLowerInvariant() + ":";
        private static readonly string s_changedByPrefix = SearchTermPrefix.ChangedBy.ToString().ToLowerInvariant() + ":";

        private GroupViewModel _selectedGroup;
        private EntryViewModel _selectedEntry;
        private LanguageViewModel[] _languages;
        private bool _isReadOnly;
        private string _searchText;
        /// <summary>
        /// Set at the start of Search_Execute and cleared in SearchFinished, so it brackets one
        /// search run and backs IsSearching.
        /// </summary>
        private readonly AtomicBoolean _isSearching;
        private Dispatcher _uiDispatcher;
        private bool _showSpecificLanguages;
        private SubscriptionToken _changeToken;
        private bool _hasBackgroundChanges;
        private readonly IDocumentFunctionModuleRegister _moduleRegister;
        private bool _isReady;
        private bool _isLoaded;
        private readonly Window _ownerWindow;
        private readonly string _currentUserLoginName;
        /// <summary>
        /// Fixed once at construction and only used to fill NoSearchResultText, so it does not move
        /// forward if the window stays open past midnight.
        /// </summary>
        private readonly string _yesterdayDateString;
        private SortByEnum _sortedBy;
        private bool _sortedByAsc;

        #endregion

        #region Constructor

        /// <summary>
        /// Reads IDocumentFunctionModuleRegister from the service locator, so a locator must be
        /// configured before construction.
        /// </summary>
        public GlobalProviderConfigurationViewModel(bool isTranslation, Window ownerWindow, string currentUserLoginName)
        {
            _isSearching = false;
            _yesterdayDateString = DateTime.Now.AddDays(-1).ToShortDateString();
            _ownerWindow = ownerWindow;
            _currentUserLoginName = currentUserLoginName;
            IsTranslation = isTranslation;
            _moduleRegister = ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();

            // Navigation, search, sorting and status properties are passed to Untrack, while
            // GroupsAll goes to TrackCollection below; PerformSort uses the same pair of calls
            // around its reordering.
            Untrack(nameof(SelectedGroup));
            Untrack(nameof(SelectedEntry));
            Untrack(nameof(SearchText));
            Untrack(nameof(IsSearching));
            Untrack(nameof(HasSelectedEntry));
            Untrack(nameof(ShowSpecificLanguages));
            Untrack(nameof(HasSpecificLanguage));
            Untrack(nameof(ChangeToken));
            Untrack(nameof(HasBackgroundChanges));
            Untrack(nameof(ElementCountInfo));
            Untrack(nameof(SortedByAsc));
            Untrack(nameof(IsReady));
            Untrack(nameof(IsReadOnly));

            GroupsAll = this.TrackCollection(new ItemObservableCollection<GroupViewModel>());
            GroupsVisible = new ObservableCollection<GroupViewModel>();
            SearchCommand = new DelegateCommand(Search_Execute);
            RenameCommand = new DelegateCommand(RenameEntry, () => HasSelectedEntry);
            RenameGroupCommand = new DelegateCommand(RenameGroup, () => SelectedGroup != null);
            DuplicateCommand = new DelegateCommand(Duplicate, () => HasSelectedEntry);
            CopyIdCommand = new DelegateCommand(CopyId, () => HasSelectedEntry);
            // Each group change selects that group's first visible entry; Search_Execute and
            // PerformSort override this afterwards through SetSelectedElement.
            React(nameof(SelectedGroup), () => SelectedEntry = SelectedGroup?.EntriesVisible?.FirstOrDefault());
            React(nameof(SelectedGroup), RenameGroupCommand.RaiseCanExecuteChanged);
            // These commands only need an entry, so they are refreshed through HasSelectedEntry,
            // which the SelectedEntry setter raises on every assignment.
            React(nameof(HasSelectedEntry), RenameCommand.RaiseCanExecuteChanged);
            React(nameof(HasSelectedEntry), DuplicateCommand.RaiseCanExecuteChanged);
            React(nameof(HasSelectedEntry), CopyIdCommand.RaiseCanExecuteChanged);

            EncryptCommand = new UiCommand<object>(EncryptCustomToolbarCommand, EncryptCustomToolbarCommand_CanExecute);

            SortByItems = new Dictionary<SortByEnum, string>
            {
                { SortByEnum.Name, Resource.GlobalProvidersWindow_SortByName },
                { SortByEnum.ChangeDate, Resource.GlobalProvidersWindow_SortByChangeDate }
            };
            // The first entry of SortByItems becomes the initial choice; this sets
            // SortBySelectedItemEnum only and does not sort anything.
            SortBySelectedItemEnum = SortByItems.First().Key;
            SortByReverseOrderCommand = new DelegateCommand(SortByReverseOrder);
            SortByItemSelectionChangedCommand = new DelegateCommand(SortByItemSelectionChanged);

            FilterByChangedSinceCommand = new DelegateCommand(FilterByChangedSince);
            FilterByUserCommand = new DelegateCommand(FilterByUser);

            // Written to the field directly, so no change notification is raised during
            // construction.
            _sortedByAsc = true;
        }

        #endregion

        #region Repository change events

        /// <summary>
        /// Subscribes at most once: the ChangeToken check makes repeated calls do nothing while a
        /// token is held, and the event type matches the entity type chosen by IsTranslation.
        /// </summary>
        internal void SubscribeRepositoryChangeEvents()
        {
            if (this.ChangeToken == null)
            {
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

                if (IsTranslation)
                {
                    this.ChangeToken = eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalTranslation, Guid>>().Subscribe(args => OnRepositoryChanged());
                }
                else
                {
                    this.ChangeToken = eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalConfiguration, Guid>>().Subscribe(args => OnRepositoryChanged());
                }
            }
        }

        /// <summary>
        /// When the view model has unsaved edits (Changed), a reload would replace them, so the
        /// change is only flagged through HasBackgroundChanges; otherwise the data is reloaded at
        /// once.
        /// </summary>
        private void OnRepositoryChanged()
        {
            // we can only manipulate any view model on the thread that was used to create it
            AsyncHelpers.InvokeWithCheckAccessAsync(_uiDispatcher, () =>
            {
                if (Changed)
                {
                    HasBackgroundChanges = true;
                }
                else
                {
                    // The returned task is not awaited, so the dispatcher callback ends before the
                    // reload is done; ReloadAsync signals completion itself through IsReady.
                    ReloadAsync();
                }
            });
        }

        /// <summary>
        /// Must be called with the same IsTranslation as the subscription, since it unsubscribes
        /// from the event type chosen by that flag.
        /// </summary>
        internal void UnsubscribeRepositoryChangeEvents()
        {
            if (this.ChangeToken != null)
            {
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                if (IsTranslation)
                {
                    eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalTranslation, Guid>>().Unsubscribe(this.ChangeToken);
                }
                else
                {
                    eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalConfiguration, Guid>>().Unsubscribe(this.ChangeToken);
                }
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// The body runs only when SetToTrue returns true; SearchFinished sets the flag back to
        /// false. The key of the current entry is read before the lists are rebuilt so the
        /// selection can be restored afterwards.
        /// </summary>
        private void Search_Execute()
        {
            if (_isSearching.SetToTrue())
            {
                Refresh(nameof(IsSearching));
                var query = _searchText;
                var selectedKey = this.SelectedEntry?.Key;

                // An empty or whitespace-only query needs no matching: every group and every entry
                // becomes visible again.
                if (string.IsNullOrWhiteSpace(query))
                {
                    // quick reset of search state
                    GroupsVisible.Clear();
                    GroupsVisible.AddRange(GroupsAll);
                    GroupsVisible.ForEach(group =>
                    {
                        group.EntriesVisible.Clear();
                        group.EntriesVisible.AddRange(group.EntriesAll);
                    });
                    SearchFinished();
                    SetSelectedElement(selectedKey);
                    RaisePropertyChanged(nameof(ElementCountInfo));
                    return;
                }

                // SearchQuery pulls out a "changedsince:" date or a "changedby:" user, and each
                // entry's IsSearchMatch decides whether it fits.
                var searchQuery = new SearchQuery(query);
                // EntriesVisible is filled inside the Where callback, which runs once per group at
                // ToArray. A group with no match keeps its earlier EntriesVisible but is left out
                // of GroupsVisible.
                var filteredGroups = GroupsAll.Where(group =>
                {
                    var filteredEntries = group.EntriesAll.Where(entry => entry.IsSearchMatch(searchQuery)).ToArray();

                    if (filteredEntries.Any())
                    {
                        group.EntriesVisible.Clear();
                        group.EntriesVisible.AddRange(filteredEntries);
                    }

                    return filteredEntries.Any();
                }).ToArray();

                // GroupsVisible is replaced only after the filtering is done, so the bound list
                // changes in one clear-and-add step.
                GroupsVisible.Clear();
                GroupsVisible.AddRange(filteredGroups);

                SearchFinished();
                SetSelectedElement(selectedKey);
                RaisePropertyChanged(nameof(ElementCountInfo));
            }
        }

        /// <summary>
        /// Picks a fallback selection after a search, pushes the search term into the selected
        /// entry's local search, and then releases the _isSearching flag.
        /// </summary>
        private void SearchFinished()
        {
            // select first group if any
            if (this.SelectedGroup == null)
            {
                this.SelectedGroup = this.GroupsVisible.FirstOrDefault();
            }

            // select first element if the selected one was filtered out
            if (SelectedGroup?.EntriesVisible?.Contains(SelectedEntry) == false)
            {
                SelectedEntry = SelectedGroup.EntriesVisible.First();
            }

            UpdateLocalSearch(this.SelectedEntry, _searchText);

            _isSearching.SetToFalse();
            Refresh(nameof(IsSearching));
        }

        /// <summary>
        /// A null key leaves the selection as it is. Otherwise the group is found from the key's
        /// group part, falling back to the first visible group, and the entry is found by exact
        /// key, falling back to that group's first visible entry.
        /// </summary>
        private void SetSelectedElement(string? selectedKey)
        {
            if (selectedKey != null)
            {
                SelectedGroup = GroupsVisible.FirstOrDefault(g => g.Key.Equals(GlobalConfigurationController.GetGroupKey(selectedKey))) ?? GroupsVisible.FirstOrDefault();

                SelectedEntry = SelectedGroup?.EntriesVisible?.FirstOrDefault(e => e.Key.Equals(selectedKey)) ?? SelectedGroup?.EntriesVisible?.FirstOrDefault();
            }
        }

        #endregion

        #region Reload

        /// <summary>
        /// Keys are saved before loading because the loaders refill GroupsAll with new view model
        /// instances. Selection is then matched by key and keeps the old object when no loaded key
        /// matches.
        /// </summary>
        public async Task ReloadAsync()
        {
            IsReady = false;
            // IsLoaded is set at the start of a load and set again through the IsReady setter at
            // the end; IsReady stays false while the load runs.
            IsLoaded = true;

            var selectedGroupKey = SelectedGroup?.Key;
            var selectedEntryKey = SelectedEntry?.Key;

            // The loader fills this view model, with change tracking suppressed, and gets
            // UiDispatcher, which is null until SetUiDispatcher has run.
            await SuppressChangeTracking(async () =>
            {
                if (IsTranslation)
                {
                    await GlobalConfigurationController.Instance.LoadTranslationViewModelsAsync(ServiceLocator.Current.GetInstance<IRepositoryProxy>(), this, UiDispatcher);
                }
                else
                {
                    await GlobalConfigurationController.Instance.LoadConfigurationViewModelsAsync(ServiceLocator.Current.GetInstance<IRepositoryProxy>(), this, UiDispatcher);
                }
            });

            this.SelectedGroup = GroupsAll.FirstOrDefault(g => g.Key == selectedGroupKey) ?? this.SelectedGroup;
            this.SelectedEntry = this.SelectedGroup?.EntriesAll.FirstOrDefault(e => e.Key == selectedEntryKey) ?? this.SelectedEntry;

            // Reloaded data matches the repository, so the background-change flag and the Changed
            // state are both cleared before IsReady is set.
            HasBackgroundChanges = false;
            ResetChanged();
            IsReady = true;
        }

        #endregion

        #region Dispatcher

        /// <summary>
        /// With no argument, this takes the dispatcher of the calling thread, so it must be called
        /// from the UI thread that created the view model.
        /// </summary>
        public void SetUiDispatcher(Dispatcher? dispatcher = null)
        {
            _uiDispatcher = dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region SortBy

        /// <summary>
        /// The direction is flipped before PerformSort, so the flip is kept even when PerformSort
        /// returns early because nothing is visible.
        /// </summary>
        private void SortByReverseOrder()
        {
            SortedByAsc = !SortedByAsc;
            PerformSort(SortBySelectedItemEnum, SortedByAsc);
        }

        /// <summary>
        /// Switching the sort key resets the direction: name sorts ascending and change date sorts
        /// descending, so the newest changes come first.
        /// </summary>
        private void SortByItemSelectionChanged()
        {
            switch (SortBySelectedItemEnum)
            {
                case SortByEnum.Name:
                    SortedByAsc = true;
                    break;
                case SortByEnum.ChangeDate:
                    SortedByAsc = false;
                    break;
            }

            PerformSort(SortBySelectedItemEnum, SortedByAsc);
        }

        /// <summary>
        /// Reorders only GroupsVisible and each group's EntriesVisible; GroupsAll and EntriesAll
        /// keep their order. With no visible group it returns before SortedBy or SortedByAsc is
        /// updated.
        /// </summary>
        private void PerformSort(SortByEnum sortedBy, bool sortedByAsc)
        {
            if (!GroupsVisible.Any())
            {
                return;
            }

            SortedBy = sortedBy;
            SortedByAsc = sortedByAsc;

            // remember when we're sorting
            var selectedKey = this.SelectedEntry?.Key;

            // prevent re-sorts when change tracking is active
            UntrackCollections();

            // Both selectors use the same rule: by key, or by NewestModifiedOnDate, for groups and
            // for entries. Values are boxed to object so one delegate type can hold either.
            Func<GroupViewModel, object> keySelector;
            Func<EntryViewModel, object> keySelectorEntries;
            switch (this._sortedBy)
            {
                case SortByEnum.Name:
                    keySelector = g => g.Key;
                    keySelectorEntries = g => g.Key;
                    break;
                case SortByEnum.ChangeDate:
                    keySelector = g => g.NewestModifiedOnDate;
                    keySelectorEntries = g => g.NewestModifiedOnDate;
                    break;
                default:
                    throw new InvalidOperationException($"Unknown value for {nameof(SortByEnum)}: {_sortedBy}");
            }

            GroupsVisible.Sort(keySelector, sortedByAsc);

            // Each group's sort also runs inside that group's own SuppressChangeTracking, and
            // TrackCollections restores tracking on GroupsAll and every EntriesAll afterwards.
            UntrackCollections();
            foreach (var group in GroupsVisible)
            {
                group.SuppressChangeTracking(() =>
                {
                    group.EntriesVisible.Sort(keySelectorEntries, sortedByAsc);
                });
            }

            TrackCollections();

            // The selection is restored by the key read before sorting, so the same entry stays
            // selected after the reorder.
            SetSelectedElement(selectedKey);
        }

        /// <summary>
        /// Covers GroupsAll and the EntriesAll of every group present now; TrackCollections below
        /// reverses exactly the same set.
        /// </summary>
        private void UntrackCollections()
        {
            this.UntrackCollection(this.GroupsAll);
            GroupsAll.ForEach(g => this.UntrackCollection(g.EntriesAll));
        }

        private void TrackCollections()
        {
            this.TrackCollection(this.GroupsAll);
            GroupsAll.ForEach(g => this.TrackCollection(g.EntriesAll));
        }

        public Dictionary<SortByEnum, string> SortByItems { get; }

        public SortByEnum SortBySelectedItemEnum { get; set; }

        public enum SortByEnum
        {
            Name,
            ChangeDate
        }

        public SortByEnum SortedBy
        {
            get => _sortedBy;
            // Set inside SuppressChangeTracking, so a sort never counts as an edit.
            private set => SuppressChangeTracking(() => RaisePropertyChanged(ref _sortedBy, value));
        }

        public bool SortedByAsc
        {
            get => _sortedByAsc;
            private set => SuppressChangeTracking(() =>
            {
                RaisePropertyChanged(ref _sortedByAsc, value);
                // The tooltip is computed from SortedByAsc, so it is raised by hand together with
                // it.
                RaisePropertyChanged(nameof(SortedByAscToolTip));
            });
        }

        public string SortedByAscToolTip => SortedByAsc ? Resource.GlobalProvidersWindow_SortToolTipAsc : Resource.GlobalProvidersWindow_SortToolTipDesc;

        public ICommand SortByReverseOrderCommand { get; }
        public ICommand SortByItemSelectionChangedCommand { get; }

        #endregion

        #region Filter By

        public ICommand FilterByChangedSinceCommand { get; }

        public ICommand FilterByUserCommand { get; }

        /// <summary>
        /// Opens a date dialog that defaults to yesterday and rejects any date whose day is after
        /// today; today itself is allowed.
        /// </summary>
        private void FilterByChangedSince()
        {
            GenericMessageBox.ShowDialog<bool>(_ownerWindow, Resource.GlobalProvidersControl_FilterByChangedSinceDialogTitle, Resource.GlobalProvidersControl_FilterByChangedSinceDialogText, FontAwesomeIcon.Calendar)
                .WithDateInput("date", Resource.GlobalProvidersControl_FilterByChangedSinceDialogLabel,
                               DateTime.Now.AddDays(-1), validation: val =>
                               {
                                   if (val.Date > DateTime.Now.Date)
                                   {
                                       return Resource.GlobalProvidersControl_FilterByChangedSinceDialogValidationMustBePast;
                                   }

                                   return null;
                               })
                .WithButton(Core.Resources.ButtonOK, resultObject: true, isDefault: true, isCancel: false, FontAwesomeIcon.Check)
                .WithButton(Core.Resources.ButtonCancel, resultObject: false, isDefault: false, isCancel: true, FontAwesomeIcon.Times)
                .DefaultResult(false)
                .Show((result, options) =>
                {
                    if (result)
                    {
                        var dateTime = options.GetOption<DateTime>("date");
                        // ToShortDateString uses the current culture, and SearchQuery reads the
                        // date back with DateTime.TryParse in the same culture. Example:
                        // "changedsince:" followed by the short date string.
                        var newSearch = SearchTermPrefix.ChangedSince.ToString().ToLowerInvariant() + ":" + dateTime.ToShortDateString();

                        // This only writes SearchText; the filtering itself is done by
                        // Search_Execute.
                        SearchText = newSearch;
                    }
                });
        }

        /// <summary>
        /// Opens a user-name dialog prefilled with the current login name; a blank name fails
        /// validation, so OK cannot produce an empty "changedby:" term.
        /// </summary>
        private void FilterByUser()
        {
            GenericMessageBox.ShowDialog<bool>(_ownerWindow, Resource.GlobalProvidersControl_FilterByUserDialogTitle, Resource.GlobalProvidersControl_FilterByUserDialogText, FontAwesomeIcon.User)
                            .WithTextInput("username", Resource.GlobalProvidersControl_FilterByUserDialogLabel,
                                           _currentUserLoginName, "", validation: val =>
                                                                      {
                                                                          if (string.IsNullOrWhiteSpace(val))
                                                                          {
                                                                              return Resource.GlobalProvidersControl_FilterByUserDialogValidationMustNotBeEmpty;
                                                                          }

                                                                          return null;
                                                                      })
                            .WithButton(Core.Resources.ButtonOK, resultObject: true, isDefault: true, isCancel: false, FontAwesomeIcon.Check)
                            .WithButton(Core.Resources.ButtonCancel, resultObject: false, isDefault: false, isCancel: true, FontAwesomeIcon.Times)
                            .DefaultResult(false)
                            .Show((result, options) =>
                            {
                                if (result)
                                {
                                    var userName = options.GetOption<string>("username");
                                    var newSearch = SearchTermPrefix.ChangedBy.ToString().ToLowerInvariant() + ":" + userName;

                                    SearchText = newSearch;
                                }
                            });
        }

        /// <summary>
        /// Only the names ChangedSince and ChangedBy are used here, to build the search prefixes.
        /// </summary>
        private enum SearchTermPrefix
        {
            ChangedSince,
            ChangedBy,
            None
        }

        #endregion

        #region Groups and Entries

        public ItemObservableCollection<GroupViewModel> GroupsAll { get; }

        public ObservableCollection<GroupViewModel> GroupsVisible { get; }

        /// <summary>
        /// Flattens EntriesAll of every group, so the result ignores the current search filter and
        /// is evaluated lazily on each enumeration.
        /// </summary>
        public IEnumerable<EntryViewModel> GetAllEntries()
        {
            return GroupsAll.SelectMany(e => e.EntriesAll);
        }

        #endregion

        #region SearchCommand

        public ICommand SearchCommand { get; }

        #endregion

        #region SelectedGroup

        public GroupViewModel SelectedGroup
        {
            get => _selectedGroup;
            set => RaisePropertyChanged(ref _selectedGroup, value);
        }

        #endregion

        #region SelectedEntry

        /// <summary>
        /// Each assignment refreshes HasSelectedEntry, the entry's local search and
        /// HasSpecificLanguage. It can switch ShowSpecificLanguages on but never off, so choosing
        /// an entry with specific-language values keeps those columns shown for later entries.
        /// </summary>
        public EntryViewModel SelectedEntry
        {
            get => _selectedEntry;
            set
            {
                RaisePropertyChanged(ref _selectedEntry, value);

                RaisePropertyChanged(nameof(HasSelectedEntry));

                UpdateLocalSearch(this.SelectedEntry, _searchText);

                RaisePropertyChanged(nameof(HasSpecificLanguage));
                ShowSpecificLanguages = ShowSpecificLanguages || HasSpecificLanguage;
            }
        }

        public bool HasSelectedEntry => SelectedEntry != null;

        /// <summary>
        /// Static because it acts only on its arguments. Configuration entries get the whole term,
        /// prefix included, while translation entries get the first language value containing the
        /// term marked selected; other entry types are left untouched.
        /// </summary>
        private static void UpdateLocalSearch(EntryViewModel? selectedEntry, string? searchText)
        {
            switch (selectedEntry)
            {
                case GlobalConfigurationViewModel globalConfigurationFile:
                    {
                        globalConfigurationFile.LocalSearchTerm = searchText;
                        break;
                    }
                case GlobalTranslationViewModel globalTranslationFile:
                    {
                        // local search for first language entry with matching text
                        if (!string.IsNullOrWhiteSpace(searchText))
                        {
                            // The match ignores case. A null Value gives a null comparison, which
                            // is false, so entries without text are skipped.
                            var match = globalTranslationFile.Entries.FirstOrDefault(entry => entry.Value?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
                            if (match != null)
                            {
                                match.IsSelected = true;
                            }
                        }

                        break;
                    }
            }
        }

        #endregion

        #region Languages

        public LanguageViewModel[] Languages
        {
            get => _languages;
            set => RaisePropertyChanged(ref _languages, value);
        }

        #endregion

        #region IsReadOnly

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => RaisePropertyChanged(ref _isReadOnly, value);
        }

        #endregion

        #region SearchText

        public string SearchText
        {
            get => _searchText;
            // Set inside SuppressChangeTracking, so typing a search does not count as an edit.
            // NoSearchResultText depends on it and is raised by hand.
            set => SuppressChangeTracking(() =>
            {
                RaisePropertyChanged(ref _searchText, value);
                RaisePropertyChanged(nameof(NoSearchResultText));
            });
        }

        /// <summary>
        /// Format arguments, in order: the search text, yesterday's date string fixed at
        /// construction, and the current login name.
        /// </summary>
        public string NoSearchResultText => string.Format(Resource.GlobalProvidersControl_NoSearchResult, SearchText, _yesterdayDateString, _currentUserLoginName);

        #endregion

        #region IsSearching

        public bool IsSearching => _isSearching;

        #endregion

        #region ElementCountInfo

        /// <summary>
        /// With a search active it shows visible and total counts for entries and groups; otherwise
        /// only the visible counts. Example: 3 of 10 entries in 2 of 4 groups gives format
        /// arguments 3, 10, 2, 4.
        /// </summary>
        public string ElementCountInfo
            => !string.IsNullOrEmpty(SearchText)
                   ? string.Format(Resource.GlobalProvidersControl_SearchElementCountInfo,
                                   GroupsVisible.Sum(g => g.EntriesVisible.Count),
                                   GroupsAll.Sum(g => g.EntriesAll.Count),
                                   GroupsVisible.Count,
                                   GroupsAll.Count)
                   : string.Format(Resource.GlobalProvidersControl_ElementCountInfo,
                                   GroupsVisible.Sum(g => g.EntriesVisible.Count),
                                   GroupsVisible.Count);

        #endregion

        #region Rename, Duplicate, Copy

        public DelegateCommand RenameCommand { get; }

        public DelegateCommand RenameGroupCommand { get; }

        public DelegateCommand DuplicateCommand { get; }

        public DelegateCommand CopyIdCommand { get; }

        /// <summary>
        /// Renames a group by rewriting every entry key in it and moving the entries into the group
        /// the new name points at. The lookup sets are built before the dialog opens, so validation
        /// works on the state at that moment.
        /// </summary>
        private void RenameGroup()
        {
            var groupToRename = SelectedGroup;
            // Keys from every other group: a rename collides only if a rebuilt key matches an
            // entry outside the renamed group.
            var allIds = GroupsAll.Where(g => g != groupToRename).SelectMany(g => g.EntriesAll).Select(e => e.Key).ToHashSet();
            var localKeys = groupToRename.EntriesAll.Select(e => e.LocalKey).ToHashSet();
            var oldName = groupToRename.Key;
            var groupsByKey = GroupsAll.ToDictionary(g => g.Key);

            GenericMessageBox.ShowDialog<bool>(WindowHandleHelper.GetActiveWpfWindow(), Resource.GlobalProvidersWindow_RenameWindowTitle, string.Format(Resource.GlobalProvidersWindow_RenameGroupDetail, oldName), FontAwesomeIcon.PencilSquareOutline)
                             .DefaultResult(false).InvokeCallbackOn(Dispatcher.CurrentDispatcher)
                             .WithButton(Resource.GlobalProvidersWindow_RenameOk, true, true, false)
                             .WithButton(Resource.GlobalProvidersWindow_RenameCancel, false, false, true)
                             .WithExactWidth(450)
                             .WithTextInput("name", Resource.GlobalProvidersWindow_RenameNewNameLabel, oldName, "",
                                            validation: newName =>
                                            {
                                                // Candidate keys are built as newName + "." + each
                                                // local key and intersected with the other groups'
                                                // keys. The checks run in order: same name,
                                                // collision, empty.
                                                var alreadyExistingKeys = localKeys.Select(l => newName + '.' + l).Intersect(allIds).ToArray();
                                                if (newName == oldName)
                                                {
                                                    return Resource.GlobalProvidersWindow_RenameNameSameName;
                                                }
                                                else if (alreadyExistingKeys.Any())
                                                {
                                                    var sKeys = String.Join(", ", alreadyExistingKeys.Select(k => "\"" + k + "\""));
                                                    // The list of clashing keys is capped at 50
                                                    // characters: anything of 50 or more becomes its
                                                    // first 47 characters plus "...".
                                                    sKeys = sKeys.Length < 50 ? sKeys : (sKeys.Substring(0, 47) + "...");
                                                    return string.Format(Resource.GlobalProvidersWindow_GroupRenameNameAlreadyExists, sKeys);
                                                }
                                                else if (string.IsNullOrWhiteSpace(newName))
                                                {
                                                    return Resource.GlobalProvidersWindow_RenameNameNotEmpty;
                                                }

                                                // An empty string is returned when no rule is
                                                // broken.
                                                return string.Empty;
                                            })
                             .Show((res, options) =>
                             {
                                 if (res)
                                 {
                                     var name = options.GetOption<string>("name");

                                     string newGroupName = name;
                                     string localNamePrefix = "";
                                     // A name containing a dot is split by GetGroupKey and
                                     // GetLocalKey into a new group key and a prefix that is put
                                     // before every entry's local key; without a dot the whole
                                     // name is the group key and the prefix stays empty.
                                     if (name.Contains("."))
                                     {
                                         newGroupName = GlobalConfigurationController.GetGroupKey(name);
                                         localNamePrefix = GlobalConfigurationController.GetLocalKey(name) + ".";
                                     }

                                     // detach group and adjust entries
                                     GroupsAll.Remove(groupToRename);
                                     GroupsVisible.Remove(groupToRename);
                                     groupsByKey.Remove(oldName);

                                     // Key is built from the old LocalKey before LocalKey gets the
                                     // prefix. Example: with group key G and prefix "P.", local
                                     // key "x" becomes Key "G.P.x" and LocalKey "P.x"; with no dot
                                     // and name "N", it becomes Key "N.x" and LocalKey "x".
                                     foreach (var entry in groupToRename.EntriesAll)
                                     {
                                         entry.Key = GetEntireKey(newGroupName, localNamePrefix, entry.LocalKey);
                                         entry.LocalKey = localNamePrefix + entry.LocalKey;
                                     }

                                     // EntriesAll of the renamed group is passed in as the entries
                                     // to move, so it must still be filled here; it is cleared
                                     // only afterwards.
                                     var newGroup = MoveIntoGroupOrCreate(groupToRename.EntriesAll, groupsByKey, newGroupName);
                                     this.SelectedGroup = newGroup;
                                     this.SelectedEntry = newGroup.EntriesAll.FirstOrDefault();
                                     groupToRename.EntriesAll.Clear();
                                 }
                             });
        }

        /// <summary>
        /// Joins the parts with a dot after the group only when the group is not empty; the prefix
        /// already ends in a dot. Examples: ("G", "P.", "x") gives "G.P.x", ("G", null, "x") gives
        /// "G.x", and ("", null, "x") gives "x".
        /// </summary>
        private static string GetEntireKey(string newGroupName, string localNamePrefix, string localKey)
        {
            var result = "";
            if (!string.IsNullOrEmpty(newGroupName))
            {
                result = newGroupName + ".";
            }

            if (!string.IsNullOrEmpty(localNamePrefix))
            {
                result += localNamePrefix;
            }

            result += localKey;
            return result;
        }

        /// <summary>
        /// The key set covers every entry, including the one being renamed; its own old name is
        /// caught earlier by the same-name check.
        /// </summary>
        private void RenameEntry()
        {
            var entryToRename = SelectedEntry;
            var allIds = GroupsAll.SelectMany(g => g.EntriesAll).Select(e => e.Key).ToHashSet();
            var groupsByKey = GroupsAll.ToDictionary(g => g.Key);
            var oldName = entryToRename.Key;

            GenericMessageBox.ShowDialog<bool>(WindowHandleHelper.GetActiveWpfWindow(), Resource.GlobalProvidersWindow_RenameWindowTitle, string.Format(Resource.GlobalProvidersWindow_RenameDetail, oldName), FontAwesomeIcon.PencilSquareOutline)
                             .DefaultResult(false).InvokeCallbackOn(Dispatcher.CurrentDispatcher)
                             .WithButton(Resource.GlobalProvidersWindow_RenameOk, true, true, false)
                             .WithButton(Resource.GlobalProvidersWindow_RenameCancel, false, false, true)
                             .WithExactWidth(450)
                             .WithTextInput("name", Resource.GlobalProvidersWindow_RenameNewNameLabel, oldName, "",
                                            validation: newName =>
                                            {
                                                if (newName == oldName)
                                                {
                                                    return Resource.GlobalProvidersWindow_RenameNameSameName;
                                                }
                                                else if (allIds.Contains(newName))
                                                {
                                                    return string.Format(Resource.GlobalProvidersWindow_RenameNameAlreadyExists, newName);
                                                }
                                                else if (string.IsNullOrWhiteSpace(newName))
                                                {
                                                    return Resource.GlobalProvidersWindow_RenameNameNotEmpty;
                                                }

                                                return string.Empty;
                                            })
                             .Show((res, options) =>
                             {
                                 if (res)
                                 {
                                     var name = options.GetOption<string>("name");
                                     var newGroupName = GlobalConfigurationController.GetGroupKey(name);
                                     var oldGroupName = GlobalConfigurationController.GetGroupKey(oldName);
                                     var newLocalKey = GlobalConfigurationController.GetLocalKey(name);

                                     // The search text is cleared, and the entry's LocalKey and
                                     // Key are rewritten in place; if the group part is unchanged,
                                     // the entry stays at its current position in its group.
                                     SearchText = "";
                                     entryToRename.LocalKey = newLocalKey;
                                     entryToRename.Key = GetEntireKey(newGroupName, null, newLocalKey);

                                     // Moving across groups removes the entry from both lists of
                                     // the old group, and an old group left with no entries is
                                     // dropped from GroupsAll and GroupsVisible.
                                     if (oldGroupName != newGroupName)
                                     {
                                         // detach from old group and move into new one
                                         var oldGroup = groupsByKey[oldGroupName];

                                         oldGroup.EntriesAll.Remove(entryToRename);
                                         oldGroup.EntriesVisible.Remove(entryToRename);
                                         if (!oldGroup.EntriesAll.Any())
                                         {
                                             GroupsAll.Remove(oldGroup);
                                             GroupsVisible.Remove(oldGroup);
                                         }

                                         var newGroup = MoveIntoGroupOrCreate(new[] { entryToRename }, groupsByKey, newGroupName);
                                         this.SelectedGroup = newGroup;
                                         this.SelectedEntry = entryToRename;
                                     }
                                 }
                             });
        }

        /// <summary>
        /// An existing group gets the entries merged into both of its lists in LocalKey order.
        /// Otherwise a new group is built from them and inserted into GroupsAll and GroupsVisible
        /// in Key order; groupsByKey itself is not updated.
        /// </summary>
        private GroupViewModel MoveIntoGroupOrCreate(IEnumerable<EntryViewModel> entriesToMove, Dictionary<string, GroupViewModel> groupsByKey, string newGroupKey)
        {
            GroupViewModel parentGroup;

            // add into group or create new group
            if (groupsByKey.TryGetValue(newGroupKey, out parentGroup))
            {
                // merge sorted lists to keep order
                parentGroup.EntriesAll.MergeSortedLists(entriesToMove, e => e.LocalKey);
                parentGroup.EntriesVisible.MergeSortedLists(entriesToMove, e => e.LocalKey);
            }
            else
            {
                parentGroup = new GroupViewModel(newGroupKey, entriesToMove);
                GroupsAll.InsertIntoSortedList(parentGroup, e => e.Key);
                GroupsVisible.InsertIntoSortedList(parentGroup, e => e.Key);
            }

            return parentGroup;
        }

        /// <summary>
        /// Proposes a free name by adding "*" until no entry uses it. Example: if "A.b" and "A.b*"
        /// both exist, the default is "A.b**".
        /// </summary>
        private void Duplicate()
        {
            var entryToCreateDuplicateFrom = SelectedEntry;
            var allIds = GroupsAll.SelectMany(g => g.EntriesAll).Select(e => e.Key).ToHashSet();
            var groupsByKey = GroupsAll.ToDictionary(g => g.Key);

            var nameOfExisting = entryToCreateDuplicateFrom.Key;
            var defaultDuplicateName = nameOfExisting;
            do
            {
                defaultDuplicateName += "*";
            } while (allIds.Contains(defaultDuplicateName));

            GenericMessageBox.ShowDialog<bool>(WindowHandleHelper.GetActiveWpfWindow(), Resource.GlobalProvidersWindow_DuplicateWindowTitle, string.Format(Resource.GlobalProvidersWindow_DuplicateDetail, nameOfExisting), FontAwesomeIcon.Clone)
                             .DefaultResult(false).InvokeCallbackOn(Dispatcher.CurrentDispatcher)
                             .WithButton(Resource.GlobalProvidersWindow_DuplicateOk, true, true, false)
                             .WithButton(Resource.GlobalProvidersWindow_DuplicateCancel, false, false, true)
                             .WithExactWidth(450)
                             .WithTextInput("name", Resource.GlobalProvidersWindow_DuplicateNewNameLabel, defaultDuplicateName, "",
                                            validation: newName =>
                                            {
                                                if (newName == nameOfExisting)
                                                {
                                                    return Resource.GlobalProvidersWindow_RenameNameSameName;
                                                }
                                                else if (allIds.Contains(newName))
                                                {
                                                    return string.Format(Resource.GlobalProvidersWindow_RenameNameAlreadyExists, newName);
                                                }
                                                else if (string.IsNullOrWhiteSpace(newName))
                                                {
                                                    return Resource.GlobalProvidersWindow_RenameNameNotEmpty;
                                                }

                                                return string.Empty;
                                            })
                             .Show((res, options) =>
                             {
                                 if (res)
                                 {
                                     var newName = options.GetOption<string>("name");
                                     var newGroupName = GlobalConfigurationController.GetGroupKey(newName);
                                     SearchText = "";
                                     // CreateDuplicate gets the complete new key; the group part
                                     // of that key decides which group the copy joins.
                                     var newEntry = entryToCreateDuplicateFrom.CreateDuplicate(newName);
                                     var newGroup = MoveIntoGroupOrCreate(new[] { newEntry }, groupsByKey, newGroupName);
                                     this.SelectedGroup = newGroup;
                                     this.SelectedEntry = newEntry;
                                 }
                             });
        }

        private void CopyId()
        {
            // The command is enabled only while an entry is selected, so SelectedEntry is expected
            // to be non-null here.
            Clipboard.SetText(SelectedEntry.Key);
        }

        #endregion

        #region Specific Languages

        /// <summary>
        /// True only for translation entries where at least one specific language has a non-blank
        /// value; configuration entries always give false.
        /// </summary>
        public bool HasSpecificLanguage
            => SelectedEntry is GlobalTranslationViewModel translation && translation.Entries.Any(entry => entry.Language.IsSpecific && !string.IsNullOrWhiteSpace(entry.Value));

        public bool ShowSpecificLanguages
        {
            get => _showSpecificLanguages;
            set
            {
                // The visibility update runs only when the value actually changed and Languages is
                // loaded.
                if (RaisePropertyChanged(ref _showSpecificLanguages, value) && this.Languages != null)
                {
                    UpdateLanguageVisibility();
                }
            }
        }

        #endregion

        #region ChangeToken

        public SubscriptionToken ChangeToken
        {
            get => _changeToken;
            set => RaisePropertyChanged(ref _changeToken, value);
        }

        #endregion

        #region Helper

        /// <summary>
        /// Only specific languages follow ShowSpecificLanguages; the visibility of the other
        /// languages is never touched here.
        /// </summary>
        private void UpdateLanguageVisibility()
        {
            if (Languages != null)
            {
                foreach (var language in Languages)
                {
                    if (language.IsSpecific)
                    {
                        language.IsVisible = this.ShowSpecificLanguages;
                    }
                }
            }
        }

        #endregion

        public bool IsTranslation { get; }

        #region HasBackgroundChanges

        public bool HasBackgroundChanges
        {
            get => _hasBackgroundChanges;
            set => RaisePropertyChanged(ref _hasBackgroundChanges, value);
        }

        #endregion

        #region IsReady

        public bool IsReady
        {
            get => _isReady;
            // Becoming ready refreshes the element count, because the loaders may have replaced
            // the groups, and marks the view as loaded.
            set
            {
                RaisePropertyChanged(ref _isReady, value);

                if (value)
                {
                    RaisePropertyChanged(nameof(ElementCountInfo));

                    IsLoaded = true;
                }
            }
        }

        #endregion

        #region IsLoaded

        public bool IsLoaded
        {
            get => _isLoaded;
            set => RaisePropertyChanged(ref _isLoaded, value);
        }

        #endregion

        #region Templates

        public UiCommand<object> EncryptCommand { get; }

        public Dispatcher UiDispatcher => _uiDispatcher;

        #endregion

        #region Placeholder Completion

        /// <summary>
        /// Completion is offered only when the text ends with "{D[" or "{U[". It then returns all
        /// known translation provider keywords, or an empty list if the register has none; any
        /// other input returns null.
        /// </summary>
        public IEnumerable<ICompletionData>? GetCompletionDataFor(string input)
        {
            if (input.EndsWith("{D[") || input.EndsWith("{U["))
            {
                var result = new List<ICompletionData>();
                if (_moduleRegister.TranslationProviderKeywords != null)
                {
                    _moduleRegister.TranslationProviderKeywords.ForEach((x) => result.Add(new PlaceholderCompletionData(x)));
                }

                return result;
            }

            return null;
        }

        #endregion

        #region Encrypt

        /// <summary>
        /// Repeats the CanExecute checks because the state may change between the two calls, and
        /// also does nothing when no text is selected. The argument must be the TextEditor itself,
        /// or the cast throws.
        /// </summary>
        private void EncryptCustomToolbarCommand(object arg)
        {
            var textEditor = (TextEditor)arg;
            if (IsReadOnly || !KeyContainerEx.IsAvailable(KeyContainerEx.SymmetricKey) || string.IsNullOrEmpty(textEditor.SelectedText))
            {
                return;
            }

            // The unprotected key is disposed by the using block right after the selected text is
            // replaced with its encrypted form.
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                textEditor.SelectedText = Secure.EncryptSecretString(key, textEditor.SelectedText).Value;
            }
        }

        /// <summary>
        /// Does not look at the editor's selection; an empty selection is only caught when the
        /// command runs.
        /// </summary>
        private bool EncryptCustomToolbarCommand_CanExecute(object arg)
        {
            return !IsReadOnly && KeyContainerEx.IsAvailable(KeyContainerEx.SymmetricKey);
        }

        #endregion

        #region Search query with prefix support

        /// <summary>
        /// Reads the optional filter from the raw term. SearchTerm always keeps the full text, and
        /// at most one of the two optional values is set.
        /// </summary>
        internal class SearchQuery
        {
            public SearchQuery(string searchTerm)
            {
                this.SearchTerm = searchTerm;

                if (searchTerm.StartsWith(s_changedSincePrefix))
                {
                    // Replace removes every occurrence of the prefix, not only the leading one. A
                    // date that does not parse leaves ChangedSinceSearchDateTimeOrNull null.
                    if (DateTime.TryParse(searchTerm.Replace(s_changedSincePrefix, string.Empty), out var date))
                    {
                        this.ChangedSinceSearchDateTimeOrNull = date;
                    }
                }
                else if (searchTerm.StartsWith(s_changedByPrefix))
                {
                    // Example: "changedby:alice" gives "alice"; a term made only of the prefix, or
                    // of the prefix plus spaces, leaves ChangedBySearchStringOrNull null.
                    var user = searchTerm.Replace(s_changedByPrefix, string.Empty);
                    if (!string.IsNullOrWhiteSpace(user))
                    {
                        this.ChangedBySearchStringOrNull = user;
                    }
                }
            }

            public string SearchTerm { get; }

            public DateTime? ChangedSinceSearchDateTimeOrNull { get; }

            public string? ChangedBySearchStringOrNull { get; }
        }

        #endregion
    }
}
