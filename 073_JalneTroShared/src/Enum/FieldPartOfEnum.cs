using System;

namespace JalneTro.Shared.Enum
{
    
    /// <summary>
    /// Profile is obsolete because user and OU fields are marked User or OrganizationUnit.
    /// </summary>
    public enum FieldPartOfEnum
    {
        /// <summary>
        /// Undefined
        /// </summary>
        User = 0,

        /// <summary>
        /// OU, company, department...
        /// </summary>
        OrganizationUnit = 1,

        /// <summary>
        /// A profile of a user
        /// </summary>
        [Obsolete("This attribute should not be used as usually the user and ou fields of a profile are marked as user or ou respectively. Single found exception so far is the user adminstration in the client.")]
        Profile = 2,

        /// <summary>
        /// All
        /// </summary>
        All = 3,

        /// <summary>
        /// Fields of a signer, kept out of the author's section
        /// </summary>
        Signer = 4
    }
}
