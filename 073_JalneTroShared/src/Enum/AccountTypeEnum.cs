namespace JalneTro.Shared.Enum
{


    public enum AccountTypeEnum
    {
        /// <summary>
        /// User
        /// </summary>
        User = 0,
        /// <summary>
        /// Group Load
        /// </summary>
        Group = 1,
        /// <summary>
        /// Organisation Unit (Load Profiles)
        /// </summary>
        OrganisationUnit = 2,
        /// <summary>
        /// Value 3 is skipped; JalneTroUserGroup is 4.
        /// </summary>
        JalneTroUserGroup = 4
    }
}
