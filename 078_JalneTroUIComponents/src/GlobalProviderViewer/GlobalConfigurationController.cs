/*
 * Loads global configuration entries and global translations from the repository proxy into
 * grouped view models, keeps at most one editor window of each kind open, and writes edits back
 * after checking row versions for conflicts. Keys are split at their first dot into a group key
 * and a local key. Each load builds its groups away from the UI thread and then swaps them into
 * the view model through the window's dispatcher, with change tracking suppressed. The window
 * slots are shared by OpenWindow and Window_Closed under one lock. Closing a window with pending
 * changes goes through a save prompt, which calls the save methods before the window really
 * closes. Translation loading also builds a tree of neutral parent and specific child languages,
 * which includes languages that have stored translations but are no longer active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using FontAwesome.WPF;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.Core.Utilities;
using JalneTro.Shared;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Repository;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Components.Localization;
using JalneTro.UI.Components.Shared.MessageBox;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    public class GlobalConfigurationController
    {
        /// <summary>
        /// Holds the two window slots, so the static OpenOrActivate helpers forward to this one
        /// shared instance rather than creating their own.
        /// </summary>
        public static GlobalConfigurationController Instance { get; } = new GlobalConfigurationController();

        #region Windows

        /// <summary>
        /// Each slot holds the open editor window of its kind, or null when none is open.
        /// OpenWindow sets a slot and Window_Closed clears it, both under _windowLock.
        /// </summary>
        private GlobalConfigurationEditorWindow _configurationWindow;
        private GlobalConfigurationEditorWindow _translationWindow;

        /// <summary>
        /// Serializes the check-then-create in OpenWindow against the reset in Window_Closed, so a
        /// slot is never read while another thread is replacing it.
        /// </summary>
        private readonly object _windowLock = new object();

        /// <summary>
        /// Fetches every configuration and turns each one into an unchanged view model that carries
        /// its id and row version for the later conflict check. Entries are grouped by the part of
        /// the key before the first dot. For keys "Mail.Host", "Mail.Port" and "Timeout", this
        /// gives a group "Mail" with entries "Host" and "Port", plus a group named by the no-group
        /// resource text that holds "Timeout". Groups are sorted by key and entries by local key.
        /// </summary>
        public async Task LoadConfigurationViewModelsAsync(IRepositoryProxy repositoryProxy, GlobalProviderConfigurationViewModel viewModel, Dispatcher uiDispatcher = null)
        {
            var items = await repositoryProxy.GetAllGlobalConfigurationsAsync();

            var entries = items
                .Select(item => (Key: GetGroupKey(item.Key), LocalKey: GetLocalKey(item.Key), GlobalConfigurationProxyObject: item))
                .Select(item => (item.Key, Entry: new GlobalConfigurationViewModel(item.GlobalConfigurationProxyObject.Id, item.GlobalConfigurationProxyObject.RowVersion)
                {
                    Key = item.GlobalConfigurationProxyObject.Key,
                    Deleted = false,
                    LocalKey = item.LocalKey,
                    CreatedBy = item.GlobalConfigurationProxyObject.CreatedBy,
                    CreatedOnUtc = item.GlobalConfigurationProxyObject.CreatedOnUtc,
                    ModifiedBy = item.GlobalConfigurationProxyObject.ModifiedBy,
                    ModifiedOnUtc = item.GlobalConfigurationProxyObject.ModifiedOnUtc,
                    Value = item.GlobalConfigurationProxyObject.Value
                }))
                .GroupBy(item => item.Key, item => item.Entry)
                .Select(group => new GroupViewModel(group.Key, group.OrderBy(e => e.LocalKey)))
                .OrderBy(g => g.Key)
                .ToArray();

            // Clears the change state after the object initializers have run, so the initial
            // property assignments are not taken for user edits that the save methods would pick
            // up.
            entries.ForEach(g => g.ResetChanged());

            // Without a dispatcher, the view model is filled on the calling thread. With one, the
            // update is marshalled to the dispatcher's thread, which WPF-bound collections
            // require.
            if (uiDispatcher == null)
            {
                ApplyEntries(viewModel, null, false, entries);
            }
            else
            {
                await uiDispatcher.InvokeAsync(() => ApplyEntries(viewModel, null, false, entries));
            }
        }

        /// <summary>
        /// Builds one translation per full key, with one entry per known language. Stored rows
        /// become real entries, and every language without a row gets a new, empty placeholder. The
        /// language list comes from GetLanguageViewModels and covers both the active languages and
        /// any LCID found in the stored rows.
        /// </summary>
        public async Task LoadTranslationViewModelsAsync(IRepositoryProxy repositoryProxy, GlobalProviderConfigurationViewModel viewModel, Dispatcher uiDispatcher = null)
        {
            var items = await repositoryProxy.GetAllGlobalTranslationsAsync();

            // Gives the LCIDs that actually occur in stored translations. They are passed on so
            // that a language that is no longer active still gets a language view model.
            var lcids = items.Select(g => g.LCID).Distinct().ToSet();

            // Only languages used for documents or for the user interface count as active here.
            var activeLanguages = repositoryProxy.Languages.Where(l => l.IsDocumentLanguage || l.IsUserLanguage);
            var languageViewModels = GetLanguageViewModels(activeLanguages, lcids);

            // Has an entry for every LCID in lcids, because GetLanguageViewModels adds an unknown
            // language for each such LCID that is not in the active tree. The lookup
            // langsByLcid[item.LCID] below therefore finds a language.
            var langsByLcid = languageViewModels.ToDictionary(l => l.CultureInfo.LCID);
            var hasSpecificLanguage = false;

            // Builds three levels: the group key, then the full key, then one entry per language.
            var entries = items
                .Select(item =>
                {
                    var language = langsByLcid[item.LCID];
                    // Assigned while ToArray below enumerates the query, so the value is in place
                    // before ApplyEntries reads it.
                    hasSpecificLanguage = language.IsSpecific;
                    // A stored empty string is marked as actively set empty. This tells it apart
                    // from the null Value of the placeholders created below.
                    return new GlobalTranslationLanguageEntryViewModel(item.Id, item.RowVersion, language)
                    {
                        Key = item.Key,
                        Deleted = false,
                        LocalKey = GetLocalKey(item.Key),
                        CreatedBy = item.CreatedBy,
                        CreatedOnUtc = item.CreatedOnUtc,
                        ModifiedBy = item.ModifiedBy,
                        ModifiedOnUtc = item.ModifiedOnUtc,
                        Value = item.Value,
                        IsActivelySetEmpty = item.Value == ""
                    };
                })
                .GroupBy(item => item.Key)
                .GroupBy(group => GetGroupKey(group.Key))
                .Select(group => new GroupViewModel(group.Key, group.Select(translationGroup =>
                {
                    var first = translationGroup.First();
                    // Adds a new, empty entry for each language that has no stored row for this
                    // key, so every key shows one row per language. With languages de, en and fr
                    // and a stored row only for en, de and fr get placeholders with no id and row
                    // version 0.
                    var placeholders = langsByLcid.Keys.Except(translationGroup.Select(item => item.LCID)).Select(lcid => new GlobalTranslationLanguageEntryViewModel(null, 0, langsByLcid[lcid])
                    {
                        CreatedBy = null,
                        CreatedOnUtc = null,
                        ModifiedBy = null,
                        ModifiedOnUtc = null,
                        Value = null,
                        IsNew = true,
                        IsActivelySetEmpty = false
                    });
                    var union = translationGroup.Concat(placeholders);
                    // The first entry supplies the key and the local key, which every entry in the
                    // translation shares. The language rows are ordered by display text.
                    return new GlobalTranslationViewModel(first.Key, first.LocalKey, union.OrderBy(u => u.Language.DisplayText));
                }).OrderBy(t => t.Key)))
                .OrderBy(g => g.Key)
                .ToArray();

            // Resets change state so that neither the loaded rows nor the placeholders count as
            // edits.
            entries.ForEach(g => g.ResetChanged());

            if (uiDispatcher == null)
            {
                ApplyEntries(viewModel, languageViewModels, hasSpecificLanguage, entries);
            }
            else
            {
                await uiDispatcher.InvokeAsync(() => ApplyEntries(viewModel, languageViewModels, hasSpecificLanguage, entries));
            }
        }

        /// <summary>
        /// Replaces the view model's content in one step with change tracking suppressed, so the
        /// load is not seen as an edit. GroupsAll and GroupsVisible start with the same groups. The
        /// first group and its first visible entry are selected, and both become null when there
        /// are no groups.
        /// </summary>
        private static void ApplyEntries(GlobalProviderConfigurationViewModel viewModel, LanguageViewModel[] languages, bool hasSpecificLanguage, IEnumerable<GroupViewModel> entries)
        {
            viewModel.SuppressChangeTracking(() =>
            {
                viewModel.GroupsAll.Clear();
                viewModel.GroupsAll.AddRange(entries);

                viewModel.GroupsVisible.Clear();
                viewModel.GroupsVisible.AddRange(entries);

                viewModel.SelectedGroup = entries.FirstOrDefault();
                viewModel.SelectedEntry = entries.FirstOrDefault()?.EntriesVisible?.FirstOrDefault();

                // Stays null for configurations, where no languages are passed in.
                viewModel.Languages = languages?.OrderBy(k => k.DisplayText).ToArray();
                viewModel.ShowSpecificLanguages = hasSpecificLanguage;

                // Subscribes only after the content is in place. Window_Closed removes the
                // subscription again.
                viewModel.SubscribeRepositoryChangeEvents();

                // Set last. Window_Closing only offers to save while IsReady is true.
                viewModel.IsReady = true;
            });
        }

        /// <summary>
        /// Returns the view model at once and fills it on a thread-pool task that is not awaited.
        /// IsReady stays false until the load has applied its entries through the owner window's
        /// dispatcher.
        /// </summary>
        public GlobalProviderConfigurationViewModel LoadConfigurationViewModel(bool translation, Window ownerWindow, string currentUserLoginName)
        {
            var viewModel = new GlobalProviderConfigurationViewModel(translation, ownerWindow, currentUserLoginName);
            if (translation)
            {
                Task.Run(() => LoadTranslationViewModelsAsync(ServiceLocator.Current.GetInstance<IRepositoryProxy>(), viewModel, ownerWindow.Dispatcher));
            }
            else
            {
                Task.Run(() => LoadConfigurationViewModelsAsync(ServiceLocator.Current.GetInstance<IRepositoryProxy>(), viewModel, ownerWindow.Dispatcher));
            }
            return viewModel;
        }

        /// <summary>
        /// Builds the language list shown for translations: top-level neutral languages, each
        /// followed by specific children. If en, en-US and de-DE are active, the tree holds en with
        /// child en-US, plus de. The result is flat, with parents first and then all children, and
        /// the top-level document and UI languages are linked to the defaults they inherit from.
        /// </summary>
        internal static LanguageViewModel[] GetLanguageViewModels(IEnumerable<Language> activeLanguages, IEnumerable<int> lcidsThatHaveTranslations)
        {
            var languagesByLcid = activeLanguages.ToDictionary(d => d.LCID);
            var tree = new List<LanguageViewModelCreationInfoParent>();
            // Groups each language under its own LCID if it is neutral, or under its parent
            // culture's LCID if it is specific.
            foreach (var parentGroup in languagesByLcid.Values.GroupBy(l =>
            {
                var cultureInfo = new CultureInfo(l.LCID);
                return cultureInfo.IsNeutralCulture ? cultureInfo.LCID : cultureInfo.Parent.LCID;
            }))
            {
                var parentLcid = parentGroup.Key;

                // When several languages share a neutral parent, every member other than the
                // parent itself becomes a child.
                if (parentGroup.Count() > 1)
                {
                    var children = parentGroup.Where(x => x.LCID != parentLcid);
                    var childInfos = children.Select(l => new LanguageViewModelCreationInfo(l));
                    var configuredParentCulture = parentGroup.SingleOrDefault(x => x.LCID == parentLcid);
                    // If the neutral parent is not configured, a parent is synthesized. It is a
                    // document or user language if any child is one, and it is never a default.
                    var parentInfo = configuredParentCulture != null
                        ? new LanguageViewModelCreationInfoParent(configuredParentCulture)
                        : new LanguageViewModelCreationInfoParent(parentLcid, isDocumentLanguage: children.Any(c => c.IsDocumentLanguage), isUserLanguage: children.Any(c => c.IsUserLanguage), isDefaultDocumentLanguage: false, isDefaultUiLanguage: false);
                    parentInfo.Children.AddRange(childInfos);
                    tree.Add(parentInfo);
                }
                else
                {
                    var language = parentGroup.Single();
                    var culture = language.GetCultureInfo();
                    // A lone specific language is represented by a parent built from its neutral
                    // culture. That parent carries the language's own flags, including the default
                    // flags, and the specific language gets no child entry. With only de-DE
                    // active, the tree holds just de.
                    var parentInfo = culture.IsNeutralCulture
                        ? new LanguageViewModelCreationInfoParent(language)
                        : new LanguageViewModelCreationInfoParent(culture.Parent.LCID, language.IsDocumentLanguage, language.IsUserLanguage, language.IsDefaultDocumentLanguage, language.IsDefaultUiLanguage);
                    tree.Add(parentInfo);
                }
            }

            // Gives every LCID that already has a node at either level.
            var knownLcids = tree.Select(p => p.LCID).Concat(tree.SelectMany(p => p.Children.Select(c => c.LCID)));

            // Adds a node flagged as unknown, with all flags false, for each translated LCID that
            // has no node. A neutral LCID is placed at the top. A specific one goes under its
            // neutral parent when that parent exists, and otherwise at the top.
            foreach (var unknownLcid in lcidsThatHaveTranslations.Except(knownLcids))
            {
                var unknownViewModel = new LanguageViewModelCreationInfoParent(unknownLcid, false, false, false, false) { IsUnknown = true };
                var cultureInfo = new CultureInfo(unknownLcid);

                if (cultureInfo.IsNeutralCulture)
                {
                    tree.Add(unknownViewModel);
                }
                else
                {
                    var parentLcid = cultureInfo.Parent.LCID;
                    var parentInfo = tree.SingleOrDefault(x => x.LCID == parentLcid);
                    if (parentInfo != null)
                    {
                        parentInfo.Children.Add(unknownViewModel);
                    }
                    else
                    {
                        tree.Add(unknownViewModel);
                    }
                }
            }

            // Children are created without children of their own, so the tree has at most two
            // levels.
            var resultParents = tree.Select(viewModelCreationInfoParent => viewModelCreationInfoParent.CreateViewModelIncludingChildren()).ToArray();

            // This flat list is what LoadTranslationViewModelsAsync indexes by LCID.
            var result = resultParents.Concat(resultParents.SelectMany(x => x.Children)).ToArray();

            // Single throws unless exactly one language in the result is the default document
            // language, and likewise for the UI language. Synthesized parents of multi-member
            // groups and unknown languages never carry a default flag.
            var defaultDocumentLanguage = result.Single(x => x.IsDefaultDocumentLanguage);
            var defaultUiLanguage = result.Single(x => x.IsDefaultUiLanguage);

            // Only top-level languages receive an inheritance target. A document or user language
            // that neither is the default nor directly contains it points to the default.
            foreach (var lang in resultParents)
            {
                if (lang.IsDocumentLanguage)
                {
                    var parentIsDefaultDocumentLanguage = lang == defaultDocumentLanguage;
                    var parentHasDefaultDocumentLanguageAsChild = lang.Children.Contains(defaultDocumentLanguage);
                    if (!parentIsDefaultDocumentLanguage && !parentHasDefaultDocumentLanguageAsChild)
                    {
                        lang.DocumentLanguageToInheritFrom = defaultDocumentLanguage;
                    }
                }

                if (lang.IsUserLanguage)
                {
                    var parentIsDefaultUiLanguage = lang == defaultUiLanguage;
                    var parentHasDefaultUiLanguageAsChild = lang.Children.Contains(defaultUiLanguage);
                    if (!parentIsDefaultUiLanguage && !parentHasDefaultUiLanguageAsChild)
                    {
                        lang.UiLanguageToInheritFrom = defaultUiLanguage;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keys without a dot all fall into the shared no-group bucket named by the resource text.
        /// </summary>
        public static string GetGroupKey(string key) =>
            GetKeys(key).Groupkey ?? Resource.GlobalProvidersWindow_NoGroupText;

        public static string GetLocalKey(string key) => GetKeys(key).LocalKey;

        /// <summary>
        /// Splits at the first dot only. "a.b.c" gives group "a" and local key "b.c", while "abc"
        /// gives a null group and local key "abc".
        /// </summary>
        private static (string Groupkey, string LocalKey) GetKeys(string key)
        {
            var splitResults = key.Split(new[] { '.' }, 2);
            return splitResults.Length == 1 ? (null, splitResults[0]) : (splitResults[0], splitResults[1]);
        }

        public static void OpenOrActivateTranslationWindow(Window senderWindow) => Instance.OpenTranslationWindow(senderWindow);

        public static void OpenOrActivateConfigurationWindow(Window senderWindow) => Instance.OpenConfigurationWindow(senderWindow);

        private void OpenTranslationWindow(Window senderWindow) => OpenWindow(ref _translationWindow, repository => CreateWindow(window => CreateTranslationsViewModel(repository, window), senderWindow));

        private void OpenConfigurationWindow(Window senderWindow) => OpenWindow(ref _configurationWindow, repository => CreateWindow(window => CreateConfigurationsViewModel(repository, window), senderWindow));

        /// <summary>
        /// Creates the window for the given slot only when that slot is empty, then activates it,
        /// so repeated calls bring the existing window forward. The field is passed by ref so that
        /// the factory result lands in the right slot while the lock is held.
        /// </summary>
        private void OpenWindow(ref GlobalConfigurationEditorWindow window, Func<IRepositoryProxy, GlobalConfigurationEditorWindow> factory)
        {
            lock (_windowLock)
            {
                if (window == null)
                {
                    window = factory(ServiceLocator.Current.GetInstance<IRepositoryProxy>());
                }

                AsyncHelpers.InvokeWithCheckAccessAsync(window.Dispatcher, window.Activate);
            }
        }

        /// <summary>
        /// The view model factory receives the window before DataContext is set, because the
        /// factory starts loading through that window's dispatcher. The window is sized from the
        /// settings for its kind and shown before it is returned.
        /// </summary>
        private GlobalConfigurationEditorWindow CreateWindow(Func<Window, GlobalProviderConfigurationWindowViewModel> viewModelFactory, Window senderWindow)
        {
            var window = new GlobalConfigurationEditorWindow();
            var viewModel = viewModelFactory(window);
            window.DataContext = viewModel;

            // Restores a minimized main window to normal. It then activates the window if it is
            // visible and shows it if it is not.
            viewModel.OpenMainWindowCommand = new DelegateCommand(() =>
            {
                if (Application.Current.MainWindow.IsVisible)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    Application.Current.MainWindow.Activate();
                }
                else
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    Application.Current.MainWindow.Show();
                }
            });
            // Closing through the window raises Closing, so the unsaved-changes prompt still
            // applies.
            viewModel.CloseCommand = new DelegateCommand(() => window.Close());

            // Closing handles the save prompt, and Closed releases the slot and stores the size.
            window.Closing += Window_Closing;
            window.Closed += Window_Closed;

            if (senderWindow != null)
            {
                // Offsets the new window 30 units right and down from the window that opened it.
                window.Left = senderWindow.Left + 30;
                window.Top = senderWindow.Top + 30;
            }

            // These sizes are written back by Window_Closed, so each kind reopens at its last
            // normal size.
            var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;
            if (viewModel.Configurations.IsTranslation)
            {
                window.Height = settings.GlobalTranslationProviderWindowHeight;
                window.Width = settings.GlobalTranslationProviderWindowWidth;
            }
            else
            {
                window.Height = settings.GlobalConfigurationProviderWindowHeight;
                window.Width = settings.GlobalConfigurationProviderWindowWidth;
            }

            window.Show();

            return window;
        }

        /// <summary>
        /// Writes changed configuration entries to the repository. It returns false only when the
        /// user cancels the conflict dialog, and in that case nothing is written. Otherwise it
        /// deletes and saves the affected rows and returns true.
        /// </summary>
        internal async Task<bool> SaveConfigurationsAsync(IRepositoryProxy repositoryProxy, GlobalProviderConfigurationViewModel configurations)
        {
            var allChanges = configurations.GetAllEntries().OfType<GlobalConfigurationViewModel>().Where(e => e.Changed).ToArray();
            // Current rows are fetched both by old ids and by keys, so the conflict check finds a
            // row whether it still has the old id or now holds the entry's key.
            var ids = allChanges.Where(k => k.OldId.HasValue).Select(k => k.OldId.Value).ToHashSet();
            var keys = allChanges.Select(k => k.Key).ToHashSet();

            var dbItems = await repositoryProxy.GetGlobalConfigurationAsync(ids, keys);
            // Null results are dropped before the rows are indexed by key and by id.
            var dbInfos = dbItems.Where(k => k != null).ToDictionary(k => k.Key);
            var existingItemsById = dbInfos.Values.ToDictionary(g => g.Id);
            var items2Delete = new List<GlobalConfiguration>();
            var items2Save = new List<GlobalConfiguration>();

            var userTitle = repositoryProxy.CurrentUser.Title;
            var nowUtc = DateTime.UtcNow;
            repositoryProxy.GetLatestRowVersion<GlobalConfiguration>();

            var conflicts = new List<GlobalConfigurationViewModel>();
            foreach (var update in allChanges)
            {
                // An entry is in conflict in three cases. The first is when its row now has a
                // newer row version, for example loaded at 5 and now at 7. The second is when the
                // entry is new but its key already exists. The third is when it had an id whose
                // row can no longer be found.
                if (dbInfos.TryGetValue(update.Key, out var existingItem)
                    || (update.OldId.HasValue && existingItemsById.TryGetValue(update.OldId.Value, out existingItem)))
                {
                    if (existingItem.RowVersion > update.RowVersion || update.IsNew)
                    {
                        conflicts.Add(update);
                    }
                }
                else if (update.OldId.HasValue)
                {
                    conflicts.Add(update);
                }
            }

            if (conflicts.Any())
            {
                // The dialog result maps the buttons to values: null cancels the save, false keeps
                // the background changes, and true keeps the user's changes.
                var select = await GenericMessageBox.ShowDialog<bool?>(
                        _configurationWindow,
                        Resource.GlobalProvidersWindow_MergeConflict_Title,
                        string.Format(
                            Resource.GlobalProvidersWindow_MergeConflict_Description,
                            string.Join("\r\n", conflicts.Select(k => k.Key))),
                        FontAwesomeIcon.ExclamationTriangle).WithButton(
                        Resource.GlobalProvidersWindow_MergeConflict_KeepBackgroundChanges,
                        false,
                        tooltip: Resource.GlobalProvidersWindow_MergeConflict_KeepBackgroundChanges_ToolTip)
                    .WithButton(
                        Resource.GlobalProvidersWindow_MergeConflict_KeepMyChanges,
                        true,
                        tooltip: Resource.GlobalProvidersWindow_MergeConflict_KeepMyChanges_ToolTip)
                    .WithButton(
                        Resource.GlobalProvidersWindow_MergeConflict_Cancel,
                        null,
                        tooltip: Resource.GlobalProvidersWindow_MergeConflict_Cancel_ToolTip,
                        isCancel: true)
                    .WithMaxWidth(650)
                    .DefaultResult(null)
                    .ShowAsync();
                if (select.Item1 == null)
                {
                    return false;
                }

                // Keeping the background changes drops the conflicting entries from this save by
                // clearing their Changed flag.
                if (select.Item1 == false)
                {
                    foreach (var conflict in conflicts)
                    {
                        conflict.Changed = false;
                    }
                }
            }

            // Re-reads the changed entries, so conflicts cleared above are skipped. Only the OldId
            // lookup decides between update and insert; the key match served only the conflict
            // check.
            foreach (GlobalConfigurationViewModel entry in configurations.GetAllEntries().Where(entry => entry.Changed).ToArray())
            {
                if (entry.OldId.HasValue)
                {
                    if (existingItemsById.TryGetValue(entry.OldId.Value, out var existingItem))
                    {
                        if (entry.Deleted)
                        {
                            items2Delete.Add(existingItem);
                        }
                        else
                        {
                            existingItem.ModifiedBy = userTitle;
                            existingItem.ModifiedOnUtc = nowUtc;
                            existingItem.Value = entry.Value;
                            existingItem.Key = entry.Key;
                            items2Save.Add(existingItem);
                        }
                        // Skips the insert path once an existing row has been updated or queued
                        // for deletion.
                        continue;
                    }
                }

                // Reached by new entries and by entries whose old row no longer exists. A deleted
                // entry that has no row needs no write.
                if (!entry.Deleted)
                {
                    // Inserts get a fresh id, and the current user becomes both creator and
                    // modifier with the same UTC time.
                    items2Save.Add(new GlobalConfiguration
                    {
                        Id = Guid.NewGuid(),
                        CreatedBy = userTitle,
                        CreatedOnUtc = nowUtc,
                        Key = entry.Key,
                        ModifiedBy = userTitle,
                        ModifiedOnUtc = nowUtc,
                        Value = entry.Value
                    });
                }
            }

            // Deletes are issued before AddOrUpdate for the same save.
            repositoryProxy.Delete(items2Delete);
            repositoryProxy.AddOrUpdate(items2Save);

            return true;
        }

        /// <summary>
        /// Follows the same flow as SaveConfigurationsAsync, but identifies rows per language.
        /// Lookups use (Key, LCID) and (Id, LCID), and entries whose IsSet reports no value are
        /// removed or never written.
        /// </summary>
        internal async Task<bool> SaveTranslationsAsync(IRepositoryProxy repositoryProxy, GlobalProviderConfigurationViewModel configurations)
        {
            var allChanges = configurations.GetAllEntries().Cast<GlobalTranslationViewModel>().SelectMany(e => e.Entries).Where(e => e.Changed).ToArray();
            var ids = allChanges.Where(k => k.OldId.HasValue).Select(k => k.OldId.Value).ToHashSet();
            // A translation row is identified by its key together with its language, not by the
            // key alone.
            var keys = allChanges.Select(k => (k.Key, k.LCID)).ToHashSet();

            var dbItems = await repositoryProxy.GetGlobalTranslationsAsync(ids, keys);
            var dbInfos = dbItems.Where(k => k != null).ToDictionary(t => (t.Key, t.LCID));
            var existingItemsById = dbInfos.Values.ToDictionary(t => (t.Id, t.LCID));
            var items2Delete = new List<GlobalTranslation>();
            var items2Save = new List<GlobalTranslation>();

            var userTitle = repositoryProxy.CurrentUser.Title;
            var nowUtc = DateTime.UtcNow;
            repositoryProxy.GetLatestRowVersion<GlobalTranslation>();

            var conflicts = new List<GlobalTranslationLanguageEntryViewModel>();
            foreach (var update in allChanges)
            {
                // As in SaveConfigurationsAsync, an entry is matched by key and LCID, or through
                // its OldId and LCID, so a translation whose row has disappeared reaches the
                // else branch.
                if (dbInfos.TryGetValue((update.Key, update.LCID), out var existingItem)
                    || (update.OldId.HasValue && existingItemsById.TryGetValue((update.OldId.Value, update.LCID), out existingItem)))
                {
                    if ((existingItem != null && existingItem.RowVersion > update.RowVersion) || update.IsNew)
                    {
                        conflicts.Add(update);
                    }
                }
                else if (update.OldId.HasValue)
                {
                    conflicts.Add(update);
                }
            }

            if (conflicts.Any())
            {
                // Each conflict is listed as the key followed by the language's display name.
                var select = await GenericMessageBox.ShowDialog<bool?>(
                    _translationWindow,
                    Resource.GlobalProvidersWindow_MergeConflict_Title,
                    string.Format(
                        Resource.GlobalProvidersWindow_MergeConflict_Description,
                        string.Join("\r\n", conflicts.Select(k => $"{k.Key}, {k.Language.DisplayText}"))),
                    FontAwesomeIcon.ExclamationTriangle).WithButton(
                        Resource.GlobalProvidersWindow_MergeConflict_KeepBackgroundChanges,
                        false,
                        tooltip: Resource.GlobalProvidersWindow_MergeConflict_KeepBackgroundChanges_ToolTip)
                    .WithButton(
                        Resource.GlobalProvidersWindow_MergeConflict_KeepMyChanges,
                        true,
                        tooltip: Resource.GlobalProvidersWindow_MergeConflict_KeepMyChanges_ToolTip)
                    .WithButton(
                        Resource.GlobalProvidersWindow_MergeConflict_Cancel,
                        null,
                        tooltip: Resource.GlobalProvidersWindow_MergeConflict_Cancel_ToolTip,
                        isCancel: true)
                    .WithMaxWidth(650)
                    .DefaultResult(null)
                    .ShowAsync();
                if (select.Item1 == null)
                {
                    return false;
                }

                if (select.Item1 == false)
                {
                    foreach (var conflict in conflicts)
                    {
                        conflict.Changed = false;
                    }
                }
            }

            foreach (GlobalTranslationLanguageEntryViewModel entry in configurations.GetAllEntries().Cast<GlobalTranslationViewModel>().SelectMany(e => e.Entries).Where(entry => entry.Changed).ToArray())
            {
                if (entry.OldId.HasValue)
                {
                    if (existingItemsById.TryGetValue((entry.OldId.Value, entry.LCID), out var existingItem))
                    {
                        if (entry.Deleted)
                        {
                            items2Delete.Add(existingItem);
                        }
                        else
                        {
                            // An existing row whose entry is no longer set is deleted rather than
                            // saved with an empty value.
                            if (!entry.IsSet())
                            {
                                items2Delete.Add(existingItem);
                            }
                            else
                            {
                                existingItem.ModifiedBy = userTitle;
                                existingItem.ModifiedOnUtc = nowUtc;
                                existingItem.Value = entry.Value;
                                existingItem.Key = entry.Key;
                                items2Save.Add(existingItem);
                            }
                        }
                        continue;
                    }
                }

                // Placeholders that were never filled stay unwritten, since they are new and not
                // set.
                if (!entry.Deleted && entry.IsSet())
                {
                    items2Save.Add(new GlobalTranslation
                    {
                        Id = Guid.NewGuid(),
                        CreatedBy = userTitle,
                        CreatedOnUtc = nowUtc,
                        LCID = entry.LCID,
                        Key = entry.Key,
                        ModifiedBy = userTitle,
                        ModifiedOnUtc = nowUtc,
                        Value = entry.Value
                    });
                }
            }

            repositoryProxy.Delete(items2Delete);
            repositoryProxy.AddOrUpdate(items2Save);

            return true;
        }

        /// <summary>
        /// Starts loading on the thread pool, with errors reported through the window view model.
        /// It then resets change state so the window opens unchanged.
        /// </summary>
        private GlobalProviderConfigurationWindowViewModel CreateConfigurationsViewModel(IRepositoryProxy repositoryProxy, Window window)
        {
            var viewModel = new GlobalProviderConfigurationWindowViewModel(false, window, repositoryProxy.CurrentUser.LoginName);
            Task.Run(() => viewModel.RunReportingErrorsAsync(() => LoadConfigurationViewModelsAsync(repositoryProxy, viewModel.Configurations, window.Dispatcher)));
            viewModel.ResetChanged();
            return viewModel;
        }

        /// <summary>
        /// Translation counterpart of CreateConfigurationsViewModel, with the same load-then-reset
        /// order.
        /// </summary>
        private GlobalProviderConfigurationWindowViewModel CreateTranslationsViewModel(IRepositoryProxy repositoryProxy, Window window)
        {
            var viewModel = new GlobalProviderConfigurationWindowViewModel(true, window, repositoryProxy.CurrentUser.Title);
            Task.Run(() => viewModel.RunReportingErrorsAsync(() => LoadTranslationViewModelsAsync(repositoryProxy, viewModel.Configurations, window.Dispatcher)));
            viewModel.ResetChanged();
            return viewModel;
        }

        /// <summary>
        /// Unsubscribes from repository events, frees the window slot, and stores the window size
        /// for its kind.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            var window = (GlobalConfigurationEditorWindow)sender;
            var viewModel = (GlobalProviderConfigurationWindowViewModel)window.DataContext;
            viewModel.Configurations.UnsubscribeRepositoryChangeEvents();

            var translation = viewModel.Configurations.IsTranslation;

            // Clearing the slot under the same lock as OpenWindow lets the next open call create a
            // fresh window.
            lock (_windowLock)
            {
                if (translation)
                {
                    _translationWindow = null;
                }
                else
                {
                    _configurationWindow = null;
                }
            }

            // The size is saved only in the normal state, so maximized or minimized dimensions
            // never replace the stored ones, and only when it actually differs.
            if (window.WindowState == WindowState.Normal)
            {
                var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;
                if (translation)
                {
                    if (settings.GlobalTranslationProviderWindowHeight != window.Height || settings.GlobalTranslationProviderWindowWidth != window.Width)
                    {
                        settings.GlobalTranslationProviderWindowHeight = window.Height;
                        settings.GlobalTranslationProviderWindowWidth = window.Width;
                        JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
                    }
                }
                else
                {
                    if (settings.GlobalConfigurationProviderWindowHeight != window.Height || settings.GlobalConfigurationProviderWindowWidth != window.Width)
                    {
                        settings.GlobalConfigurationProviderWindowHeight = window.Height;
                        settings.GlobalConfigurationProviderWindowWidth = window.Width;
                        JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Intercepts the first close of a window with unsaved changes and shows a save prompt
        /// instead. The real close happens later from the prompt's callback.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var window = (GlobalConfigurationEditorWindow)sender;
            // A non-null Tag marks a close that the prompt already confirmed, so the window closes
            // without asking again.
            if (window.Tag == null)
            {
                var dataContext = window.DataContext;
                var viewModel = dataContext as GlobalProviderConfigurationWindowViewModel;
                // Prompts only for a writable view model with changes whose content has finished
                // loading.
                if (viewModel != null && (viewModel.Changed && !viewModel.IsReadonly && viewModel.Configurations.IsReady))
                {
                    // Cancels the close before the prompt appears, because the prompt's answer
                    // arrives asynchronously.
                    e.Cancel = true;

                    GenericMessageBox.ShowDialog<bool?>(
                            window,
                            Resource.TemplateEditorWindow_Closing_SaveChanges_Caption,
                            Resource.TemplateEditorWindow_Closing_SaveChanges_Text,
                            FontAwesomeIcon.ExclamationTriangle)
                        .WithButton(Resource.TemplateEditorWindow_Closing_SaveChanges_ButtonYes, true)
                        .WithButton(Resource.TemplateEditorWindow_Closing_SaveChanges_ButtonNo, false)
                        .WithButton(JalneTro.Core.Resources.ButtonCancel, null, isCancel: true)
                        .Show(
                            async result =>
                            {
                                // A cancelled prompt leaves the window open and its state
                                // untouched.
                                if (result != null)
                                {
                                    // Clearing IsReady while saving means any further close
                                    // attempt does not open a second prompt.
                                    viewModel.Configurations.IsReady = false;
                                    var canBeClosed = true;
                                    // Yes saves through the matching method. No skips saving and
                                    // closes, discarding the edits.
                                    if (result.Value)
                                    {
                                        var repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
                                        if (viewModel.Configurations.IsTranslation)
                                        {
                                            canBeClosed = await SaveTranslationsAsync(repositoryProxy, viewModel.Configurations);
                                        }
                                        else
                                        {
                                            canBeClosed = await SaveConfigurationsAsync(repositoryProxy, viewModel.Configurations);
                                        }
                                    }

                                    // The close or the restore of readiness runs on the window's
                                    // dispatcher, since the save may have resumed on another
                                    // thread.
                                    await window.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        if (canBeClosed)
                                        {
                                            // Marks the close as confirmed so this handler lets it
                                            // through.
                                            window.Tag = true;
                                            window.Close();
                                        }
                                        else
                                        {
                                            // A save cancelled in the conflict dialog keeps the
                                            // window open and editable again.
                                            viewModel.Configurations.IsReady = true;
                                        }
                                    }));
                                }
                            });
                }
            }
        }

        #endregion

        /// <summary>
        /// Describes one language before its view model exists, either backed by a configured
        /// language or by an LCID with explicit flag values.
        /// </summary>
        private class LanguageViewModelCreationInfo
        {
            public LanguageViewModelCreationInfo(Language configuredLanguage)
            {
                ConfiguredLanguage = configuredLanguage;
                LCID = configuredLanguage.LCID;
            }
            
            public LanguageViewModelCreationInfo(int lcid, bool isDocumentLanguage, bool isUserLanguage, bool isDefaultDocumentLanguage, bool isDefaultUiLanguage)
            {
                LCID = lcid;
                OverwriteIsDocumentLanguage = isDocumentLanguage;
                OverwriteIsUserLanguage = isUserLanguage;
                OverwriteIsDefaultDocumentLanguage = isDefaultDocumentLanguage;
                OverwriteIsDefaultUiLanguage = isDefaultUiLanguage;
            }

            public int LCID { get; }

            public Language ConfiguredLanguage { get; }

            /// <summary>
            /// These stay null when the info was built from a configured language, so
            /// CreateViewModel falls back to that language's flags.
            /// </summary>
            public bool? OverwriteIsDocumentLanguage { get; }
            public bool? OverwriteIsUserLanguage { get; }
            public bool? OverwriteIsDefaultDocumentLanguage { get; }
            public bool? OverwriteIsDefaultUiLanguage { get; }
            public bool IsUnknown { get; set; }

            public LanguageViewModel CreateViewModel()
            {
                return CreateViewModel(Array.Empty<LanguageViewModel>());
            }

            /// <summary>
            /// Explicit flags win over the configured language's flags, and false is used when
            /// neither exists. The document and user flags are then OR'd with the children's flags,
            /// so a parent whose own flags are false but whose child en-US is a document language
            /// becomes a document language too. Default flags are never taken from children.
            /// </summary>
            protected LanguageViewModel CreateViewModel(LanguageViewModel[] children)
            {
                var isDefaultDocumentLanguage = OverwriteIsDefaultDocumentLanguage ?? ConfiguredLanguage?.IsDefaultDocumentLanguage ?? false;
                var isDefaultUiLanguage = OverwriteIsDefaultUiLanguage ?? ConfiguredLanguage?.IsDefaultUiLanguage ?? false;
                var isDocumentLanguage = OverwriteIsDocumentLanguage ?? ConfiguredLanguage?.IsDocumentLanguage ?? false;
                var isUserLanguage = OverwriteIsUserLanguage ?? ConfiguredLanguage?.IsUserLanguage ?? false;

                if (children.Any())
                {
                    isDocumentLanguage = isDocumentLanguage || children.Any(c => c.IsDocumentLanguage);
                    isUserLanguage = isUserLanguage || children.Any(c => c.IsUserLanguage);
                }

                return new LanguageViewModel(new CultureInfo(LCID), children, isDefaultDocumentLanguage, isDefaultUiLanguage, isDocumentLanguage, isUserLanguage, IsUnknown);
            }
        }

        /// <summary>
        /// A top-level language info that collects its child infos as the tree is built.
        /// </summary>
        private class LanguageViewModelCreationInfoParent : LanguageViewModelCreationInfo
        {
            public List<LanguageViewModelCreationInfo> Children { get; } = new List<LanguageViewModelCreationInfo>();

            public LanguageViewModelCreationInfoParent(Language configuredLanguage)
                : base(configuredLanguage)
            {
            }

            public LanguageViewModelCreationInfoParent(int lcid, bool isDocumentLanguage, bool isUserLanguage, bool isDefaultDocumentLanguage, bool isDefaultUiLanguage)
                : base(lcid, isDocumentLanguage, isUserLanguage, isDefaultDocumentLanguage, isDefaultUiLanguage)
            {
            }

            /// <summary>
            /// Builds the child view models first and then the parent from them, so the parent's
            /// flags can include its children's flags.
            /// </summary>
            public LanguageViewModel CreateViewModelIncludingChildren()
            {
                var childModels = Children.Select(x => x.CreateViewModel()).ToArray();
                return CreateViewModel(childModels);
            }
        }
    }
}
