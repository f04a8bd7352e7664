// Stand-in replacement for the JalneTro web service, which can't be had here: the setting, template and organization
// services (WCF) the client core calls, answering from and saving into the in-memory ServiceStore. Operations no
// caller in the tree invokes are not served. The service reports itself in trial mode, without a licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using JalneTro.Core.JalneTroService;
using DownloadRequest = JalneTro.Shared.DocumentFunction.DownloadRequest;
using RemoteFileInfo = JalneTro.Shared.DocumentFunction.RemoteFileInfo;
using JalneTro.Shared.Enum;
using Newtonsoft.Json;

namespace JalneTroService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, MaxItemsInObjectGraph = int.MaxValue)]
    public class WebService : ISettingWebService, ITemplateWebService, IOrganizationWebService
    {
        private readonly ServiceStore store;

        public WebService(ServiceStore store)
        {
            this.store = store;
        }

        #region ISettingWebService

        public Dictionary<Guid, ProxyDataObjectChangeState> GetLanguageChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.Languages.GetChanges(latestRowVersion, clientChanges);
        public List<Language> ResolveLanguageConflict(List<Language> conflicts) => store.Languages.ResolveConflict(conflicts);
        public Language GetLanguage(Guid id) => store.Languages.Get(id);
        public List<Language> GetLanguages(List<Guid> ids) => store.Languages.GetAll(ids);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetDocumentFunctionsChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.DocumentFunctions.GetChanges(latestRowVersion, clientChanges);
        public List<DocumentFunction> ResolveDocumentFunctionsConflict(List<DocumentFunction> conflicts) => store.DocumentFunctions.ResolveConflict(conflicts);
        public ulong SaveDocumentFunction(DocumentFunction documentFunction) => store.DocumentFunctions.Save(documentFunction);
        public DocumentFunction GetDocumentFunction(Guid id) => store.DocumentFunctions.Get(id);
        public List<DocumentFunction> GetDocumentFunctions(List<Guid> ids) => store.DocumentFunctions.GetAll(ids);

        public RemoteFileInfo DownloadDocumentFunction(DownloadRequest request)
        {
            KeyValuePair<string, byte[]> file;
            lock (store)
            {
                if (!store.DocumentFunctionFiles.TryGetValue(request.DocumentFunctionId, out file))
                    throw new FaultException($"The document function {request.DocumentFunctionId} has no module file.");
            }
            return new RemoteFileInfo { FileName = file.Key, Length = file.Value.LongLength, FileByteStream = new MemoryStream(file.Value) };
        }

        public Dictionary<Guid, ProxyDataObjectChangeState> GetFieldDefinitionChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.FieldDefinitions.GetChanges(latestRowVersion, clientChanges);
        public List<FieldDefinition> ResolveFieldDefinitionConflict(List<FieldDefinition> conflicts) => store.FieldDefinitions.ResolveConflict(conflicts);
        public ulong SaveFieldDefinition(FieldDefinition documentFunction) => store.FieldDefinitions.Save(documentFunction);
        public void DeleteFieldDefinition(Guid id) => store.FieldDefinitions.Delete(id);
        public FieldDefinition GetFieldDefinition(Guid id) => store.FieldDefinitions.Get(id);
        public List<FieldDefinition> GetFieldDefinitions(List<Guid> ids) => store.FieldDefinitions.GetAll(ids);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetTagItemChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.Tags.GetChanges(latestRowVersion, clientChanges);
        public List<TagItem> ResolveTagItemConflict(List<TagItem> conflicts) => store.Tags.ResolveConflict(conflicts);
        public ulong SaveTagItem(TagItem tagItem) => store.Tags.Save(tagItem);
        public TagItem GetTagItem(Guid id) => store.Tags.Get(id);
        public List<TagItem> GetTagItems(List<Guid> ids) => store.Tags.GetAll(ids);
        public void DeleteTagItem(Guid id) => store.Tags.Delete(id);

        public void AddLogEntry(LogEntry logEntry)
        {
            lock (store) store.LogEntries.Add(logEntry);
        }

        /// <summary>
        /// Several keys joined by commas are answered as a JSON list of the known keys and their values; a single key
        /// with its value, null when unknown.
        /// </summary>
        public string GetSettingString(string key)
        {
            lock (store)
            {
                if (!key.Contains(","))
                    return store.Settings.TryGetValue(key, out var value) ? value : null;
                return JsonConvert.SerializeObject(key.Split(',').Where(store.Settings.ContainsKey).Select(k => new KeyValuePair<string, string>(k, store.Settings[k])).ToList());
            }
        }

        public List<SecurityAccount> GetRoleMembers(RoleEnum role)
        {
            lock (store) return store.RoleMembers.TryGetValue(role, out var members) ? members.ToList() : new List<SecurityAccount>();
        }

        public void AddRoleMember(RoleEnum role, SecurityAccount member, string members)
        {
            lock (store)
            {
                if (!store.RoleMembers.TryGetValue(role, out var list))
                    store.RoleMembers[role] = list = new List<SecurityAccount>();
                if (list.All(x => x.SID != member.SID))
                    list.Add(member);
            }
        }

        public void RemoveRoleMember(RoleEnum role, SecurityAccount member, string members)
        {
            lock (store)
            {
                if (store.RoleMembers.TryGetValue(role, out var list))
                    list.RemoveAll(x => x.SID == member.SID);
            }
        }

        /// <summary>The service reads no directory, so it knows no claims of a user.</summary>
        public List<Claim> GetClaimsForUser(string directoryEntry) => new List<Claim>();

        public Dictionary<string, string> GetClaims() => throw new NotSupportedException();
        public List<ClaimMapType> GetClaimTypes() => throw new NotSupportedException();

        /// <summary>Without a licence the service runs in trial mode.</summary>
        public ServiceInfo Ping() => new ServiceInfo { ServiceVersion = GetType().Assembly.GetName().Version.ToString(), IsInTrialMode = true, DatasourceId = store.DatasourceId };

        public List<ConnectedDatasourceDto> GetConnectedDatabases() =>
            new List<ConnectedDatasourceDto> { new ConnectedDatasourceDto { Id = store.DatasourceId, Name = store.DatasourceName, IsActive = true, IsPrimary = true } };

        public UserInfo Authorize(AuthorizeData authorizeData) => throw new NotSupportedException();
        public List<TenantUser> FindTenantUsers(string searchString) => throw new NotSupportedException();

        #endregion

        #region ITemplateWebService

        public Dictionary<Guid, ProxyDataObjectChangeState> GetTemplateChanges(ulong latestRowVersion, List<Guid> clientTable) => store.Templates.GetChanges(latestRowVersion, clientTable);
        public List<Template> ResolveTemplateConflict(List<Template> conflicts) => store.Templates.ResolveConflict(conflicts);
        public ulong SaveTemplate(Template template) => store.Templates.Save(template);
        public void DeleteTemplate(Guid templateId) => store.Templates.Delete(templateId);
        public Template GetTemplate(Guid templateId) => store.Templates.Get(templateId);
        public List<Template> GetTemplates(List<Guid> templateIds) => store.Templates.GetAll(templateIds);

        public TemplateDocument CreateNewDocument(Guid templateId) => throw new NotSupportedException();
        public Dictionary<Guid, ProxyDataObjectChangeState> GetTemplateDocumentChanges(ulong latestRowVersion, List<Guid> clientTable) => store.TemplateDocuments.GetChanges(latestRowVersion, clientTable);
        public List<TemplateDocument> ResolveTemplateDocumentConflict(List<TemplateDocument> conflicts) => throw new NotSupportedException();
        public ulong SaveTemplateDocument(TemplateDocument document) => throw new NotSupportedException();
        public void DeleteTemplateDocument(Guid templateId) => throw new NotSupportedException();
        public TemplateDocument GetTemplateDocument(Guid documentId) => throw new NotSupportedException();
        public List<TemplateDocument> GetTemplateDocuments(List<Guid> documentIds) => throw new NotSupportedException();

        public Dictionary<Guid, ProxyDataObjectChangeState> GetTemplateGroupChanges(ulong latestRowVersion, List<Guid> clientTable) => store.TemplateGroups.GetChanges(latestRowVersion, clientTable);
        public List<TemplateGroup> ResolveTemplateGroupConflict(List<TemplateGroup> conflicts) => store.TemplateGroups.ResolveConflict(conflicts);
        public ulong SaveTemplateGroup(TemplateGroup group) => store.TemplateGroups.Save(group);
        public void DeleteTemplateGroup(Guid groupId) => store.TemplateGroups.Delete(groupId);
        public TemplateGroup GetTemplateGroup(Guid groupId) => store.TemplateGroups.Get(groupId);
        public List<TemplateGroup> GetTemplateGroups(List<Guid> groupIds) => store.TemplateGroups.GetAll(groupIds);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetTemplateRelationChanges(ulong latestRowVersion, List<Guid> clientTable) => store.TemplateRelations.GetChanges(latestRowVersion, clientTable);
        public List<TemplateRelation> ResolveTemplateRelationConflict(List<TemplateRelation> conflicts) => store.TemplateRelations.ResolveConflict(conflicts);
        public ulong SaveTemplateRelation(TemplateRelation group) => store.TemplateRelations.Save(group);
        public void DeleteTemplateRelation(Guid relationId) => store.TemplateRelations.Delete(relationId);
        public TemplateRelation GetTemplateRelation(Guid groupId) => store.TemplateRelations.Get(groupId);
        public List<TemplateRelation> GetTemplateRelations(List<Guid> groupIds) => store.TemplateRelations.GetAll(groupIds);

        #endregion

        #region IOrganizationWebService

        public Dictionary<Guid, ProxyDataObjectChangeState> GetOrganizationUnitChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.OrganizationUnits.GetChanges(latestRowVersion, clientChanges);
        public List<OrganizationUnit> ResolveOrganizationUnitConflict(List<OrganizationUnit> conflicts) => store.OrganizationUnits.ResolveConflict(conflicts);
        public ulong SaveOrganizationUnit(OrganizationUnit documentFunction) => store.OrganizationUnits.Save(documentFunction);
        public void DeleteOrganizationUnit(Guid id) => store.OrganizationUnits.Delete(id);
        public OrganizationUnit GetOrganizationUnit(Guid id) => store.OrganizationUnits.Get(id);
        public List<OrganizationUnit> GetOrganizationUnits(List<Guid> ids) => store.OrganizationUnits.GetAll(ids);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetUserChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.Users.GetChanges(latestRowVersion, clientChanges);
        public List<User> ResolveUserConflict(List<User> conflicts) => store.Users.ResolveConflict(conflicts);
        public ulong SaveUser(User user) => store.Users.Save(user);
        public void DeleteUser(Guid id) => store.Users.Delete(id);
        public User GetUser(Guid id) => store.Users.Get(id);
        public List<User> GetUsers(List<Guid> ids) => store.Users.GetAll(ids);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetProfileChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.Profiles.GetChanges(latestRowVersion, clientChanges);
        public List<Profile> ResolveProfileConflict(List<Profile> conflicts) => store.Profiles.ResolveConflict(conflicts);
        public ulong SaveProfile(Profile user) => store.Profiles.Save(user);
        public void DeleteProfile(Guid id) => store.Profiles.Delete(id);
        public Profile GetProfile(Guid id) => store.Profiles.Get(id);
        public List<Profile> GetProfiles(List<Guid> ids) => store.Profiles.GetAll(ids);

        /// <summary>
        /// The user's own profiles with the user's permissions, and the profiles shared with the user or one of the
        /// user's groups with the share's permissions.
        /// </summary>
        public List<PermittedProfile> GetProfilesForUser(Guid userId)
        {
            var user = store.Users.Get(userId);
            if (user == null)
                return new List<PermittedProfile>();
            var sids = new[] { user.SID }.Concat(user.GroupSids ?? new List<string>()).ToList();
            return store.Profiles.Rows.Select(p => new
            {
                Profile = p,
                Permissions = p.UserId == userId ? user.Permissions : p.ProfileShares?.Where(s => sids.Contains(s.SID)).SelectMany(s => s.Permissions).Distinct().ToList()
            })
            .Where(x => x.Profile.UserId == userId || x.Permissions?.Count > 0)
            .Select(x => new PermittedProfile { Id = x.Profile.Id, Title = x.Profile.Title, OrganizationId = x.Profile.OrganizationUnitId, OrganizationName = x.Profile.OrganizationUnitName, Permissions = x.Permissions })
            .ToList();
        }

        public Dictionary<Guid, ProxyDataObjectChangeState> GetFieldChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.Fields.GetChanges(latestRowVersion, clientChanges);
        public List<Field> ResolveFieldConflict(List<Field> conflicts) => store.Fields.ResolveConflict(conflicts);
        public ulong SaveField(Field field) => store.Fields.Save(field);
        public void DeleteField(Guid id) => store.Fields.Delete(id);
        public Field GetField(Guid id) => store.Fields.Get(id);
        public List<Field> GetFieldsBulk(List<Guid> ids) => store.Fields.GetAll(ids);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetBlobChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.Blobs.GetChanges(latestRowVersion, clientChanges);
        public List<Blob> ResolveBlobConflict(List<Blob> conflicts) => throw new NotSupportedException();
        public ulong SaveBlob(Blob field) => store.Blobs.Save(field);
        public void DeleteBlob(Guid id) => store.Blobs.Delete(id);
        public Blob GetBlob(Guid id) => store.Blobs.Get(id);
        public List<Blob> GetBlobs(List<Guid> ids) => throw new NotSupportedException();

        public Dictionary<Guid, ProxyDataObjectChangeState> GetUserFavoriteTemplateChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.UserFavoriteTemplates.GetChanges(latestRowVersion, clientChanges);
        public List<UserFavoriteTemplate> ResolveUserFavoriteTemplateConflict(List<UserFavoriteTemplate> conflicts) => store.UserFavoriteTemplates.ResolveConflict(conflicts);
        public ulong SaveUserFavoriteTemplate(UserFavoriteTemplate userFavoriteTemplate) => store.UserFavoriteTemplates.Save(userFavoriteTemplate);
        public UserFavoriteTemplate GetUserFavoriteTemplate(Guid id) => store.UserFavoriteTemplates.Get(id);
        public List<UserFavoriteTemplate> GetUserFavoriteTemplates(List<Guid> ids) => store.UserFavoriteTemplates.GetAll(ids);
        public void DeleteUserFavoriteTemplate(Guid id) => store.UserFavoriteTemplates.Delete(id);

        public Dictionary<Guid, ProxyDataObjectChangeState> GetUserFavoriteSnippetChanges(ulong latestRowVersion, List<Guid> clientChanges) => store.UserFavoriteSnippets.GetChanges(latestRowVersion, clientChanges);
        public List<UserFavoriteSnippet> ResolveUserFavoriteSnippetConflict(List<UserFavoriteSnippet> conflicts) => store.UserFavoriteSnippets.ResolveConflict(conflicts);
        public ulong SaveUserFavoriteSnippet(UserFavoriteSnippet userFavoriteTemplate) => store.UserFavoriteSnippets.Save(userFavoriteTemplate);
        public UserFavoriteSnippet GetUserFavoriteSnippet(Guid id) => store.UserFavoriteSnippets.Get(id);
        public List<UserFavoriteSnippet> GetUserFavoriteSnippets(List<Guid> ids) => store.UserFavoriteSnippets.GetAll(ids);
        public void DeleteUserFavoriteSnippet(Guid id) => store.UserFavoriteSnippets.Delete(id);

        /// <summary>The fields the owner has, of one kind of owner unless partOf is All.</summary>
        public List<Field> GetFields(FieldPartOfEnum partOf, Guid id)
        {
            var definitions = store.FieldDefinitions.Rows.ToDictionary(d => d.Id);
            return store.Fields.Rows.Where(f => f.OwnerId == id && (partOf == FieldPartOfEnum.All || definitions.TryGetValue(f.FieldDefinitionId, out var d) && d.PartOf == partOf)).ToList();
        }

        /// <summary>Saves the owner's fields; a field marked for deletion is deleted.</summary>
        public void SaveFields(FieldPartOfEnum partOf, Guid id, List<Field> fields)
        {
            foreach (var field in fields)
            {
                if (field.Command == SyncCommandEnum.Delete)
                    store.Fields.Delete(field.Id);
                else
                    store.Fields.Save(field);
            }
        }

        /// <summary>The service's users whose login or name contains the name.</summary>
        public List<UserAndProfiles> FindUser(string name, int maxCount) =>
            store.Users.Rows.Where(u => Matches(u.LoginName, name) || Matches(u.Title, name)).Take(maxCount).Select(u => new UserAndProfiles()).ToList();

        public List<JalneTroUserGroup> FindJalneTroUserGroups(string name, int maxCount) => throw new NotSupportedException();

        public List<SecurityAccount> FindJalneTroUserOrGroups(string searchTerm, int maxCount, bool includeUsers, bool includeGroups) =>
            store.SecurityAccounts.Where(a => (a.AccountType == AccountTypeEnum.User ? includeUsers : includeGroups) && (Matches(a.Name, searchTerm) || Matches(a.LoginName, searchTerm)))
                 .Take(maxCount).ToList();

        private static bool Matches(string value, string term) => value != null && value.IndexOf(term ?? "", StringComparison.OrdinalIgnoreCase) >= 0;

        #endregion
    }
}
