using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace JalneTro.Core.Repository.DataTable
{
    /// <summary>
    /// Published after rows of one table were inserted, updated or deleted, locally or by a sync.
    /// </summary>
    public class ProxyDataTableChangedEvent<TDataObject, TId> : CompositePresentationEvent<ProxyDataTableChangedEventArgs<TDataObject, TId>>
        where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
    {
    }

    public class ProxyDataTableChangedEventArgs<TDataObject, TId> where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
    {
        private readonly IReadOnlyCollection<TDataObject> _dataObjects;

        public ProxyDataTableChangedEventArgs(ProxyDataTableChangeType changeType, IReadOnlyCollection<TDataObject> dataObjects)
        {
            ChangeType = changeType;
            _dataObjects = dataObjects;
        }

        public ProxyDataTableChangeType ChangeType { get; }

        /// <summary>
        /// The rows as they were stored; for a delete, the rows as they were before removal.
        /// </summary>
        public IEnumerable<TDataObject> GetDataObjects()
        {
            return _dataObjects;
        }
    }
}
