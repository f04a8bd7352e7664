/*
 * Distinguishes an insert-or-update change from a deletion in a proxy data table.
 */
namespace JalneTro.Core.Repository.DataTable
{
    public enum ProxyDataTableChangeType
    {
        InsertedOrUpdated,
        Deleted
    }
}
