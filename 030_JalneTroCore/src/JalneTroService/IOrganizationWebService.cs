using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>IOrganizationWebService interface.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.jalnetro.com/rp/v1", ConfigurationName = "JalneTroService.IOrganizationWebService")]
    public interface IOrganizationWebService
    {
        /// <summary>GetOrganizationUnitChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetOrganizationUnitChanges", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetOrganizationUnitChangesResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetOrganizationUnitChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveOrganizationUnitConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveOrganizationUnitC" +
            "onflict", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveOrganizationUnitC" +
            "onflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.OrganizationUnit> ResolveOrganizationUnitConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.OrganizationUnit> conflicts);
        /// <summary>SaveOrganizationUnit method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveOrganizationUnit", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveOrganizationUnitRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveOrganizationUnit(JalneTro.Core.JalneTroService.OrganizationUnit documentFunction);
        /// <summary>DeleteOrganizationUnit method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteOrganizationUnit", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteOrganizationUnitR" +
            "esponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteOrganizationUnit(System.Guid id);
        /// <summary>GetOrganizationUnit method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetOrganizationUnit", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetOrganizationUnitRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.OrganizationUnit GetOrganizationUnit(System.Guid id);
        /// <summary>GetOrganizationUnits method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetOrganizationUnits", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetOrganizationUnitsRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.OrganizationUnit> GetOrganizationUnits(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>GetUserChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserChanges", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserChangesRespon" +
            "se")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetUserChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveUserConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveUserConflict", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveUserConflictRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.User> ResolveUserConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.User> conflicts);
        /// <summary>SaveUser method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveUser", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveUser(JalneTro.Core.JalneTroService.User user);
        /// <summary>DeleteUser method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteUser", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteUser(System.Guid id);
        /// <summary>GetUser method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUser", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.User GetUser(System.Guid id);
        /// <summary>GetUsers method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUsers", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUsersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.User> GetUsers(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>GetProfileChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfileChanges", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfileChangesResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetProfileChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveProfileConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveProfileConflict" +
            "", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveProfileConflict" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Profile> ResolveProfileConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Profile> conflicts);
        /// <summary>SaveProfile method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveProfile", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveProfile(JalneTro.Core.JalneTroService.Profile user);
        /// <summary>DeleteProfile method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteProfile", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteProfile(System.Guid id);
        /// <summary>GetProfile method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfile", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.Profile GetProfile(System.Guid id);
        /// <summary>GetProfiles method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfiles", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfilesResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Profile> GetProfiles(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>GetProfilesForUser method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfilesForUser", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetProfilesForUserRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.PermittedProfile> GetProfilesForUser(System.Guid userId);
        /// <summary>GetFieldChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFieldChanges", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFieldChangesResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetFieldChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveFieldConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveFieldConflict", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveFieldConflict" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> ResolveFieldConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> conflicts);
        /// <summary>SaveField method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveField", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveFieldResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveField(JalneTro.Core.JalneTroService.Field field);
        /// <summary>DeleteField method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteField", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteFieldResponse" +
            "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteField(System.Guid id);
        /// <summary>GetField method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetField", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFieldResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.Field GetField(System.Guid id);
        /// <summary>GetFieldsBulk method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFieldsBulk", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFieldsBulkRespons" +
            "e")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> GetFieldsBulk(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>GetBlobChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetBlobChanges", ReplyAction =
            "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetBlobChangesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetBlobChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveBlobConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveBlobConflict", ReplyAction =
            "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveBlobConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Blob> ResolveBlobConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.Blob> conflicts);
        /// <summary>SaveBlob method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveBlob", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveBlobRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveBlob(JalneTro.Core.JalneTroService.Blob field);
        /// <summary>DeleteBlob method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteBlob", ReplyAction =
            "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteBlobResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteBlob(System.Guid id);
        /// <summary>GetBlob method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetBlob", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetBlobResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.Blob GetBlob(System.Guid id);
        /// <summary>GetBlobs method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetBlobs", ReplyAction =
            "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetBlobsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Blob> GetBlobs(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>GetUserFavoriteTemplateChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteTemplateCha" +
            "nges", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteTemplateCha" +
            "ngesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetUserFavoriteTemplateChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveUserFavoriteTemplateConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveUserFavoriteTempla" +
            "teConflict", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveUserFavoriteTempla" +
            "teConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteTemplate> ResolveUserFavoriteTemplateConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteTemplate> conflicts);
        /// <summary>SaveUserFavoriteTemplate method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveUserFavoriteTemplate" +
            "", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveUserFavoriteTemplate" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveUserFavoriteTemplate(JalneTro.Core.JalneTroService.UserFavoriteTemplate userFavoriteTemplate);
        /// <summary>GetUserFavoriteTemplate method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteTemplate",
            ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteTemplate" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.UserFavoriteTemplate GetUserFavoriteTemplate(System.Guid id);
        /// <summary>GetUserFavoriteTemplates method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteTemplates",
            ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteTemplates" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteTemplate> GetUserFavoriteTemplates(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>DeleteUserFavoriteTemplate method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteUserFavoriteTemplate", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteUserFavoriteTempla" +
            "teResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteUserFavoriteTemplate(System.Guid id);
        /// <summary>GetUserFavoriteSnippetChanges method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteSnippetCha" +
            "nges", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteSnippetCha" +
            "ngesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.Dictionary<System.Guid, JalneTro.Shared.Enum.ProxyDataObjectChangeState> GetUserFavoriteSnippetChanges(ulong latestRowVersion, System.Collections.Generic.List<System.Guid> clientChanges);
        /// <summary>ResolveUserFavoriteSnippetConflict method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveUserFavoriteSnippe" +
            "tConflict", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/ResolveUserFavoriteSnippe" +
            "tConflictResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteSnippet> ResolveUserFavoriteSnippetConflict(System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteSnippet> conflicts);
        /// <summary>SaveUserFavoriteSnippet method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveUserFavoriteSnippet", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveUserFavoriteSnippe" +
            "tResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        ulong SaveUserFavoriteSnippet(JalneTro.Core.JalneTroService.UserFavoriteSnippet userFavoriteTemplate);
        /// <summary>GetUserFavoriteSnippet method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteSnippet", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteSnippe" +
            "tResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        JalneTro.Core.JalneTroService.UserFavoriteSnippet GetUserFavoriteSnippet(System.Guid id);
        /// <summary>GetUserFavoriteSnippets method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteSnippets", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetUserFavoriteSnippe" +
            "tsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.UserFavoriteSnippet> GetUserFavoriteSnippets(System.Collections.Generic.List<System.Guid> ids);
        /// <summary>DeleteUserFavoriteSnippet method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteUserFavoriteSnippet", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/DeleteUserFavoriteSnippe" +
            "tResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void DeleteUserFavoriteSnippet(System.Guid id);
        /// <summary>GetFields method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFields", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/GetFieldsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> GetFields(JalneTro.Shared.Enum.FieldPartOfEnum partOf, System.Guid id);
        /// <summary>SaveFields method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveFields", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/SaveFieldsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        void SaveFields(JalneTro.Shared.Enum.FieldPartOfEnum partOf, System.Guid id, System.Collections.Generic.List<JalneTro.Core.JalneTroService.Field> fields);
        /// <summary>FindUser method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/FindUser", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/FindUserResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<UserAndProfiles> FindUser(string name, int maxCount);
        /// <summary>FindJalneTroUserGroups method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/FindJalneTroUserGroups", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/FindJalneTroUserGroups" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<JalneTroUserGroup> FindJalneTroUserGroups(string name, int maxCount);
        /// <summary>FindJalneTroUserOrGroups method.</summary>
        [System.ServiceModel.OperationContractAttribute(Action = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/FindJalneTroUserOrGroups", ReplyAction = "http://www.jalnetro.com/rp/v1/IOrganizationWebService/FindJalneTroUserOrGroups" +
            "Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NotAuthenticatedFault), Action = "NotAuthenticatedFault", Name = "NotAuthenticatedFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.NoTenantConfiguredForUserFault), Action = "NoTenantConfiguredForUserFault", Name = "NoTenantConfiguredForUserFault", Namespace = "")]
        [System.ServiceModel.FaultContractAttribute(typeof(JalneTro.Core.JalneTroService.UnknownAudienceFault), Action = "UnknownAudienceFault", Name = "UnknownAudienceFault", Namespace = "")]
        System.Collections.Generic.List<SecurityAccount> FindJalneTroUserOrGroups(string searchTerm, int maxCount, bool includeUsers, bool includeGroups);
    }
}
