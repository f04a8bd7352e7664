/*
 * Lists the three row actions that can be tracked; the enum is marked serializable.
 */
namespace JalneTro.Core.Repository.DataTable
{
    [System.Serializable]
    public enum TrackingAction
    {
        Insert,
        Update,
        Delete
    }
}
