/*
 * Backs a WPF window that edits either global configuration values or global translations. The
 * editing state lives in a tracked child view model, and that child is replaced as a whole after
 * every reload. Save and Cancel are enabled only while Changed is true. Each one marks the child
 * not ready and runs its work on a thread-pool task; when a reload follows, a new child is built
 * and loaded, the previous group and entry selection is restored by key, and the new child is
 * swapped in on the owner window's dispatcher. Insert asks for a name in a dialog, checks it
 * against every existing key, and adds an entry to its group in sorted position. Exceptions from
 * background work go through RunReportingErrorsAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FontAwesome.WPF;
using JalneTro.Core;
using JalneTro.Core.Helper;
using JalneTro.Core.Repository;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.Shared.MessageBox;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    public class GlobalProviderConfigurationWindowViewModel : ChangeViewModel
    {
        /// <summary>
        /// Backing flag for InitDesignData, which only ever changes it from false to true.
        /// </summary>
        private bool _isDesignData;
        private GlobalProviderConfigurationViewModel _configurations;
        private readonly string _currentUserLoginName;
        private readonly Window _ownerWindow;

        public GlobalProviderConfigurationWindowViewModel(bool isTranslation, Window ownerWindow, string currentUserLoginName)
        {
            _ownerWindow = ownerWindow;
            _currentUserLoginName = currentUserLoginName;

            // Save and Cancel are both gated on unsaved changes, so Cancel here means "discard
            // edits" rather than "close".
            SaveCommand = new DelegateCommand(Save, () => Changed);
            CancelCommand = new DelegateCommand(CancelAsync, () => Changed);

            // CanExecute is not re-queried automatically, so each change of Changed must push a
            // refresh to both buttons.
            React(nameof(Changed), () =>
            {
                SaveCommand.RaiseCanExecuteChanged();
                CancelCommand.RaiseCanExecuteChanged();
            });

            InsertCommand = new DelegateCommand(Insert, null);
            // Delete only toggles the entry's Deleted flag, so invoking it twice on the same entry
            // undoes the mark.
            DeleteCommand = new DelegateCommand(
                () => Configurations.SelectedEntry.Deleted = !Configurations.SelectedEntry.Deleted,
                () => Configurations.HasSelectedEntry
            );

            UpdateConfigurations(new GlobalProviderConfigurationViewModel(isTranslation, _ownerWindow, currentUserLoginName));
        }

        /// <summary>
        /// Detaches the old child (repository events, change tracking, the selection handler)
        /// before attaching the new one, so a discarded child neither reports changes nor keeps
        /// this window subscribed. IsLoaded is set only on a replacement, not for the first child
        /// built in the constructor.
        /// </summary>
        private void UpdateConfigurations(GlobalProviderConfigurationViewModel viewModel)
        {
            if (Configurations != null)
            {
                Configurations.UnsubscribeRepositoryChangeEvents();
                RemoveTracking(Configurations);
                Configurations.PropertyChanged -= Configurations_PropertyChanged;
                viewModel.IsLoaded = true;
            }

            viewModel.SetUiDispatcher(_ownerWindow.Dispatcher);

            // Tracking starts before ResetChanged, so swapping in a freshly loaded child leaves
            // Changed false.
            Configurations = Track(viewModel);
            Configurations.PropertyChanged += Configurations_PropertyChanged;
            ResetChanged();
        }

        private void Configurations_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Delete's availability depends on having a selection, so it is re-evaluated whenever
            // the selected entry changes.
            if (e.PropertyName == nameof(Configurations.SelectedEntry))
            {
                DeleteCommand.RaiseCanExecuteChanged();
            }
        }

        private void Insert()
        {
            // Full keys of all entries in all groups, taken from the unfiltered lists, so a name
            // hidden by the search filter still counts as taken.
            var allIds = Configurations.GroupsAll.SelectMany(g => g.EntriesAll)
                .Select(e => e.Key).ToHashSet();

            string preselectedName;
            // For a selected group keyed "Mail" the dialog starts with "Mail.New"; with no group
            // it starts empty.
            if (Configurations.SelectedGroup != null)
                preselectedName = Configurations.SelectedGroup.Key + ".New";
            else
                preselectedName = string.Empty;
            // The validator returns an empty string for an acceptable name and an error message
            // otherwise; the first button yields true and the second false, and only true
            // proceeds.
            GenericMessageBox.ShowDialog<bool>(WindowHandleHelper.GetActiveWpfWindow(),
                    Resource.GlobalProvidersWindow_CreateNewWindowTitle,
                    Resource.GlobalProvidersWindow_CreateNewWindowDetail, FontAwesomeIcon.PencilSquareOutline).DefaultResult(false).InvokeCallbackOn(System.Windows.Threading.Dispatcher.CurrentDispatcher).WithButton(Resource.GlobalProvidersWindow_CreateNewOk, true, true, false).WithButton(Resource.GlobalProvidersWindow_CreateNewCancel, false, false, true).WithExactWidth(450).WithTextInput("name", Resource.GlobalProvidersWindow_CreateNameLabel, preselectedName, "", null,
                        newName =>
                        {
                            // The HashSet uses the default string comparer, so the duplicate check
                            // is case-sensitive.
                            if (allIds.Contains(newName))
                                return string.Format(Resource.GlobalProvidersWindow_CreateNameAlreadyExists, newName);
                            return string.IsNullOrWhiteSpace(newName) ? Resource.GlobalProvidersWindow_CreateNameNotEmpty : string.Empty;
                        }).Show((res, options) =>
                {
                    if (res)
                    {
                        var nameWithGroup = GenericMessageBoxEx.GetOption<string>(options, "name");

                        // The entered name is split into a group key and a local key by the
                        // controller; the full name stays the entry's Key.
                        string groupName = GlobalConfigurationController.GetGroupKey(nameWithGroup);
                        var targetKey = GlobalConfigurationController.GetLocalKey(nameWithGroup);

                        // A name without a group part goes into the group titled by the localized
                        // "no group" text.
                        if (string.IsNullOrEmpty(groupName))
                        {
                            groupName = Resource.GlobalProvidersWindow_NoGroupText;
                        }

                        Configurations.SearchText = "";

                        EntryViewModel newEntry;

                        if (Configurations.IsTranslation)
                        {
                            // A new translation gets one empty language entry for each language
                            // the child knows, each marked IsNew with no audit data.
                            var translation = new GlobalTranslationViewModel(nameWithGroup, targetKey, Configurations.Languages.Select(l => new GlobalTranslationLanguageEntryViewModel(null, 0ul, l)
                            {
                                CreatedBy = null,
                                CreatedOnUtc = null,
                                ModifiedBy = null,
                                ModifiedOnUtc = null,
                                Value = null,
                                IsNew = true
                            }));
                            translation.ActivelySetDefaultLanguageEmpty();

                            newEntry = translation;
                        }
                        else
                        {
                            // A new configuration entry starts with an empty value and no row id
                            // or version.
                            newEntry = new GlobalConfigurationViewModel(null, 0ul)
                            {
                                Key = nameWithGroup,
                                LocalKey = targetKey,
                                Value = string.Empty,
                                ModifiedBy = null,
                                ModifiedOnUtc = null,
                                CreatedBy = null,
                                CreatedOnUtc = null,
                                IsNew = true
                            };
                        }

                        // SingleOrDefault throws if two groups share the same key.
                        var selectedGroup = Configurations.GroupsAll.SingleOrDefault(g => g.Key == groupName);

                        if (selectedGroup == null)
                        {
                            // An unknown group is created already containing the entry and is
                            // inserted by key into both the full and the visible list.
                            selectedGroup = new GroupViewModel(groupName, new[] {newEntry});
                            Configurations.GroupsAll.InsertIntoSortedList(selectedGroup, g => g.Key);
                            Configurations.GroupsVisible.InsertIntoSortedList(selectedGroup, g => g.Key);
                        }
                        else
                        {
                            // The entry is added by local key to both lists of the existing group
                            // so it shows without re-filtering.
                            selectedGroup.EntriesAll.InsertIntoSortedList(newEntry, e => e.LocalKey);
                            selectedGroup.EntriesVisible.InsertIntoSortedList(newEntry, e => e.LocalKey);
                        }

                        // The group is selected before the entry, the same order ReloadAsync uses
                        // when restoring selection.
                        Configurations.SelectedGroup = selectedGroup;
                        Configurations.SelectedEntry = newEntry;
                    }
                });
        }

        /// <summary>
        /// Despite the name this returns immediately; the reload that discards the edits runs on
        /// the thread pool while the child is marked not ready.
        /// </summary>
        private void CancelAsync()
        {
            Configurations.IsReady = false;

            Task.Run(() => RunReportingErrorsAsync(ReloadAsync));
        }

        private async Task ReloadAsync()
        {
            // The old child stops listening to repository changes before its replacement is
            // loaded.
            Configurations.UnsubscribeRepositoryChangeEvents();

            // Selection is captured as keys because the reloaded child holds new entry objects.
            var selectedGroupKey = Configurations.SelectedGroup?.Key;
            var selectedEntryKey = Configurations.SelectedEntry?.Key;

            // The read-only setting is carried over, since the new child would otherwise start
            // with its own default.
            var config = new GlobalProviderConfigurationViewModel(Configurations.IsTranslation, _ownerWindow, _currentUserLoginName)
            {
                IsReadOnly = Configurations.IsReadOnly
            };

            await config.ReloadAsync();

            // If the old group or entry no longer exists, whatever the new child selected during
            // its reload is kept.
            config.SelectedGroup = config.GroupsAll.FirstOrDefault(g => g.Key == selectedGroupKey) ?? config.SelectedGroup;
            config.SelectedEntry = config.SelectedGroup?.EntriesAll.FirstOrDefault(e => e.Key == selectedEntryKey) ?? config.SelectedEntry;

            // The swap runs on the window's dispatcher because it rebinds the UI; Changed is
            // raised so both buttons re-query their state.
            await _ownerWindow.Dispatcher.InvokeAsync(() =>
            {
                UpdateConfigurations(config);
                RaisePropertyChanged(nameof(Changed));
            });
        }

        /// <summary>
        /// Chooses the translation or configuration save by the child's mode, using the repository
        /// proxy from the service locator.
        /// </summary>
        private void Save()
        {
            Configurations.IsReady = false;

            Task.Run(() => RunReportingErrorsAsync(async () =>
            {
                var saved = Configurations.IsTranslation
                    ? await GlobalConfigurationController.Instance.SaveTranslationsAsync(Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IRepositoryProxy>(), this.Configurations)
                    : await GlobalConfigurationController.Instance.SaveConfigurationsAsync(Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IRepositoryProxy>(), Configurations);

                // Only a successful save reloads; on false the edits stay in place and the window
                // is simply made ready again.
                if (saved)
                {
                    await Task.Run(ReloadAsync);
                }
                else
                {
                    Configurations.IsReady = true;
                }
            }));
        }

        /// <summary>
        /// Runs background work for this window. A failure is shown to the user and the window is
        /// made ready again, so it does not stay blocked after a lost exception.
        /// </summary>
        internal async Task RunReportingErrorsAsync(Func<Task> work)
        {
            try
            {
                await work();
            }
            catch (Exception ex)
            {
                // The catch runs off the UI thread, so restoring readiness and showing the message
                // are marshalled to the dispatcher.
                await _ownerWindow.Dispatcher.InvokeAsync(() =>
                {
                    Configurations.IsReady = true;
                    _ownerWindow.ShowMessageAsync(Title, ex.Message, FontAwesomeIcon.ExclamationCircle);
                });
            }
        }

        public GlobalProviderConfigurationViewModel Configurations
        {
            get => _configurations;
            private set => RaisePropertyChanged(ref _configurations, value);
        }

        /// <summary>
        /// Setting this to any value, including false, adds a "Test" group with one entry the first
        /// time and selects both; later sets do nothing.
        /// </summary>
        public bool InitDesignData
        {
            get => _isDesignData;
            set
            {
                if (_isDesignData) return;
                _isDesignData = true;

                Configurations.GroupsAll.Add(new GroupViewModel("Test", new[] { new GlobalConfigurationViewModel(null, 0ul) {
                    LocalKey = "Value",
                    Value = "<This is=\"some\" xml=\"!\"></This>"
                    }}));

                Configurations.SelectedGroup = Configurations.GroupsAll.First();
                Configurations.SelectedEntry = Configurations.GroupsAll.First().EntriesAll.First();
            }
        }

        public bool IsReadonly
        {
            // Reads and writes go to the current child, so a child swapped in by a reload keeps
            // the value only because ReloadAsync copies it.
            get => Configurations?.IsReadOnly ?? false;
            set
            {
                if (Configurations != null)
                {
                    Configurations.IsReadOnly = value;
                }
                // Raised even when there is no child to update.
                RaisePropertyChanged(nameof(IsReadonly));
            }
        }

        public DelegateCommand InsertCommand { get; }

        public DelegateCommand SaveCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand DeleteCommand { get; }

        /// <summary>
        /// Left unset here; the owner is expected to assign it.
        /// </summary>
        public DelegateCommand OpenMainWindowCommand { get; set; }

        public DelegateCommand CloseCommand { get; set; }

        public string Title
        {
            // Follows the current child's mode, falling back to the configurations title when
            // there is no child.
            get => (Configurations?.IsTranslation ?? false) ? Resource.GlobalProvidersWindow_TranslationsTitle : Resource.GlobalProvidersWindow_ConfugrationsTitle;
        }
    }
}
