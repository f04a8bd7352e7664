using System;
using MessagePack;

namespace JalneTro.Core.Repository.DataTable
{
    /// <summary>
    /// One client change of a row that the next sync still has to send to the server. A delete
    /// carries no data object. The conflict resolver is not persisted, so after a restart a
    /// conflicting change goes to the service adapter's ResolveConflict.
    /// </summary>
    [MessagePackObject]
    public class DataObjectTrackingAction<TDataObject, TId> where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
    {
        [Key(0)]
        public TId Id { get; set; }

        [Key(1)]
        public TrackingAction Action { get; set; }

        [Key(2)]
        public TDataObject DataObject { get; set; }

        /// <summary>
        /// Called with the server's and the client's version of a row both sides changed; true
        /// keeps the client's version.
        /// </summary>
        [IgnoreMember]
        public Func<TDataObject, TDataObject, bool> ConflictResolver { get; set; }
    }
}
