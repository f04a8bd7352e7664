namespace JalneTro.Core.JalneTroService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.docplatform.example/rp/v1", ConfigurationName="JalneTroService.ITemplateWebService")]
    public interface ITemplateWebService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateChanges", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateConflict", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Template> ResolveTemplateConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Template> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplate", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveTemplate(JalneTro.Core.JalneTroService.Template template);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplate", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void DeleteTemplate(System.Guid templateId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplate", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        JalneTro.Core.JalneTroService.Template GetTemplate(System.Guid templateId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplates", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplatesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Template> GetTemplates(System.Collections.Generic.List<System.Guid> templateIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/CreateNewDocument", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/CreateNewDocumentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        JalneTro.Core.JalneTroService.TemplateDocument CreateNewDocument(System.Guid templateId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateDocumentChanges", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateDocumentChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateDocumentChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateDocumentConflict", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateDocumentConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateDocument> ResolveTemplateDocumentConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateDocument> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateDocument", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateDocumentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveTemplateDocument(JalneTro.Core.JalneTroService.TemplateDocument document);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateDocument", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateDocumentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void DeleteTemplateDocument(System.Guid templateId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateDocument", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateDocumentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        JalneTro.Core.JalneTroService.TemplateDocument GetTemplateDocument(System.Guid documentId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateDocuments", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateDocumentsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateDocument> GetTemplateDocuments(System.Collections.Generic.List<System.Guid> documentIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateGroupChanges", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateGroupChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateGroupChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateGroupConflict", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateGroupConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateGroup> ResolveTemplateGroupConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateGroup> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateGroup", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveTemplateGroup(JalneTro.Core.JalneTroService.TemplateGroup group);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateGroup", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void DeleteTemplateGroup(System.Guid groupId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateGroup", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        JalneTro.Core.JalneTroService.TemplateGroup GetTemplateGroup(System.Guid groupId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateGroups", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateGroupsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateGroup> GetTemplateGroups(System.Collections.Generic.List<System.Guid> groupIds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateRelationChanges", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateRelationChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetTemplateRelationChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateRelationConflict", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/ResolveTemplateRelationConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateRelation> ResolveTemplateRelationConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateRelation> conflicts);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateRelation", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/SaveTemplateRelationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        ulong SaveTemplateRelation(JalneTro.Core.JalneTroService.TemplateRelation group);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateRelation", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/DeleteTemplateRelationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        void DeleteTemplateRelation(System.Guid relationId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateRelation", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateRelationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        JalneTro.Core.JalneTroService.TemplateRelation GetTemplateRelation(System.Guid groupId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateRelations", ReplyAction="http://www.docplatform.example/rp/v1/ITemplateWebService/GetTemplateRelationsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action="NotAuthenticatedFault", Name="NotAuthenticatedFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action="NoTenantConfiguredForUserFault", Name="NoTenantConfiguredForUserFault", Namespace="")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action="UnknownAudienceFault", Name="UnknownAudienceFault", Namespace="")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.TemplateRelation> GetTemplateRelations(System.Collections.Generic.List<System.Guid> groupIds);
    }
}
