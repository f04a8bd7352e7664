using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MessagePack;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>
    /// What members of the account SID may do with a profile that is not their own.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class ProfileShare
    {
        [DataMember] [Key(0)] public string SID { get; set; }
        [DataMember] [Key(1)] public List<PermissionsEnum> Permissions { get; set; } = new List<PermissionsEnum>();
        [DataMember] [Key(2)] public Guid Id { get; set; }
        [DataMember] [Key(3)] public Guid ProfileId { get; set; }
        [DataMember] [Key(4)] public Guid AccountId { get; set; }
        [DataMember] [Key(5)] public AccountTypeEnum AccountType { get; set; }
        [DataMember] [Key(6)] public string Title { get; set; }
        [DataMember] [Key(7)] public string LoginName { get; set; }

        public ProfileShare Clone()
        {
            var clone = (ProfileShare)MemberwiseClone();
            clone.Permissions = new List<PermissionsEnum>(Permissions ?? new List<PermissionsEnum>());
            return clone;
        }
    }

    /// <summary>
    /// A profile that signs documents of a profile, in order of Priority.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class Signature
    {
        [DataMember] [Key(0)] public Guid Id { get; set; }
        [DataMember] [Key(1)] public Guid SignerId { get; set; }
        [DataMember] [Key(2)] public int Priority { get; set; }

        public Signature Clone()
        {
            return (Signature)MemberwiseClone();
        }
    }

    /// <summary>
    /// A profile a user may use, with what the user may do with it.
    /// </summary>
    [DataContract]
    public class PermittedProfile
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public Guid? OrganizationId { get; set; }
        [DataMember] public string OrganizationName { get; set; }
        [DataMember] public List<PermissionsEnum> Permissions { get; set; }
    }

    /// <summary>
    /// A user found by the user search, with the titles of its profiles by profile id.
    /// </summary>
    [DataContract]
    public class UserAndProfiles
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public Dictionary<Guid, string> Profiles { get; set; } = new Dictionary<Guid, string>();
    }

    [DataContract]
    public class JalneTroUserGroup
    {
    }
}
