using System;
using System.Globalization;
using System.Runtime.Serialization;
using MessagePack;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>
    /// A language the installation offers for documents, for the user interface or both.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class Language : SortableBaseProxyObject
    {
        [DataMember] [Key(3)] public int LCID { get; set; }
        [DataMember] [Key(4)] public bool IsDocumentLanguage { get; set; }
        [DataMember] [Key(5)] public bool IsUserLanguage { get; set; }
        [DataMember] [Key(6)] public bool IsDefaultDocumentLanguage { get; set; }
        [DataMember] [Key(7)] public bool IsDefaultUiLanguage { get; set; }

        public CultureInfo GetCultureInfo()
        {
            return CultureInfo.GetCultureInfo(LCID);
        }
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class DocumentFunction : BaseProxyObject, IDocumentFunctionData
    {
        [DataMember] [Key(2)] public string Name { get; set; }
        [DataMember] [Key(3)] public string Configuration { get; set; }
        [DataMember] [Key(4)] public bool IsDefault { get; set; }
        [DataMember] [Key(5)] public bool IsActive { get; set; }
    }

    /// <summary>
    /// One entry of the server's activity log; sent once, never read back.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class LogEntry : BaseProxyObject
    {
        [DataMember] [Key(2)] public string Action { get; set; }
        [DataMember] [Key(3)] public DateTime EntryTimestamp { get; set; }
        [DataMember] [Key(4)] public Guid UserId { get; set; }
        [DataMember] [Key(5)] public string User { get; set; }
        [DataMember] [Key(6)] public Guid ObjectId { get; set; }
        [DataMember] [Key(7)] public string ObjectName { get; set; }
        [DataMember] [Key(8)] public string ObjectType { get; set; }
        [DataMember] [Key(9)] public Guid OrganizationUnitId { get; set; }
        [DataMember] [Key(10)] public string OrganizationUnit { get; set; }
        [DataMember] [Key(11)] public string Message { get; set; }
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class UserFavoriteTemplate : BaseProxyObject
    {
        [DataMember] [Key(2)] public Guid TemplateId { get; set; }
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class UserFavoriteSnippet : BaseProxyObject
    {
        [DataMember] [Key(2)] public Guid SnippetId { get; set; }
    }

    /// <summary>
    /// A claim of a user as the service sends it: the fields of System.Security.Claims.Claim.
    /// </summary>
    [DataContract]
    public class Claim
    {
        [DataMember] public string m_type { get; set; }
        [DataMember] public string m_value { get; set; }
    }

    [DataContract]
    public class ClaimMapType
    {
    }

    /// <summary>
    /// What the service tells about itself when pinged.
    /// </summary>
    [DataContract]
    public class ServiceInfo
    {
        [DataMember] public string ServiceVersion { get; set; }
        [DataMember] public bool IsReadonly { get; set; }
        [DataMember] public bool IsInTrialMode { get; set; }
        [DataMember] public Guid DatasourceId { get; set; }
    }

    /// <summary>
    /// A data source the service can connect the client to; the active one is in use.
    /// </summary>
    [DataContract]
    public class ConnectedDatasourceDto
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string DbName { get; set; }
        [DataMember] public string DbHost { get; set; }
        [DataMember] public bool IsActive { get; set; }
        [DataMember] public bool IsPrimary { get; set; }
    }

    [DataContract]
    public class UserInfo
    {
    }

    [DataContract]
    public class AuthorizeData
    {
    }

    [DataContract]
    public class TenantUser
    {
    }
}
