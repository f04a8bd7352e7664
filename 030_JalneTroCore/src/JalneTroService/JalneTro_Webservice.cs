namespace JalneTro.Core.JalneTroService
{
    using System.Diagnostics;
    using System.ServiceModel;
    using System;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SettingWebServiceClient : System.ServiceModel.ClientBase<JalneTro.Core.JalneTroService.ISettingWebService>, JalneTro.Core.JalneTroService.ISettingWebService, System.IDisposable {
        
        public SettingWebServiceClient() {
        }
        
        public SettingWebServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SettingWebServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SettingWebServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SettingWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetLanguageChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetLanguageChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Language> ResolveLanguageConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Language> conflicts) {
            return base.Channel.ResolveLanguageConflict(conflicts);
        }
        
        public JalneTro.Core.JalneTroService.Language GetLanguage(System.Guid id) {
            return base.Channel.GetLanguage(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Language> GetLanguages(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetLanguages(ids);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetDocumentFunctionsChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetDocumentFunctionsChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.DocumentFunction> ResolveDocumentFunctionsConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.DocumentFunction> conflicts) {
            return base.Channel.ResolveDocumentFunctionsConflict(conflicts);
        }
        
        public ulong SaveDocumentFunction(JalneTro.Core.JalneTroService.DocumentFunction documentFunction) {
            return base.Channel.SaveDocumentFunction(documentFunction);
        }
        
        public JalneTro.Core.JalneTroService.DocumentFunction GetDocumentFunction(System.Guid id) {
            return base.Channel.GetDocumentFunction(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.DocumentFunction> GetDocumentFunctions(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetDocumentFunctions(ids);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        JalneTro.Shared.DocumentFunction.RemoteFileInfo JalneTro.Core.JalneTroService.ISettingWebService.DownloadDocumentFunction(JalneTro.Shared.DocumentFunction.DownloadRequest request) {
            return base.Channel.DownloadDocumentFunction(request);
        }
        
        public string DownloadDocumentFunction(System.Guid DocumentFunctionId, out long Length, out System.IO.Stream FileByteStream) {
            JalneTro.Shared.DocumentFunction.DownloadRequest inValue = new JalneTro.Shared.DocumentFunction.DownloadRequest();
            inValue.DocumentFunctionId = DocumentFunctionId;
            JalneTro.Shared.DocumentFunction.RemoteFileInfo retVal = ((JalneTro.Core.JalneTroService.ISettingWebService)(this)).DownloadDocumentFunction(inValue);
            Length = retVal.Length;
            FileByteStream = retVal.FileByteStream;
            return retVal.FileName;
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetFieldDefinitionChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetFieldDefinitionChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.FieldDefinition> ResolveFieldDefinitionConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.FieldDefinition> conflicts) {
            return base.Channel.ResolveFieldDefinitionConflict(conflicts);
        }
        
        public ulong SaveFieldDefinition(JalneTro.Core.JalneTroService.FieldDefinition documentFunction) {
            return base.Channel.SaveFieldDefinition(documentFunction);
        }
        
        public void DeleteFieldDefinition(System.Guid id) {
            base.Channel.DeleteFieldDefinition(id);
        }
        
        public JalneTro.Core.JalneTroService.FieldDefinition GetFieldDefinition(System.Guid id) {
            return base.Channel.GetFieldDefinition(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.FieldDefinition> GetFieldDefinitions(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetFieldDefinitions(ids);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTagItemChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges) {
            return base.Channel.GetTagItemChanges(latestRowVersion, clientChanges);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TagItem> ResolveTagItemConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TagItem> conflicts) {
            return base.Channel.ResolveTagItemConflict(conflicts);
        }
        
        public ulong SaveTagItem(JalneTro.Core.JalneTroService.TagItem tagItem) {
            return base.Channel.SaveTagItem(tagItem);
        }
        
        public JalneTro.Core.JalneTroService.TagItem GetTagItem(System.Guid id) {
            return base.Channel.GetTagItem(id);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TagItem> GetTagItems(System.Collections.Generic.List<System.Guid> ids) {
            return base.Channel.GetTagItems(ids);
        }
        
        public void DeleteTagItem(System.Guid id) {
            base.Channel.DeleteTagItem(id);
        }
        
        public void AddLogEntry(JalneTro.Core.JalneTroService.LogEntry logEntry) {
            base.Channel.AddLogEntry(logEntry);
        }

        public string GetSettingString(string key)
        {
            return base.Channel.GetSettingString(key);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.SecurityAccount> GetRoleMembers(JalneTro.Shared.Enum.RoleEnum role) {
            return base.Channel.GetRoleMembers(role);
        }
        
        public void AddRoleMember(JalneTro.Shared.Enum.RoleEnum role, JalneTro.Core.JalneTroService.SecurityAccount member, string members) {
            base.Channel.AddRoleMember(role, member, members);
        }
        
        public void RemoveRoleMember(JalneTro.Shared.Enum.RoleEnum role, JalneTro.Core.JalneTroService.SecurityAccount member, string members) {
            base.Channel.RemoveRoleMember(role, member, members);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Claim> GetClaimsForUser(string directoryEntry) {
            return base.Channel.GetClaimsForUser(directoryEntry);
        }
        
        public System.Collections.Generic.Dictionary<string, string> GetClaims() {
            return base.Channel.GetClaims();
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.ClaimMapType> GetClaimTypes() {
            return base.Channel.GetClaimTypes();
        }

        public JalneTro.Core.JalneTroService.ServiceInfo Ping()
        {
            return base.Channel.Ping();
        }

        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.ConnectedDatasourceDto> GetConnectedDatabases()
        {
            return base.Channel.GetConnectedDatabases();
        }

        public JalneTro.Core.JalneTroService.UserInfo Authorize(JalneTro.Core.JalneTroService.AuthorizeData authorizeData)
        {
            return base.Channel.Authorize(authorizeData);
        }

        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TenantUser> FindTenantUsers(string searchString)
        {
            return base.Channel.FindTenantUsers(searchString);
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

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TemplateWebServiceClient : System.ServiceModel.ClientBase<JalneTro.Core.JalneTroService.ITemplateWebService>, JalneTro.Core.JalneTroService.ITemplateWebService, System.IDisposable
    {
        
        public TemplateWebServiceClient() {
        }
        
        public TemplateWebServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TemplateWebServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TemplateWebServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TemplateWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable) {
            return base.Channel.GetTemplateChanges(latestRowVersion, clientTable);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Template> ResolveTemplateConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Template> conflicts) {
            return base.Channel.ResolveTemplateConflict(conflicts);
        }
        
        public ulong SaveTemplate(JalneTro.Core.JalneTroService.Template template) {
            return base.Channel.SaveTemplate(template);
        }
        
        public void DeleteTemplate(System.Guid templateId) {
            base.Channel.DeleteTemplate(templateId);
        }
        
        public JalneTro.Core.JalneTroService.Template GetTemplate(System.Guid templateId) {
            return base.Channel.GetTemplate(templateId);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.Template> GetTemplates(System.Collections.Generic.List<System.Guid> templateIds) {
            return base.Channel.GetTemplates(templateIds);
        }
        
        public JalneTro.Core.JalneTroService.TemplateDocument CreateNewDocument(System.Guid templateId) {
            return base.Channel.CreateNewDocument(templateId);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateDocumentChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable) {
            return base.Channel.GetTemplateDocumentChanges(latestRowVersion, clientTable);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateDocument> ResolveTemplateDocumentConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateDocument> conflicts) {
            return base.Channel.ResolveTemplateDocumentConflict(conflicts);
        }
        
        public ulong SaveTemplateDocument(JalneTro.Core.JalneTroService.TemplateDocument document) {
            return base.Channel.SaveTemplateDocument(document);
        }
        
        public void DeleteTemplateDocument(System.Guid templateId) {
            base.Channel.DeleteTemplateDocument(templateId);
        }
        
        public JalneTro.Core.JalneTroService.TemplateDocument GetTemplateDocument(System.Guid documentId) {
            return base.Channel.GetTemplateDocument(documentId);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateDocument> GetTemplateDocuments(System.Collections.Generic.List<System.Guid> documentIds) {
            return base.Channel.GetTemplateDocuments(documentIds);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateGroupChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable) {
            return base.Channel.GetTemplateGroupChanges(latestRowVersion, clientTable);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateGroup> ResolveTemplateGroupConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateGroup> conflicts) {
            return base.Channel.ResolveTemplateGroupConflict(conflicts);
        }
        
        public ulong SaveTemplateGroup(JalneTro.Core.JalneTroService.TemplateGroup group) {
            return base.Channel.SaveTemplateGroup(group);
        }
        
        public void DeleteTemplateGroup(System.Guid groupId) {
            base.Channel.DeleteTemplateGroup(groupId);
        }
        
        public JalneTro.Core.JalneTroService.TemplateGroup GetTemplateGroup(System.Guid groupId) {
            return base.Channel.GetTemplateGroup(groupId);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateGroup> GetTemplateGroups(System.Collections.Generic.List<System.Guid> groupIds) {
            return base.Channel.GetTemplateGroups(groupIds);
        }
        
        public System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateRelationChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable) {
            return base.Channel.GetTemplateRelationChanges(latestRowVersion, clientTable);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateRelation> ResolveTemplateRelationConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateRelation> conflicts) {
            return base.Channel.ResolveTemplateRelationConflict(conflicts);
        }
        
        public ulong SaveTemplateRelation(JalneTro.Core.JalneTroService.TemplateRelation group) {
            return base.Channel.SaveTemplateRelation(group);
        }
        
        public void DeleteTemplateRelation(System.Guid relationId) {
            base.Channel.DeleteTemplateRelation(relationId);
        }
        
        public JalneTro.Core.JalneTroService.TemplateRelation GetTemplateRelation(System.Guid groupId) {
            return base.Channel.GetTemplateRelation(groupId);
        }
        
        public System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateRelation> GetTemplateRelations(System.Collections.Generic.List<System.Guid> groupIds) {
            return base.Channel.GetTemplateRelations(groupIds);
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
