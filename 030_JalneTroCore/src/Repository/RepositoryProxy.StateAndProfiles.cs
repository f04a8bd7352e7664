using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Network;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.Events;
using JalneTro.Core.Repository.ServiceAdapter;
using JalneTro.Core.Settings;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Infrastructure.Progress;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// State, events and the user, profile and organization unit data of the repository.
    /// </summary>
    [Export(typeof(IRepositoryProxy))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class RepositoryProxy
    {
        private const string _recentlyUsedTemplatesKey = "RecentlyUsedTemplates";
        private const string _recentlyUsedSnippetsKey = "RecentlyUsedSnippets";

        private readonly object _isSynchronizingLock = new object();
        private readonly ObjectFileCache _cache;
        private readonly ProxyDataSet _proxyDataSet;
        private readonly SynchronizationTimer _synchronizationTimer;
        private CombinedProgress _progress;
        private bool _templateAdminMode;

        [ImportingConstructor]
        public RepositoryProxy(IEventAggregator eventAggregator, ILoggerFacade logger) : this(eventAggregator, logger, ObjectFileCache.Instance)
        {
        }

        public RepositoryProxy(IEventAggregator eventAggregator, ILoggerFacade logger, ObjectFileCache cache)
        {
            EventAggregator = eventAggregator;
            Logger = logger;
            _cache = cache;
            _proxyDataSet = new ProxyDataSet(cache, eventAggregator);
            _synchronizationTimer = new SynchronizationTimer(SynchronizationTimerElapsed);
        }

        protected IEventAggregator EventAggregator { get; }

        protected ILoggerFacade Logger { get; }

        #region Sync state and events

        public event ProxyDataSyncProgressHandler SynchronizeProgressEvent;

        public event EventHandler<SynchronizedFinishedEventArgs> SynchronizeFinishedEvent;

        public event EventHandler<ThreadExceptionEventArgs> SynchronizeFailedEvent;

        public event EventHandler ProfileChangedEvent;

        public event EventHandler TemplateAdminModeUpdatedEvent;

        public bool HasLastSyncSucceeded { get; set; }

        public bool RestartAfterSync { get; set; }

        public bool TemplateAdminMode
        {
            get { return _templateAdminMode; }
            set
            {
                if (_templateAdminMode != value)
                {
                    _templateAdminMode = value;
                    TemplateAdminModeUpdatedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the cache when it cannot be used as it is (other cache version, other encryption
        /// or a bad key, other service, the reset key set, or Ctrl+Shift+C held), loads the offline
        /// data and starts the sync timer.
        /// </summary>
        public void Initialize()
        {
            InitializeProgress(true);
            if (CheckIfCacheVersionChanged() || CheckIfCacheEncryptionChangedOrKeyIsInvalid() || CheckIfCacheUrlChanged() || CheckIfCacheResetKeyIsPresent() || CheckIfCacheShortcutIsPressed())
            {
                Trace.TraceInformation("RepositoryProxy: cache reset at start.");
                Reset();
            }

            _proxyDataSet.Load();
            _progress.ForceProgressChanged();

            var settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;
            _synchronizationTimer.SetIntervalAndMaxDelay(settings.SynchronizationInterval, settings.SynchronizationMaxDelayAfterStart, LastSucceededSyncTime);
        }

        /// <summary>
        /// Reports the sync progress of all tables as SynchronizeProgressEvent, in per mille.
        /// </summary>
        private void InitializeProgress(bool isInitialSync)
        {
            var progress = _proxyDataSet.CreateProgress();
            progress.ProgressChanged += () => SynchronizeProgressEvent?.Invoke(this, new ProxyDataSyncProgressArgs(1000, (int)(progress.NormalizedValue * 1000), "sync", false, isInitialSync));
            _progress = progress;
        }

        private void OnSynchronizeFinished(object sender, bool isFirstTime, bool hasNewData, bool restartAfterSync)
        {
            lock (_isSynchronizingLock)
            {
                IsSyncing = false;
            }
            SynchronizeFinishedEvent?.Invoke(sender, new SynchronizedFinishedEventArgs { IsFirstTime = isFirstTime, HasNewData = hasNewData, RestartAfterSync = restartAfterSync });
        }

        /// <summary>
        /// Tells the listeners that the offline data is ready without a sync, as after a start with
        /// a recent cache.
        /// </summary>
        public void RaiseRepositoryOnSynchronizeFinishedEvent()
        {
            SynchronizeFinishedEvent?.Invoke(this, new SynchronizedFinishedEventArgs { IsFirstTime = false, HasNewData = false, RestartAfterSync = RestartAfterSync });
        }

        public void Dispose()
        {
            _synchronizationTimer.Dispose();
        }

        #endregion

        #region Current user

        /// <summary>
        /// The primary user row the server synchronizes for the logged-on user; an empty user
        /// before the first sync.
        /// </summary>
        public User CurrentUser => _proxyDataSet.User.FirstOrDefault(x => x.IsPrimary) ?? new User();

        public Guid CurrentUserId => CurrentUser.Id;

        /// <summary>
        /// The user's own SID followed by the SIDs of the user's groups.
        /// </summary>
        public IEnumerable<string> CurrentUserSIDs
        {
            get
            {
                var user = CurrentUser;
                return new[] { user.SID }.Where(x => x != null).Concat(user.GroupSids ?? new List<string>());
            }
        }

        public UserContainer CurrentUserContainer => UserContainerBuilder.Create(_proxyDataSet, CurrentUserId);

        public UserContainer InitUserContainer()
        {
            return UserContainerBuilder.Init(_proxyDataSet);
        }

        public UserContainer Copy(UserContainer user)
        {
            return UserContainerBuilder.Copy(user);
        }

        public void Save(UserContainer userFields)
        {
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                tx.InsertOrUpdate<User, Guid>(userFields.User);
                SaveFields(tx, userFields.Fields);
                tx.Complete();
            }
        }

        public void Delete(UserContainer container)
        {
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                DeleteFieldsOf(tx, container.User.Id, null);
                tx.Delete<User, Guid>(container.User.Id);
                tx.Complete();
            }
        }

        /// <summary>
        /// Reads the user and its fields from the server, for users not in the offline data.
        /// </summary>
        public UserContainer AdminGetUser(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                var user = client.Client.GetUser(id);
                return user == null ? null : new UserContainer { User = user, Fields = FieldContainer.GetFieldContainer(client.Client, id, FieldPartOfEnum.User) };
            }
        }

        /// <summary>
        /// Writes the user, its own field values and their blobs to the server directly.
        /// </summary>
        public void AdminSave(UserContainer userFields)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                userFields.User.RowVersion = client.Client.SaveUser(userFields.User);
                SaveFieldsOnServer(client.Client, FieldPartOfEnum.User, userFields.User.Id, userFields.Fields);
            }
        }

        #endregion

        #region Profiles

        public IEnumerable<Profile> Profiles => _proxyDataSet.Profiles;

        public int GetProfileRowCount(Func<Profile, bool> predicate)
        {
            return _proxyDataSet.Profiles.Count(predicate);
        }

        /// <summary>
        /// The profile set in the settings while it exists; otherwise the user's first own profile
        /// marked as client default, then the user's first own profile, then any profile.
        /// </summary>
        public Guid DefaultProfileId
        {
            get
            {
                var stored = JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultProfileId;
                if (stored != Guid.Empty && _proxyDataSet.Profiles.ContainsKey(stored))
                {
                    return stored;
                }
                var own = _proxyDataSet.Profiles.Where(x => x.UserId == CurrentUserId).OrderBy(x => x.Title).ToList();
                return (own.FirstOrDefault(x => x.IsDefault(ProfileDefault.Client)) ?? own.FirstOrDefault() ?? _proxyDataSet.Profiles.FirstOrDefault())?.Id ?? Guid.Empty;
            }
            set
            {
                JalneTroSettingsProvider<JalneTroSettings>.Settings.DefaultProfileId = value;
                JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
                ProfileChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The user's own profile marked as Outlook default, else the default profile.
        /// </summary>
        public Guid GetDefaultMailProfileId()
        {
            return _proxyDataSet.Profiles.Where(x => x.UserId == CurrentUserId).FirstOrDefault(x => x.IsDefaultEmailProfile())?.Id ?? DefaultProfileId;
        }

        public Profile GetDefaultMailProfile()
        {
            return GetProfile(GetDefaultMailProfileId());
        }

        public ProfileFieldContainer GetProfileContainer(Guid id)
        {
            return ProfileFieldContainerBuilder.Create(_proxyDataSet, id);
        }

        public ProfileFieldContainer GetProfile(Guid id, Guid overwrittenOrgId)
        {
            return ProfileFieldContainerBuilder.Create(_proxyDataSet, id, overwrittenOrgId);
        }

        /// <summary>
        /// Null when the profile has no picture.
        /// </summary>
        public Image GetProfileImage(Guid profileId)
        {
            return GetProfileContainer(profileId)?.ProfileImage;
        }

        public ProfileFieldContainer InitProfileFieldContainer()
        {
            return ProfileFieldContainerBuilder.InitProfileFieldContainer(_proxyDataSet, CurrentUserContainer);
        }

        public ProfileFieldContainer InitProfileFieldContainer(UserContainer user)
        {
            return ProfileFieldContainerBuilder.InitProfileFieldContainer(_proxyDataSet, user);
        }

        public ProfileFieldContainer EmptyProfileFieldContainer()
        {
            return ProfileFieldContainerBuilder.EmptyProfileFieldContainer(_proxyDataSet);
        }

        public ProfileFieldContainer Copy(ProfileFieldContainer profile)
        {
            return ProfileFieldContainerBuilder.Copy(profile);
        }

        public void Save(ProfileFieldContainer container)
        {
            var isNew = !_proxyDataSet.Profiles.ContainsKey(container.Profile.Id);
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                tx.InsertOrUpdate<Profile, Guid>(container.Profile);
                SaveFields(tx, container.Fields.Where(x => x.Field.OwnerId == container.Profile.Id));
                tx.Complete();
            }
            WriteLogEntry(isNew ? LogActionType.Create : LogActionType.Update, LogObjectType.Profile, container.Profile.Id, container.Profile.Title);
            ProfileChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Delete(ProfileFieldContainer container)
        {
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                DeleteFieldsOf(tx, container.Profile.Id, null);
                tx.Delete<Profile, Guid>(container.Profile.Id);
                tx.Complete();
            }
            WriteLogEntry(LogActionType.Delete, LogObjectType.Profile, container.Profile.Id, container.Profile.Title);
            ProfileChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the profile and its fields from the server.
        /// </summary>
        public ProfileFieldContainer AdminGetProfile(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                var profile = client.Client.GetProfile(id);
                return profile == null ? null : new ProfileFieldContainer { Profile = profile, Fields = FieldContainer.GetFieldContainer(client.Client, id, FieldPartOfEnum.All) };
            }
        }

        public List<PermittedProfile> AdminGetPermittedProfiles(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.GetProfilesForUser(id);
            }
        }

        public void AdminSave(ProfileFieldContainer container)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                container.Profile.RowVersion = client.Client.SaveProfile(container.Profile);
                SaveFieldsOnServer(client.Client, FieldPartOfEnum.Profile, container.Profile.Id, container.Fields.Where(x => x.Field.OwnerId == container.Profile.Id));
            }
        }

        public void AdminDelete(ProfileFieldContainer container)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                client.Client.DeleteProfile(container.Profile.Id);
            }
        }

        /// <summary>
        /// Gives the profile the organization unit and takes over the unit's fields in place of
        /// the profile's organization fields.
        /// </summary>
        public void UpdateProfileWithAssignedOrganizationData(Guid organizationUnitId, ProfileFieldContainer profile)
        {
            var organizationUnit = _proxyDataSet.OrganizationUnits.Get(organizationUnitId);
            var assigned = ProfileFieldContainerBuilder.Create(_proxyDataSet, profile.Profile.Id, organizationUnitId);
            profile.Profile.OrganizationUnitId = organizationUnitId;
            profile.Profile.OrganizationUnitName = organizationUnit?.Title;
            profile.Fields = profile.Fields.Where(x => x.Field.PartOf != FieldPartOfEnum.OrganizationUnit)
                                   .Concat(assigned.Fields.Where(x => x.Field.PartOf == FieldPartOfEnum.OrganizationUnit))
                                   .ToList();
        }

        public void AssignOrganizationUnitToProfile(Guid organizationUnitId, Guid profileId)
        {
            var container = GetProfileContainer(profileId);
            UpdateProfileWithAssignedOrganizationData(organizationUnitId, container);
            Save(container);
        }

        #endregion

        #region Organization units

        /// <summary>
        /// With includePath every unit gets its path "//root/.../title".
        /// </summary>
        public ICollection<OrganizationUnit> GetAllOrganizationUnits(bool includePath = false)
        {
            var all = _proxyDataSet.OrganizationUnits.ToList();
            if (includePath)
            {
                var byId = all.ToDictionary(x => x.Id);
                string PathOf(OrganizationUnit unit) => unit.ParentId.HasValue && byId.TryGetValue(unit.ParentId.Value, out var parent) ? PathOf(parent) + "/" + unit.Title : "//" + unit.Title;
                all.ForEach(x => x.Path = PathOf(x));
            }
            return all;
        }

        public OrganizationUnit GetOrganizationUnit(Guid id)
        {
            return _proxyDataSet.OrganizationUnits.Get(id);
        }

        public OrganizationUnitContainer GetOrganizationUnitContainer(Guid id, DateTime? dateOfVersion = null)
        {
            return OrganizationUnitContainerBuilder.Create(_proxyDataSet, new[] { id }, dateOfVersion).Single();
        }

        public IEnumerable<OrganizationUnitContainer> GetOrganizationUnitContainers(IEnumerable<Guid> ids, DateTime? dateOfVersion = null)
        {
            return OrganizationUnitContainerBuilder.Create(_proxyDataSet, ids.ToList(), dateOfVersion).ToList();
        }

        public OrganizationUnitContainer InitOrganizationUnitContainer(Guid organizationUnitId)
        {
            return OrganizationUnitContainerBuilder.Init(_proxyDataSet, organizationUnitId);
        }

        public OrganizationUnitContainer CreateScheduledVersion(OrganizationUnitContainer containerToCreateFrom, DateTime newValidFromDate)
        {
            return OrganizationUnitContainerBuilder.CreateScheduledVersion(containerToCreateFrom, newValidFromDate);
        }

        public void ChangeScheduledDate(OrganizationUnitContainer containerToChangeScheduledDate, DateTime newValidFromDate)
        {
            OrganizationUnitContainerBuilder.ChangeScheduledDate(containerToChangeScheduledDate, newValidFromDate);
            Save(containerToChangeScheduledDate);
        }

        /// <summary>
        /// Deletes the unit's own fields of the container's date version.
        /// </summary>
        public void DeleteScheduledVersion(OrganizationUnitContainer containerWithScheduledVersion)
        {
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                DeleteFieldsOf(tx, containerWithScheduledVersion.OrganizationUnit.Id, containerWithScheduledVersion.DateVersion);
                tx.Complete();
            }
        }

        public void Save(OrganizationUnitContainer container)
        {
            var isNew = !_proxyDataSet.OrganizationUnits.ContainsKey(container.OrganizationUnit.Id);
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                tx.InsertOrUpdate<OrganizationUnit, Guid>(container.OrganizationUnit);
                SaveFields(tx, container.Fields.Where(x => x.Field.OwnerId == container.OrganizationUnit.Id));
                tx.Complete();
            }
            WriteLogEntry(isNew ? LogActionType.Create : LogActionType.Update, LogObjectType.OrganisationUnit, container.OrganizationUnit.Id, container.OrganizationUnit.Title);
        }

        public void Delete(OrganizationUnitContainer container)
        {
            using (var tx = _proxyDataSet.CreateTransaction())
            {
                DeleteFieldsOf(tx, container.OrganizationUnit.Id, null);
                tx.Delete<OrganizationUnit, Guid>(container.OrganizationUnit.Id);
                tx.Complete();
            }
            WriteLogEntry(LogActionType.Delete, LogObjectType.OrganisationUnit, container.OrganizationUnit.Id, container.OrganizationUnit.Title);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Stores the fields that have an own value with their blobs; an inherited field has no row
        /// of its own, so a stored row of it is deleted.
        /// </summary>
        private void SaveFields(IClientChangeTransaction tx, IEnumerable<FieldContainer> fields)
        {
            foreach (var container in fields)
            {
                if (container.Field.Inherited)
                {
                    if (_proxyDataSet.Fields.ContainsKey(container.Field.Id))
                    {
                        tx.Delete<Field, Guid>(container.Field.Id);
                    }
                    continue;
                }

                if (container.Blob != null && container.Field.BlobId.HasValue)
                {
                    container.Blob.Id = container.Field.BlobId.Value;
                    tx.InsertOrUpdate<Blob, Guid>(container.Blob);
                }
                tx.InsertOrUpdate<Field, Guid>(container.Field);
            }
        }

        /// <summary>
        /// Deletes the owner's fields, of one ValidFrom date only when given.
        /// </summary>
        private void DeleteFieldsOf(IClientChangeTransaction tx, Guid ownerId, DateTime? validFrom)
        {
            foreach (var field in _proxyDataSet.Fields.GetViaIndex(nameof(Field.OwnerId), ownerId).Where(x => validFrom == null || x.ValidFrom == validFrom.Value))
            {
                tx.Delete<Field, Guid>(field.Id);
            }
        }

        private static void SaveFieldsOnServer(OrganizationWebServiceClient client, FieldPartOfEnum partOf, Guid ownerId, IEnumerable<FieldContainer> fields)
        {
            var own = fields.Where(x => !x.Field.Inherited).ToList();
            foreach (var container in own.Where(x => x.Blob != null && x.Field.BlobId.HasValue))
            {
                container.Blob.Id = container.Field.BlobId.Value;
                container.Blob.RowVersion = client.SaveBlob(container.Blob);
            }
            client.SaveFields(partOf, ownerId, own.Select(x => x.Field).ToList());
        }

        /// <summary>
        /// The picture of the field bound as binding in the language, as base64; null when the
        /// field or its picture is missing.
        /// </summary>
        public string GetImageDataForBinding(IDictionary<(string, int), FieldContainer> fields, string binding, int lcid)
        {
            if (!fields.TryGetValue((binding, lcid), out var container))
            {
                return null;
            }
            var content = container.Blob?.Content ?? container.InheritedBlob?.Content;
            return content == null ? null : Convert.ToBase64String(content);
        }

        public ICollection<FieldDefinition> FieldDefinitions => _proxyDataSet.FieldDefinitions.ToList();

        /// <summary>
        /// The definitions become exactly the given ones: missing ones are deleted.
        /// </summary>
        public void SaveFieldDefinitions(ICollection<FieldDefinition> fieldDefinitions)
        {
            using (_proxyDataSet.CreateScope())
            {
                var kept = new HashSet<Guid>(fieldDefinitions.Select(x => x.Id));
                _proxyDataSet.FieldDefinitions.Delete(_proxyDataSet.FieldDefinitions.Select(x => x.Id).Where(id => !kept.Contains(id)).ToList());
                _proxyDataSet.FieldDefinitions.InsertOrUpdate(fieldDefinitions);
            }
        }

        #endregion
    }
}
