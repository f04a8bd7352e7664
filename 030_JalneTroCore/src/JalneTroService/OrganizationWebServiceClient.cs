namespace JalneTro.Core.JalneTroService
{
    using System;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OrganizationWebServiceClient : System.ServiceModel.ClientBase<JalneTro.Core.JalneTroService.IOrganizationWebService>, JalneTro.Core.JalneTroService.IOrganizationWebService, System.IDisposable {
        
        public OrganizationWebServiceClient() {
        }
        
        public OrganizationWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetOrganizationUnitChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetOrganizationUnitChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.OrganizationUnit> ResolveOrganizationUnitConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.OrganizationUnit> conflicts) {
            return base.Channel.ResolveOrganizationUnitConflict(conflicts);
        }
        
        public ulong SaveOrganizationUnit(JalneTro.Core.JalneTroService.OrganizationUnit documentFunction) {
            return base.Channel.SaveOrganizationUnit(documentFunction);
        }
        
        public void DeleteOrganizationUnit(System.Guid id) {
            base.Channel.DeleteOrganizationUnit(id);
        }
        
        public JalneTro.Core.JalneTroService.OrganizationUnit GetOrganizationUnit(System.Guid id) {
            return base.Channel.GetOrganizationUnit(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.OrganizationUnit> GetOrganizationUnits(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetOrganizationUnits(ids);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetUserChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetUserChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.User> ResolveUserConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.User> conflicts) {
            return base.Channel.ResolveUserConflict(conflicts);
        }
        
        public ulong SaveUser(JalneTro.Core.JalneTroService.User user) {
            return base.Channel.SaveUser(user);
        }
        
        public void DeleteUser(System.Guid id) {
            base.Channel.DeleteUser(id);
        }
        
        public JalneTro.Core.JalneTroService.User GetUser(System.Guid id) {
            return base.Channel.GetUser(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.User> GetUsers(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetUsers(ids);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetProfileChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetProfileChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Profile> ResolveProfileConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Profile> conflicts) {
            return base.Channel.ResolveProfileConflict(conflicts);
        }
        
        public ulong SaveProfile(JalneTro.Core.JalneTroService.Profile user) {
            return base.Channel.SaveProfile(user);
        }
        
        public void DeleteProfile(System.Guid id) {
            base.Channel.DeleteProfile(id);
        }
        
        public JalneTro.Core.JalneTroService.Profile GetProfile(System.Guid id) {
            return base.Channel.GetProfile(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Profile> GetProfiles(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetProfiles(ids);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.PermittedProfile> GetProfilesForUser(System.Guid userId) {
            return base.Channel.GetProfilesForUser(userId);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetFieldChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetFieldChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> ResolveFieldConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> conflicts) {
            return base.Channel.ResolveFieldConflict(conflicts);
        }
        
        public ulong SaveField(JalneTro.Core.JalneTroService.Field field) {
            return base.Channel.SaveField(field);
        }
        
        public void DeleteField(System.Guid id) {
            base.Channel.DeleteField(id);
        }
        
        public JalneTro.Core.JalneTroService.Field GetField(System.Guid id) {
            return base.Channel.GetField(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> GetFieldsBulk(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetFieldsBulk(ids);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetBlobChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetBlobChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Blob> ResolveBlobConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Blob> conflicts) {
            return base.Channel.ResolveBlobConflict(conflicts);
        }
        
        public ulong SaveBlob(JalneTro.Core.JalneTroService.Blob field) {
            return base.Channel.SaveBlob(field);
        }
        
        public void DeleteBlob(System.Guid id) {
            base.Channel.DeleteBlob(id);
        }
        
        public JalneTro.Core.JalneTroService.Blob GetBlob(System.Guid id) {
            return base.Channel.GetBlob(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Blob> GetBlobs(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetBlobs(ids);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetUserFavoriteTemplateChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetUserFavoriteTemplateChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteTemplate> ResolveUserFavoriteTemplateConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteTemplate> conflicts) {
            return base.Channel.ResolveUserFavoriteTemplateConflict(conflicts);
        }
        
        public ulong SaveUserFavoriteTemplate(JalneTro.Core.JalneTroService.UserFavoriteTemplate userFavoriteTemplate) {
            return base.Channel.SaveUserFavoriteTemplate(userFavoriteTemplate);
        }
        
        public JalneTro.Core.JalneTroService.UserFavoriteTemplate GetUserFavoriteTemplate(System.Guid id) {
            return base.Channel.GetUserFavoriteTemplate(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteTemplate> GetUserFavoriteTemplates(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetUserFavoriteTemplates(ids);
        }
        
        public void DeleteUserFavoriteTemplate(System.Guid id) {
            base.Channel.DeleteUserFavoriteTemplate(id);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetUserFavoriteSnippetChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetUserFavoriteSnippetChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteSnippet> ResolveUserFavoriteSnippetConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteSnippet> conflicts) {
            return base.Channel.ResolveUserFavoriteSnippetConflict(conflicts);
        }
        
        public ulong SaveUserFavoriteSnippet(JalneTro.Core.JalneTroService.UserFavoriteSnippet userFavoriteTemplate) {
            return base.Channel.SaveUserFavoriteSnippet(userFavoriteTemplate);
        }
        
        public JalneTro.Core.JalneTroService.UserFavoriteSnippet GetUserFavoriteSnippet(System.Guid id) {
            return base.Channel.GetUserFavoriteSnippet(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteSnippet> GetUserFavoriteSnippets(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetUserFavoriteSnippets(ids);
        }
        
        public void DeleteUserFavoriteSnippet(System.Guid id) {
            base.Channel.DeleteUserFavoriteSnippet(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> GetFields(JalneTro.Shared.Enum.FieldPartOfEnum partOf, System.Guid id) {
            return base.Channel.GetFields(partOf, id);
        }
        
        public void SaveFields(JalneTro.Shared.Enum.FieldPartOfEnum partOf, System.Guid id, System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> fields) {
            base.Channel.SaveFields(partOf, id, fields);
        }
        
        public System.Collections.Generic.List<UserAndProfiles> FindUser(string name, int maxCount) {
            return base.Channel.FindUser(name, maxCount);
        }
        
        public System.Collections.Generic.List<JalneTroUserGroup> FindJalneTroUserGroups(string name, int maxCount) {
            return base.Channel.FindJalneTroUserGroups(name, maxCount);
        }
        
        public System.Collections.Generic.List<SecurityAccount> FindJalneTroUserOrGroups(string searchTerm, int maxCount, bool includeUsers, bool includeGroups) {
            return base.Channel.FindJalneTroUserOrGroups(searchTerm, maxCount, includeUsers, includeGroups);
        }

        void System.IDisposable.Dispose() {
            bool closed = false;
            try {
                if (this.State != System.ServiceModel.CommunicationState.Faulted) {
                    this.Close();
                    closed = true;
                }
            }
            finally {
                if (!closed) {
                    this.Abort();
                }
            }
        }
    }
}
