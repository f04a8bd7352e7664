/*
 * Handles snippet-group deletion, snippet favorites, audit log entries, cache access and
 * cache-invalidation checks, tags, profile lookups and global configuration and translation
 * storage. All of this reads and writes through the _proxyDataSet tables and the _cache store.
 * Reset can clean up distributed templates, wipe the cache and settings, and remove themes.
 * Whether or not it wipes anything, it then calls InsertCacheMarker, whose version and URL entries
 * are what CheckIfCacheVersionChanged and CheckIfCacheUrlChanged later compare against. Tag
 * changes run inside a data-set scope and record a log entry through WriteLogEntry. The async
 * getters wrap synchronous lookups in already-completed tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CubicOrange.Windows.Forms.ActiveDirectory;
using Microsoft.Practices.Prism.Logging;
using MorseCode.ITask;
using JalneTro.Core.Classes;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.Cache;
using JalneTro.Core.Security;
using JalneTro.Core.Settings;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Repository;
using Path = System.IO.Path;

namespace JalneTro.Core.Repository
{
    public partial class RepositoryProxy : IRepositoryProxy, IDataRepositoryRegistration,
        ITemplateRepository<Template, TemplateRelation>, IDocumentFunctionRepository<DocumentFunction>,
        IProfileRepository<Profile>, ISnippetRepository<SnippetData, Snippet, SnippetGroup>, ISettingsRepository,
        IGlobalConfigurationRepository<GlobalConfiguration>, IGlobalTranslationRepository<GlobalTranslation>,
        IDisposable
    {
        
        /// <summary>
        /// SetResetCacheKey stores a timestamp under this key, and CheckIfCacheResetKeyIsPresent
        /// treats any non-empty value here as a pending reset request.
        /// </summary>
        private static string ResetCacheKey = "ResetCacheRequested";

        /// <summary>
        /// Deletes the snippet groups.
        /// </summary>
        /// <param name="ids">The ids.</param>
        public void DeleteSnippetGroups(Guid[] ids)
        {
            // This one container supplies the group, subgroup, snippet and data lookups and the
            // write-permission check for every id in the loop.
            var ownSnippetRepository = GetSnippetContainer(false);

            foreach (var id in ids)
            {
                // Ids with no matching group are skipped silently, so unknown or already-deleted
                // ids cause no error.
                var groupToDelete = ownSnippetRepository.GetSnippetGroup(id);
                if (groupToDelete != null)
                {
                    // A root group (no parent) is deleted unconditionally. A child group is
                    // deleted only when its parent passes CanWriteSnippetGroup; otherwise that id
                    // is skipped without any error.
                    if (groupToDelete.ParentId.HasValue == false ||
                    ownSnippetRepository.CanWriteSnippetGroup(groupToDelete.ParentId.Value))
                    {
                        // get self and all subitems
                        var subGroupIDs =
                            new[] {groupToDelete}.SelectManyRecursive(
                                    snippetGroup => ownSnippetRepository.GetSubGroups(snippetGroup.Id))
                                .Select(g => g.Id).ToArray();

                        // Snippets are gathered from every group in the subtree, and data sets
                        // from those snippets, before anything is deleted, so the lookups still
                        // see the complete hierarchy.
                        var snippetIDs =
                            subGroupIDs.SelectMany(s => ownSnippetRepository.GetSnippetsByGroup(s))
                                .Select(g => g.Id).ToArray();

                        var dataSetIDs =
                            snippetIDs.SelectMany(s => ownSnippetRepository.GetDataForSnippet(s)).Select(d => d.Id)
                                .ToArray();

                        // delete datasets
                        foreach (var dataSetId in dataSetIDs)
                        {
                            // Deletion goes from the bottom up: data sets, then snippets, then
                            // groups, so each row is removed after the rows that point to it.
                            _proxyDataSet.SnippetDatas.Delete(dataSetId);
                        }

                        // delete snippets
                        foreach (var snippetID in snippetIDs)
                        {
                            _proxyDataSet.Snippets.Delete(snippetID);
                        }

                        // delete subgroups
                        foreach (var subGroupId in subGroupIDs)
                        {
                            _proxyDataSet.SnippetGroups.Delete(subGroupId);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sets the snippet favorite.
        /// </summary>
        /// <param name="snippetId">The snippet id.</param>
        public void SetSnippetFavorite(Guid snippetId, bool isFavorite)
        {
            // Existing favorite rows are read first because they are also needed in the branch
            // where the snippet itself no longer exists.
            var existingFavs = _proxyDataSet.UserFavoriteSnippets.GetViaIndex("SnippetId", snippetId).ToArray();
            if (_proxyDataSet.Snippets.GetViaIndex("SnippetId", snippetId).Any())
            {
                // Nothing is written when the stored state already matches the request, for
                // example when a favorite row exists and isFavorite is true.
                if (existingFavs.Any() != isFavorite)
                {
                    if ((!existingFavs.Any()) && isFavorite)
                    {
                        // A single row with a fresh Id marks the snippet as a favorite.
                        _proxyDataSet.UserFavoriteSnippets.InsertOrUpdate(new UserFavoriteSnippet
                        {
                            Id = Guid.NewGuid(), SnippetId = snippetId, 
                        });
                    }
                    else if (existingFavs.Any() && !isFavorite)
                    {
                        // Every matching row is removed, so duplicate favorite rows are cleared as
                        // well.
                        existingFavs.ForEach(s => _proxyDataSet.UserFavoriteSnippets.Delete(s));
                    }

                }
            }
            else
            {
                // When the snippet is gone, its favorite rows are removed whatever isFavorite
                // says, so stale favorites do not linger.
                existingFavs.ForEach(s => _proxyDataSet.UserFavoriteSnippets.Delete(s));
            }
        }


        /// <summary>
        /// Writes a new log entry.
        /// </summary>
        /// <param name="action">The Action.</param>
        /// <param name="objectType">The object type.</param>
        /// <param name="objectId">The affected object id.</param>
        /// <param name="objectName">Name of the affected object.</param>
        /// <param name="message">The message.</param>
        public void WriteLogEntry(LogActionType action, LogObjectType objectType = LogObjectType.Unknown,
            Guid objectId = new Guid(), string objectName = null, string message = null)
        {
            // The default profile supplies the organization unit. With no default profile, the
            // entry gets Guid.Empty and an empty name. The objectId parameter also defaults to
            // Guid.Empty.
            var defaultProfile = _proxyDataSet.Profiles.Get(DefaultProfileId);

            // Action and ObjectType are stored as enum names, and the timestamp is local time.
            var logEntry = new LogEntry
            {
                Id = Guid.NewGuid(),
                Action = action.ToString(),
                EntryTimestamp = DateTime.Now,
                UserId = CurrentUserId,
                User = CurrentUser.LoginName,
                ObjectId = objectId,
                ObjectName = objectName,
                ObjectType = objectType.ToString(),
                OrganizationUnitId = defaultProfile == null ? Guid.Empty : defaultProfile.OrganizationUnitId ?? Guid.Empty,
                OrganizationUnit = defaultProfile == null ? "" : defaultProfile.OrganizationUnitName,
                Message = message
            };
            _proxyDataSet.LogEntries.InsertOrUpdate(logEntry);
        }

        /// <summary>
        /// Sets the reset cache key.
        /// </summary>
        public void SetResetCacheKey()
        {
            // The stored value only has to be non-empty for CheckIfCacheResetKeyIsPresent to
            // report a reset. It is the local time written in the "u" pattern (yyyy-MM-dd
            // HH:mm:ssZ).
            _cache.Insert(ResetCacheKey, DateTime.Now.ToString("u"));
        }

        /// <summary>
        /// Caches the insert.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void CacheInsert<T>(string key, T value)
        {
            // This is a plain pass-through with no type constraint, while CacheGet requires a
            // reference type.
            _cache.Insert(key, value);
        }

        /// <summary>
        /// Caches the get.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <returns>T.</returns>
        public T CacheGet<T>(string key) where T : class
        {

            return _cache.GetOrDefault<T>(key);
        }

        /// <summary>
        /// Inserts the cache marker.
        /// </summary>
        private void InsertCacheMarker()
        {
            // Reset calls this after every run. The stored values are what CacheVersionValidator
            // and CheckIfCacheUrlChanged inspect on a later start.
            _cache.Insert("JalneTroVersion", JalneTroEnvironment.GetVersion());
            _cache.Insert("CacheVersion", 3);
            // The URL is taken from ConnectivityManager here. CheckIfCacheUrlChanged compares it
            // against the configured service URL instead.
            _cache.Insert("ServiceUrl", ConnectivityManager.ServiceUrl);
        }

        /// <summary>
        /// Checks the cache version.
        /// </summary>
        /// <returns>true, if the cache version has changed.</returns>
        private bool CheckIfCacheVersionChanged()
        {
            // A brand-new cache is never reported as changed, even when validation fails.
            return !CacheVersionValidator.Validate(_cache) && !_cache.IsNewCache;
        }

        private bool CheckIfCacheEncryptionChangedOrKeyIsInvalid()
        {
            // Returns true when the file cache's encryption mode differs from the configured
            // setting, or when the error-marker key is present. The key's presence alone is
            // enough, whatever its value.
            return (ObjectFileCache.Instance.IsEncrypted != JalneTroEnvironment.ConfigValueForUseEncryptedCache ||
                   _cache.ContainsKey("EncrpytionErrorsMarker"));
        }

        /// <summary>
        /// Checks if the cache shortcut is pressed: "CTRL"+"SHIFT"+"C"
        /// </summary>
        /// <returns>bool</returns>
        private bool CheckIfCacheShortcutIsPressed()
        {
            // Only the left Ctrl and left Shift keys count, so holding the right-hand modifiers
            // with C does not trigger this.
            return Keyboard.IsKeyDown(Key.LeftCtrl) &&
                    Keyboard.IsKeyDown(Key.LeftShift) &&
                    Keyboard.IsKeyDown(Key.C);
        }

        private bool CheckIfCacheResetKeyIsPresent()
        {
            // Any non-empty string stored under the reset key triggers a reset; an empty string
            // does not.
            return !string.IsNullOrEmpty(_cache.GetOrDefault<string>(ResetCacheKey));
        }


        /// <summary>
        /// Checks if the service URL changed.
        /// </summary>
        /// <returns><c>true</c> if the URL changed, <c>false</c> otherwise.</returns>
        private bool CheckIfCacheUrlChanged()
        {
            var locatorUrl = JalneTroEnvironment.ConfigValueForServiceUrl;
            var cachedUrl = _cache.GetOrDefault<string>("ServiceUrl");

            // Uses the ordinal, case-sensitive string operator, so a URL that differs only in
            // letter case or a trailing slash counts as changed.
            return locatorUrl != cachedUrl;
        }

        /// <summary>
        /// Resets RepositoryProxy and clears the cache.
        /// </summary>
        private void Reset(bool resetCache = true, bool removeThemes = true, bool cleanupDistributionTemplates = true)
        {
            // Distributed templates are cleaned up first, before the cache and settings are wiped.
            if (cleanupDistributionTemplates)
            {
                CleanupDistributedTemplates();
            }

            if (resetCache)
            {
                // Wiping the cache also resets the saved settings to their defaults.
                _cache.Reset();
                JalneTroSettingsProvider<JalneTroSettings>.ResetToDefaultsAndSave();
            }
            
            // The markers are rewritten even when the cache is kept, so the version and URL
            // entries always reflect the current run.
            InsertCacheMarker();

            if (removeThemes)
            {
                ThemeHandler.RemoveJalneTroThemes();
            }
        }
        
        
        /// <summary>
        /// Gets the tag.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>TagItem.</returns>
        public TagItem GetTag(Guid id)
        {
            return _proxyDataSet.Tags.Get(id);
        }

        /// <summary>
        /// Deletes the tag.
        /// </summary>
        /// <param name="id">The id.</param>
        public void DeleteTag(Guid id)
        {
            using (_proxyDataSet.CreateScope())
            {
                // log
                var objectName = _proxyDataSet.Tags.Get(id)?.Name;

                // delete:
                _proxyDataSet.Tags.Delete(_proxyDataSet.Tags.Get(id));

                // remove the tags from the templates
                foreach (var template in _proxyDataSet.Templates.Where(x => x.TagItems.Any(y => y.Id == id)).ToList())
                {
                    // A template is saved only when at least one tag was actually removed from it.
                    if (template.TagItems.RemoveAll(y => y.Id == id) > 0)
                    {
                        Save(template);
                    }
                }

                // log
                WriteLogEntry(LogActionType.Delete, LogObjectType.Tag, id, objectName);
            }
        }

        /// <summary>
        /// Adds or updates the tag.
        /// </summary>
        /// <param name="item">The tag item.</param>
        public void AddOrUpdateTag(TagItem item)
        {
            // New versus existing is decided before the insert, so the log can record Create or
            // Update.
            var isNewTag = _proxyDataSet.Tags.Get(item.Id) == null;
            
            using (_proxyDataSet.CreateScope())
            {
                // The resolver returns true for every server/client pair. The log entry below is
                // written after the scope closes, unlike in DeleteTag.
                _proxyDataSet.Tags.InsertOrUpdate(item, (serverVersion, clientVersion) => true);
            }
            
            // log
            WriteLogEntry(isNewTag ? LogActionType.Create : LogActionType.Update, LogObjectType.Tag, item.Id,
                item.Name);
        }

        /// <summary>
        /// Gets the tags.
        /// </summary>
        /// <returns>IEnumerable&lt;TagItem&gt;.</returns>
        public IEnumerable<TagItem> GetTags()
        {
            // Returns a list already built and sorted by Name, so later table changes do not
            // affect it.
            return _proxyDataSet.Tags.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Gets the tags by ids.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <returns>IEnumerable&lt;TagItem&gt;.</returns>
        public IEnumerable<TagItem> GetTagsByIds(IEnumerable<Guid> ids)
        {
            // Evaluation is deferred: every enumeration repeats the lookups. The output keeps the
            // order and count of the input ids, with one Get result per id.
            return ids.Select(id => _proxyDataSet.Tags.Get(id));
        }

        /// <summary>
        /// Determines whether the specified template is favorite.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns><c>true</c> if the specified template is favorite; otherwise, <c>false</c>.</returns>
        public bool IsFavorite(Template template)
        {
            // A null template returns false instead of throwing.
            return template != null && _proxyDataSet.UserFavoriteTemplates.ContainsViaIndex("TemplateId", template.TemplateId);
        }

        /// <summary>
        /// Time event of the synchronization timer.
        /// </summary>
        private void SynchronizationTimerElapsed()
        {
            // A false result means another synchronization holds the ticket. The timer is
            // restarted in either case, so periodic synchronization continues.
            if (!StartSyncWithTicket(true))
            {
                Logger.Log("The synchronization timer elapsed while another synchronization was ongoing.", Category.Info, Priority.Low);
            }

            _synchronizationTimer.Restart();
        }
        
        public Profile GetProfileByTitle(string title)
        {
            // Blank or whitespace titles return null without touching the profiles.
            if (string.IsNullOrWhiteSpace(title))
            {
                return null;
            }

            var profiles = Profiles;
            if (!profiles.Any())
            {
                return null;
            }

            // Matching ignores case by lower-casing both sides with the invariant culture. When
            // titles repeat, the first match wins.
            return profiles.FirstOrDefault(x => x.Title.ToLowerInvariant() == title.ToLowerInvariant());
        }

        public Profile GetProfile(Guid id)
        {
            return _proxyDataSet.Profiles.Get(id);
        }
        
            /// <summary>
        /// Determines whether [is document function active] [the specified document function id].
        /// </summary>
        /// <param name="documentFunctionId">The document function id.</param>
        /// <returns>
        /// <c>true</c> if [is document function active] [the specified document function id]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDocumentFunctionActive(Guid documentFunctionId)
        {
            var doc = _proxyDataSet.DocumentFunctions.Get(documentFunctionId);
            // An unknown id counts as active, because a missing record yields true.
            return doc?.IsActive ?? true;
        }
        public string GetMetaTemplatePolicy()
        {
            // The policy comes from the cache, not the data set, so it only exists once something
            // has been inserted under this key.
            return this.CacheGet<string>(MetaTemplateDirectory.MetaTemplatePolicySettingsKey);
        }

        public void Delete(IEnumerable<GlobalConfiguration> items2Delete)
        {
            // Items are deleted one at a time by Id. The translation overload below passes all ids
            // in a single call.
            items2Delete.ForEach(item => _proxyDataSet.GlobalConfigurations.Delete(item.Id));
        }

        public void AddOrUpdate(IEnumerable<GlobalConfiguration> items2Save)
        {
            // As with tags, the resolver returns true for every version pair.
            _proxyDataSet.GlobalConfigurations.InsertOrUpdate(items2Save, (g, g2) => true);
        }

        public void AddOrUpdate(IEnumerable<GlobalTranslation> items2Save)
        {
            _proxyDataSet.GlobalTranslations.InsertOrUpdate(items2Save, (g, g2) => true);
        }

        public void Delete(IEnumerable<GlobalTranslation> items2Delete)
        {
            _proxyDataSet.GlobalTranslations.Delete(items2Delete.Select(g => g.Id));
        }

        public ITask<IEnumerable<GlobalConfiguration>> GetAllGlobalConfigurationsAsync()
        {
            // The task wraps the table reference itself, not a copy, so items are read only when
            // the caller enumerates.
            return Task.FromResult<IEnumerable<GlobalConfiguration>>(_proxyDataSet.GlobalConfigurations).AsITask();
        }

        public ITask<IEnumerable<GlobalTranslation>> GetAllGlobalTranslationsAsync()
        {
            return Task.FromResult<IEnumerable<GlobalTranslation>>(_proxyDataSet.GlobalTranslations).AsITask();
        }

        public ITask<IEnumerable<GlobalConfiguration>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids)
        {
            // The array forces every lookup now. Positions match the input ids, and duplicates are
            // kept, unlike the overload that also takes keys.
            return Task.FromResult(ids.Select(id => _proxyDataSet.GlobalConfigurations.Get(id)).ToArray()).AsITask();
        }

        public ITask<IEnumerable<GlobalConfiguration>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids, IEnumerable<string> keys)
        {
            // Ids are de-duplicated first. For ids [A, A] and keys ["x", "y"], where A's Key is
            // "x", only "y" is looked up, giving [A, match-for-y].
            var result = ids.Distinct().Select(id => _proxyDataSet.GlobalConfigurations.Get(id)).ToArray().AsEnumerable();

            if (keys != null && keys.Any()) {
                var keysToFind = keys.Except(result.Where(g => g != null).Select(g => g.Key));

                var items4Keys = keysToFind
                                    .Select(k => _proxyDataSet.GlobalConfigurations.GetViaIndex("Key", k).SingleOrDefault()).ToArray();

                result = result.Concat(items4Keys);

            }

            return Task.FromResult(result).AsITask();
        }

        public ITask<IEnumerable<GlobalTranslation>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids)
        {
            return Task.FromResult(ids.Select(id => _proxyDataSet.GlobalTranslations.Get(id)).ToArray()).AsITask();
        }

        public ITask<IEnumerable<GlobalTranslation>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids, IEnumerable<(string, int)> keys)
        {
            var result = ids.Distinct().Select(id => _proxyDataSet.GlobalTranslations.Get(id)).ToArray().AsEnumerable();

            if (keys != null && keys.Any()) {
                // Works the same way with (Key, LCID) pairs. For example, a found item ("title",
                // 1031) removes that pair from the keys still to look up.
                var keysToFind = keys.Except(result.Where(g => g != null).Select(g => (g.Key, g.LCID)));

                var items4Keys = keysToFind
                                    .Select(k => _proxyDataSet.GlobalTranslations.GetViaIndex("KeyLCID", k).SingleOrDefault()).ToArray();

                result = result.Concat(items4Keys);

            }

            return Task.FromResult(result).AsITask();
        }

        public ITask<IEnumerable<GlobalTranslation>> GetGlobalTranslationsAsync(string key)
        {
            // Returns the index result directly, without building an array, unlike the id-based
            // overloads.
            return Task.FromResult(_proxyDataSet.GlobalTranslations.GetViaIndex("Key", key)).AsITask();
        }

        /// <summary>
        /// Each of these properties exposes this same instance under a narrower interface.
        /// </summary>
        public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => this;

        public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => this;

        public IProfileRepository<IProfile> ProfileRepository => this;

        public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => this;

        public ISettingsRepository SettingsRepository => this;

        public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => this;

        public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => this;

        public ulong GetLatestRowVersion<T>() => _proxyDataSet.GetLatestRowVersion<T>();

        /// <summary>
        /// Takes the LCID of whatever GetDefaultDocumentLanguage returns.
        /// </summary>
        public int DefaultDocumentLcid => GetDefaultDocumentLanguage().LCID;

        /// <summary>
        /// True once any synchronization has succeeded, judged by LastSucceededSyncTime no longer
        /// holding DateTime.MinValue.
        /// </summary>
        public bool AreRepositoriesAvailable => LastSucceededSyncTime != DateTime.MinValue;
    }
}
