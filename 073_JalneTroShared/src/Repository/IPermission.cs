/*
 * Access flags granted to one security identifier.
 */
namespace JalneTro.Shared.Repository
{
    public interface IPermission
    {
        string SID { get; }

        bool HasModifyPermission { get; }

        bool HasUsingPermission { get; }
    }
}
