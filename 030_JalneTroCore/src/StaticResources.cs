namespace JalneTro.Core
{
    /// <summary>
    /// Pack URIs of the images JalneTro.Core holds for other assemblies.
    /// </summary>
    public static class StaticResources
    {
        public const string AccountTypeIconUserSmall = "/JalneTro.Core;Component/Resources/AccountTypeIcons/UserSmall.png";

        public const string AccountTypeIconUserGroupSmall = "/JalneTro.Core;Component/Resources/AccountTypeIcons/GroupSmall.png";

        public const string AccountTypeIconJalneTroUserGroupSmall = "/JalneTro.Core;Component/Resources/AccountTypeIcons/JalneTroGroupSmall.png";
    }
}
