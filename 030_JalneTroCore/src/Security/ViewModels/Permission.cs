namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// A right the permission dialog can grant to an account.
    /// </summary>
    public enum Permission
    {
        Create,
        Use,
        Modify
    }
}
