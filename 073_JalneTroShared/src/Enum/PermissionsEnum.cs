using JalneTro;

namespace JalneTro.Shared.Enum
{


    /// <summary>
    /// Numbers are what gets stored and StringValue gives the permission key; do not change either
    /// for existing members.
    /// </summary>
    public enum PermissionsEnum
    {
        /// <summary>
        /// allows everything
        /// </summary>
        [StringValue("modify-security-admin")]
        ModifySecurityAdmin = 0,
        /// <summary>
        /// modify content and fields
        /// </summary>
        [StringValue("modify-organization-admin")]
        ModifyOUAdmin = 1,
        /// <summary>
        /// modify all user fields and user profile fields
        /// </summary>
        [StringValue("modify-user-admin")]
        ModifyUserAdmin = 2,
        /// <summary>
        /// Access and modify global settings to all JalneTro data.
        /// </summary>
        [StringValue("modify-global-settings")]
        ModifyGlobalSettings = 3,
        /// <summary>
        /// Has permission to modify organization fields
        /// </summary>
        [StringValue("modify-organization-fields")]
        ModifyOUFields = 4,
        /// <summary>
        /// Has permission to modify user fields
        /// </summary>
        [StringValue("modify-user-fields")]
        ModifyUserFields = 5,
        /// <summary>
        /// Has permission to set/change/delete OU hierarchy
        /// </summary>
        [StringValue("organize-organization")]
        OrganizeOU = 6,
        /// <summary>
        /// Has permission to modify the user security of an organization
        /// </summary>
        [StringValue("modify-organization-security")]
        ModifyOUSecurity = 7,
        /// <summary>
        /// With this Permission content can inherited by OU children.
        /// </summary>
        [System.Obsolete]
        [StringValue("modify-organization-content")]
        ModifyOUContent = 8,
        /// <summary>
        /// With this Permission it's possible to copy and move templates.
        /// </summary>
        [System.Obsolete]
        [StringValue("organization-member")]
        OEMember = 9,
        /// <summary>
        /// Has permission to set/change/delete organization hierarchy for users
        /// </summary>
        [StringValue("organize-user")]
        OrganizeUser = 10,
        /// <summary>
        /// Has permission to set external systems in the user permission tab
        /// </summary>
        [StringValue("assign-user-externalsystem")]
        AssignUserExternalSystem = 11,
        /// <summary>
        /// Has permission to modify users
        /// </summary>
        [StringValue("modify-user-content")]
        ModifyUserContent = 12,
        /// <summary>
        /// Has permission to set/change/delete organization hierarchy for profiles
        /// </summary>
        [StringValue("organize-profile")]
        OrganizeProfile = 13,
        /// <summary>
        /// Has permission to modify profiles
        /// </summary>
        [StringValue("modify-profile-content")]
        ModifyProfileContent = 14,
        /// <summary>
        /// Has permission to assign profiles to Org Units
        /// </summary>
        [StringValue("assign-profile-organization")]
        AssignProfileOU = 15,
        /// <summary>
        /// Allows the use of a shared profile as author.
        /// </summary>
        [StringValue("use-shared-profile-as-author")]
        UseSharedProfileAsAuthor = 16,
        /// <summary>
        /// Allows the use of a shared profile on behalf of.
        /// </summary>
        [StringValue("use-shared-profile-on-behave-of")]
        UseSharedProfileOnBehaveOf = 17,
        /// <summary>
        /// Allows the use of a shared profile
        /// </summary>
        [StringValue("use-shared-profile")]
        UseSharedProfile = 18,
        /// <summary>
        /// Allows the use og a shared profile's profile picture used by a shared profile.
        /// </summary>
        [StringValue("use-profile-image-of-shared-profile")]
        UseProfileImageOfSharedProfile = 19,
        /// <summary>
        /// Allows the use of a shared profile as co-signer.
        /// </summary>
        [StringValue("use-shared-profile-as-cosigner")]
        UseSharedProfileAsCoSigner = 20,
        /// <summary>
        /// Allows the use of a shared profile as certified co-signer.
        /// </summary>
        [StringValue("use-shared-profile-as-cosigner-certified")]
        UseSharedProfileAsCoSignerCertified = 21
    }
}
