namespace JalneTro.Core.JalneTroService
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.jalnetro.com/rp/v1", ConfigurationName="JalneTroService.ISettingWebService")]
    public interface ISettingWebService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetLanguageChanges", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetLanguageChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetLanguageChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveLanguageConflict", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveLanguageConflictResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<Language> ResolveLanguageConflict(System.Collections.Generic.List<Language> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetLanguage", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetLanguageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        Language GetLanguage(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetLanguages", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetLanguagesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<Language> GetLanguages(System.Collections.Generic.List<System.Guid> ids);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetDocumentFunctionsChanges", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetDocumentFunctionsChangesResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetDocumentFunctionsChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveDocumentFunctionsConflict", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveDocumentFunctionsConflictRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<DocumentFunction> ResolveDocumentFunctionsConflict(System.Collections.Generic.List<DocumentFunction> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/SaveDocumentFunction", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/SaveDocumentFunctionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveDocumentFunction(DocumentFunction documentFunction);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetDocumentFunction", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetDocumentFunctionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        DocumentFunction GetDocumentFunction(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetDocumentFunctions", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetDocumentFunctionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<DocumentFunction> GetDocumentFunctions(System.Collections.Generic.List<System.Guid> ids);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/DownloadDocumentFunction", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/DownloadDocumentFunctionResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        JalneTro.Shared.DocumentFunction.RemoteFileInfo DownloadDocumentFunction(JalneTro.Shared.DocumentFunction.DownloadRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetFieldDefinitionChanges", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetFieldDefinitionChangesResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetFieldDefinitionChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveFieldDefinitionConflict", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveFieldDefinitionConflictR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<FieldDefinition> ResolveFieldDefinitionConflict(System.Collections.Generic.List<FieldDefinition> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/SaveFieldDefinition", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/SaveFieldDefinitionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveFieldDefinition(FieldDefinition documentFunction);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/DeleteFieldDefinition", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/DeleteFieldDefinitionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void DeleteFieldDefinition(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetFieldDefinition", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetFieldDefinitionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        FieldDefinition GetFieldDefinition(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetFieldDefinitions", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetFieldDefinitionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<FieldDefinition> GetFieldDefinitions(System.Collections.Generic.List<System.Guid> ids);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetTagItemChanges", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetTagItemChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTagItemChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveTagItemConflict", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/ResolveTagItemConflictResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<TagItem> ResolveTagItemConflict(System.Collections.Generic.List<TagItem> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/SaveTagItem", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/SaveTagItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveTagItem(TagItem tagItem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetTagItem", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetTagItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        TagItem GetTagItem(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetTagItems", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetTagItemsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<TagItem> GetTagItems(System.Collections.Generic.List<System.Guid> ids);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/DeleteTagItem", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/DeleteTagItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void DeleteTagItem(System.Guid id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/AddLogEntry", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/AddLogEntryResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void AddLogEntry(LogEntry logEntry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetSettingString", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetSettingStringResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        string GetSettingString(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetRoleMembers", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetRoleMembersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<SecurityAccount> GetRoleMembers(JalneTro.Shared.Enum.RoleEnum role);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/AddRoleMember", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/AddRoleMemberResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void AddRoleMember(JalneTro.Shared.Enum.RoleEnum role, SecurityAccount member, string members);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/RemoveRoleMember", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/RemoveRoleMemberResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void RemoveRoleMember(JalneTro.Shared.Enum.RoleEnum role, SecurityAccount member, string members);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetClaimsForUser", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetClaimsForUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<Claim> GetClaimsForUser(string directoryEntry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetClaims", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetClaimsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<string, string> GetClaims();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetClaimTypes", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetClaimTypesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<ClaimMapType> GetClaimTypes();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/Ping", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/PingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ServiceInfo Ping();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/GetConnectedDatabases", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/GetConnectedDatabasesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<ConnectedDatasourceDto> GetConnectedDatabases();

        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/Authorize", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/AuthorizeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        UserInfo Authorize(AuthorizeData authorizeData);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.jalnetro.com/rp/v1/ISettingWebService/FindTenantUsers", ReplyAction="http://www.jalnetro.com/rp/v1/ISettingWebService/FindTenantUsersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<TenantUser> FindTenantUsers(string searchString);
    }

}
