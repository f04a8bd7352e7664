/*
 * Declares one repository facade that inherits eight repository interfaces and adds sync control,
 * current-user data, profiles, organization units, templates, tags, snippets and global metadata.
 * A sync is started through TrySync or StartSyncWithTicket, each returning a bool, and its
 * progress, completion and failure are reported through three events whose handlers receive
 * different argument types. Save, Delete, AddOrUpdate, Copy and GetProfile are overloaded, so the
 * compile-time type of the argument picks the member that runs. For GetProfile, an extra Guid also
 * changes the result type from Profile to ProfileFieldContainer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.Events;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Shared;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Repository;
using Profile = JalneTro.Core.JalneTroService.Profile;
using Snippet = JalneTro.Core.JalneTroService.Snippet;

namespace JalneTro.Core.Repository
{
    public interface IRepositoryProxy : IDataRepositoryRegistration, ITemplateRepository<Template, TemplateRelation>, IDocumentFunctionRepository<DocumentFunction>, IProfileRepository<Profile>, ISnippetRepository<SnippetData, Snippet, SnippetGroup>, ISettingsRepository, IGlobalConfigurationRepository<GlobalConfiguration>, IGlobalTranslationRepository<GlobalTranslation>
    {
        /// <summary>
        /// Both status flags are get-only here, so callers can read them through this interface but
        /// cannot set them.
        /// </summary>
        bool Failover { get; }

        bool IsOnline { get; }
        
        /// <summary>
        /// The sync-status members in this group have public setters, so callers as well as
        /// implementers can change them.
        /// </summary>
        DateTime LastSucceededSyncTime { get; set; }

        DateTime LastSyncTime { get; set; }

        bool HasLastSyncSucceeded { get; set; }

        bool RestartAfterSync { get; set; }

        bool IsSyncing { get; }

        /// <summary>
        /// When these arguments are omitted, logWarningIfSyncIsRejected is true and isInitialSync
        /// is false. The bool is the only direct result; further details come through the events
        /// below.
        /// </summary>
        bool TrySync(bool logWarningIfSyncIsRejected = true, bool isInitialSync = false);

        /// <summary>
        /// Progress handlers receive the sender and a ProxyDataSyncProgressArgs through the
        /// ProxyDataSyncProgressHandler delegate rather than through EventHandler&lt;T&gt;.
        /// </summary>
        event ProxyDataSyncProgressHandler SynchronizeProgressEvent;

        event EventHandler<SynchronizedFinishedEventArgs> SynchronizeFinishedEvent;

        /// <summary>
        /// Failure handlers read the exception from the Exception property of
        /// ThreadExceptionEventArgs.
        /// </summary>
        event EventHandler<System.Threading.ThreadExceptionEventArgs> SynchronizeFailedEvent;

        Guid CurrentUserId { get; }

        IEnumerable<string> CurrentUserSIDs { get; }

        User CurrentUser { get; }

        UserContainer CurrentUserContainer { get; }

        UserContainer AdminGetUser(Guid id);

        Guid DefaultProfileId { get; set; }

        /// <summary>
        /// The default mail profile is available in two forms: as the bare id or as the full
        /// Profile.
        /// </summary>
        Guid GetDefaultMailProfileId();
        Profile GetDefaultMailProfile();

        event EventHandler ProfileChangedEvent;

        void Initialize();

        UserContainer InitUserContainer();

        event EventHandler TemplateAdminModeUpdatedEvent;

        void RaiseRepositoryOnSynchronizeFinishedEvent();

        bool TemplateAdminMode { get; set; }

        ProfileFieldContainer GetProfileContainer(Guid id);

        Profile GetProfile(Guid id);

        /// <summary>
        /// Unlike GetProfile(Guid), this overload returns a ProfileFieldContainer and also takes a
        /// second Guid, overwrittenOrgId.
        /// </summary>
        ProfileFieldContainer GetProfile(Guid id, Guid overwrittenOrgId);

        ProfileFieldContainer AdminGetProfile(Guid id);

        List<PermittedProfile> AdminGetPermittedProfiles(Guid id);

        /// <summary>
        /// Takes the same two optional flags, with the same defaults, as TrySync.
        /// </summary>
        bool StartSyncWithTicket(bool logWarningIfSyncIsRejected = true, bool isInitialSync = false);

        void AdminDelete(ProfileFieldContainer container);

        void AdminSave(ProfileFieldContainer container);

        void Save(UserContainer userFields);

        /// <summary>
        /// AdminSave has the same parameter type as Save, so the method name, not overload
        /// resolution, selects the admin path.
        /// </summary>
        void AdminSave(UserContainer userFields);

        IEnumerable<Profile> Profiles { get; }

        /// <summary>
        /// The predicate is a Func delegate, not an expression tree, so it can only run as compiled
        /// code on Profile instances and cannot be translated into a query.
        /// </summary>
        int GetProfileRowCount(Func<Profile, bool> predicate);

        Image GetProfileImage(Guid profileId);

        ProfileFieldContainer InitProfileFieldContainer();

        /// <summary>
        /// Initializes without any values
        /// </summary>
        ProfileFieldContainer EmptyProfileFieldContainer();

        ProfileFieldContainer InitProfileFieldContainer(UserContainer user);

        void Save(ProfileFieldContainer container);

        void Delete(ProfileFieldContainer container);

        ProfileFieldContainer Copy(ProfileFieldContainer profile);

        UserContainer Copy(UserContainer user);

        void Delete(UserContainer container);

        void UpdateProfileWithAssignedOrganizationData(Guid organizationUnitId, ProfileFieldContainer profile);

        void AssignOrganizationUnitToProfile(Guid organizationUnitId, Guid profileId);

        /// <summary>
        /// includePath is optional and is false when omitted.
        /// </summary>
        ICollection<OrganizationUnit> GetAllOrganizationUnits(bool includePath = false);

        OrganizationUnit GetOrganizationUnit(Guid id);

        /// <summary>
        /// dateOfVersion is nullable and is null when omitted; the plural form below takes the same
        /// optional date for a whole sequence of ids.
        /// </summary>
        OrganizationUnitContainer GetOrganizationUnitContainer(Guid id, DateTime? dateOfVersion = null);

        IEnumerable<OrganizationUnitContainer> GetOrganizationUnitContainers(IEnumerable<Guid> ids , DateTime? dateOfVersion = null);

        /// <summary>
        /// Shared and DocumentEngine here resolve relative to the enclosing JalneTro namespace, and
        /// the merged result is returned as a raw byte array.
        /// </summary>
        byte[] GetMergedTemplateData(Shared.DocumentFunction.TemplateIds id, int lcid, Guid profileId, CreationMode mode, DocumentEngine.Pipeline.TemplatePipeline.PipelineVersion pipelineVersion);

        OrganizationUnitContainer InitOrganizationUnitContainer(Guid organizationUnitId);

        OrganizationUnitContainer CreateScheduledVersion(OrganizationUnitContainer containerToCreateFrom, DateTime newValidFromDate);

        void ChangeScheduledDate(OrganizationUnitContainer containerToChangeScheduledDate, DateTime newValidFromDate);

        void DeleteScheduledVersion(OrganizationUnitContainer containerWithScheduledVersion);

        void Save(OrganizationUnitContainer container);

        void Delete(OrganizationUnitContainer container);

        Language GetUILanguage();

        Language GetDefaultDocumentLanguage();

        Language GetDefaultUiLanguage();

        ICollection<Language> Languages { get; }

        ICollection<FieldDefinition> FieldDefinitions { get; }

        void SaveFieldDefinitions(ICollection<FieldDefinition> fieldDefinitions);

        /// <summary>
        /// Fields are looked up in a dictionary keyed on a (string, int) tuple, and the result is
        /// returned as a string.
        /// </summary>
        string GetImageDataForBinding(IDictionary<(string, int), FieldContainer> fields, string binding, int lcid);

        List<TemplateGroup> GetTemplateGroups();

        TemplateGroup GetTemplateGroup(Guid id);

        void SaveTemplateGroups(List<TemplateGroup> templateGroups);

        /// <summary>
        /// targetTemplateGroupId is nullable, so a call may name no target group; a single bool
        /// chooses between the two operations in the method name.
        /// </summary>
        void CopyOrMoveTemplate(Guid publicTemplateId, Guid? targetTemplateGroupId, string newName, bool copy);

        Guid BranchTemplateInternal(Guid templateId);

        /// <summary>
        /// metaTemplateId is optional and is null when omitted; GetPublishedTemplatesOrdered below
        /// follows the same rule.
        /// </summary>
        List<Template> GetPublishedTemplatesOfGroupOrdered(Guid templateGroupId, Guid? metaTemplateId = null);

        bool HasTemplateDocument(Template template, BlobTypeEnum blobType);

        byte[] GetTemplateDocument(Template template, BlobTypeEnum blobType);

        List<Template> GetPublishedTemplatesOrdered(Guid? metaTemplateId = null);

        IEnumerable<Template> GetAllVersions(Guid templateId);

        /// <summary>
        /// filterInformation is an out parameter, so it is assigned on every normal return and the
        /// caller must supply a variable for it.
        /// </summary>
        IEnumerable<FilteredTemplate> GetFilteredPublishedTemplates(TemplateGroup templateGroup, int language, Guid profileId,
            IEnumerable<IApplication> allowedApplications, IEnumerable<TemplateState> allowedTemplateStates,
            IEnumerable<WindowsClientVisibility> allowedWindowsClientVisibilities,
            out TemplateFilterInformation filterInformation, bool includeUnsupportedDocumentLanguageTemplates);

        /// <summary>
        /// Unlike the method above, this one takes the templates to filter as allTemplates, and
        /// isTemplatePicker is optional with a default of false.
        /// </summary>
        IEnumerable<FilteredTemplate> GetFilteredTemplatesByTemplateGroup(TemplateGroup templateGroup,
            IEnumerable<Template> allTemplates,
            int language,
            Guid profileId,
            IEnumerable<IApplication> allowedApplications,
            IEnumerable<TemplateState> allowedTemplateStates,
            IEnumerable<WindowsClientVisibility> allowedWindowsClientVisibilities, out TemplateFilterInformation filterInformation, bool isTemplatePicker = false);

        List<Template> GetSubDocuments(SenderType application);

        /// <summary>
        /// Returns all Templates of Type Campaign which are currently active.
        /// </summary>
        IOrderedEnumerable<Template> GetCurrentCampaignTemplates(SenderType application, int documentLanguageId, Guid? profileId = null);
        
        /// <summary>
        /// Returns all Templates of Type MAIL which are currently active.
        /// </summary>
        IEnumerable<Template> GetCurrentMailTemplates(Guid profileId, int docLanguage);

        /// <summary>
        /// Returns the Template of Type Disclaimer which is currently active.
        /// </summary>
        /// <param name="application">Application type of the disclaimer template. (ex., Word, PowerPoint, .. )</param>
        Template GetCurrentDisclaimerTemplate(SenderType application, int documentLanguageId, Guid? profileId = null);

        void UpdateMailSignature();

        void UpdateThemes();
        
        bool ChangeTemplateSortOrder(Guid templateGroupId, Guid template1Id, Guid template2Id);

        void AddToFavorites(Guid templateId);
        void RemoveFromFavorites(Guid templateId);
        List<Template> GetFavorites();
        
        void AddToRecentlyUsedTemplates(Guid templateId);
        void AddToRecentlyUsedSnippets(Guid snippetId);

        /// <summary>
        /// This is a plain EventHandler, so subscribers get no payload and must read the recent
        /// lists through the getters to see what changed.
        /// </summary>
        event EventHandler RecentListUpdatedEvent;
        
        List<Template> GetRecentlyUsedTemplates();
        
        void Save(Template srcTemplate);
        
        void DeleteTemplate(Guid templateId);
        void DeleteTemplateInternal(Guid id);

        void SaveTemplateData(Guid id, BlobTypeEnum blobType, string contentType, byte[] data);

        string GetTemplateDocumentContentType(Guid templateId);

        /// <summary>
        /// Writes an Entry to the LogEntry-Database Table
        /// </summary>
        void WriteLogEntry(LogActionType action, LogObjectType objectType = LogObjectType.Unknown, Guid objectId = new Guid(), String objectName = null, string message = null);

        TagItem GetTag(Guid id);
        void DeleteTag(Guid id);
        void AddOrUpdateTag(TagItem item);
        IEnumerable<TagItem> GetTags();
        IEnumerable<TagItem> GetTagsByIds(IEnumerable<Guid> ids);

        /// <summary>
        /// The class constraint limits T to reference types, so value types cannot be read through
        /// this method directly.
        /// </summary>
        T CacheGet<T>(string key) where T : class;

        bool IsFavorite(Template template);

        List<TemplateRelation> GetAttachedTemplateRelations(Guid templateId);
        void AttachTemplateRelations(Guid templateId, List<TemplateRelation> relations);

        void CleanupDistributedTemplates();

        #region Snippet + SnippetGroup

        /// <summary>
        /// ids is a params array, so listing no ids yields an empty array rather than null;
        /// removeBinaryData must always be passed first.
        /// </summary>
        SnippetContainer<SnippetData,Snippet,SnippetGroup> GetSnippetContainer(bool removeBinaryData, params Guid[] ids);

        byte[] LoadSnippetData(Guid id);

        /// <summary>
        /// Both the Snippet and SnippetGroup saves take params arrays, so several items can be
        /// saved in one call. DeleteSnippets and DeleteSnippetGroups below need an explicit array
        /// instead.
        /// </summary>
        void Save(params Snippet[] snippets);

        void Save(params SnippetGroup[] groups);

        void SaveSnippetData(Guid id, SnippetType type, int lcid, byte[] data, string contentType, string encoding);

        void ClearSnippetData(Guid id);

        void DeleteSnippets(Guid[] ids);

        void DeleteSnippetGroups(Guid[] ids);

        void SetSnippetFavorite(Guid snippetId, bool isFavorite);

        #endregion

        #region GlobalType / GlobalTranslation

        /// <summary>
        /// Delete items in User-Defined Metadata.
        /// </summary>
        void Delete(IEnumerable<GlobalConfiguration> items2Delete);

        /// <summary>
        /// Add or Update items in User-Defined Metadata.
        /// </summary>
        void AddOrUpdate(IEnumerable<GlobalConfiguration> items2Save);

        /// <summary>
        /// Add or Update GlobalTranslations
        /// </summary>
        void AddOrUpdate(IEnumerable<GlobalTranslation> items2Save);

        /// <summary>
        /// Delete GlobalTranslations
        /// </summary>
        void Delete(IEnumerable<GlobalTranslation> items2Delete);

        #endregion

        /// <summary>
        /// T appears in no parameter, so it can never be inferred and every call must name it
        /// explicitly.
        /// </summary>
        ulong GetLatestRowVersion<T>( );

        /// <summary>
        /// All three targeting parameters are optional, so a call with no arguments uses each
        /// parameter's default.
        /// </summary>
        void DistributeTemplates(Guid filteredMetaTemplateId = default, Guid targetedProfileId = default,
            int targetedDocLcid = 0);


        void SetResetCacheKey();
    }
}
