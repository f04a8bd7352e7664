/*
 * Pairs allow and deny with an inherited variant of each, numbered one to four.
 */
namespace JalneTro.Core.Security.ViewModels
{
    public enum PermissionOrInherited
    {
        Allow = 1,
        Deny = 2,
        AllowInherited = 3,
        DenyInherited = 4
    }
}
