/*
 * Declares the remote operations for one proxy data object type: change discovery from a row
 * version, conflict resolution, and single or bulk save, delete and fetch by Id.
 */
using System.Collections.Generic;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository.DataTable
{
    public interface IProxyWebServiceAdapter<TDataObject, TId> where TDataObject : class, IProxyDataObject<TId> where TId : struct
    {
        /// <summary>
        /// Dictionary keys are unique, so at most one change state comes back per Id, and the out
        /// row version is assigned on every normal return.
        /// </summary>
        Dictionary<TId, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<TId> clientTable, out ulong hardDeleteRowVersion);

        List<TDataObject> ResolveConflict(List<TDataObject> conflicts);

        void Save(TDataObject dataObject);

        void Delete(TId id);

        TDataObject Get(TId id);

        List<TDataObject> GetAll(List<TId> ids);
    }
}
