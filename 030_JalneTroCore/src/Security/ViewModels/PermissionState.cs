/*
 * A three-state permission value in which zero, the enum default, means not set.
 */
namespace JalneTro.Core.Security.ViewModels
{
    public enum PermissionState
    {
        NotSet = 0,
        Allow = 1,
        Deny = 2,
    }
}
