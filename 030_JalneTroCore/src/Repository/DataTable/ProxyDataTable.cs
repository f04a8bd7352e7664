using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.Repository.Cache;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository.DataTable
{
    /// <summary>
    /// Offline copy of one server table. Local changes are applied at once and tracked as
    /// DataObjectTrackingActions until Synchronize sends them through the service adapter.
    /// </summary>
    /// <remarks>
    /// Conflict rules of Synchronize, for a row changed on the client and on the server since the
    /// last sync:
    /// both deleted: nothing to send;
    /// client updated, server deleted: the server wins and the row is removed, unless the row's
    /// conflict resolver returns true, then the client's row is saved again;
    /// client deleted, server updated: the server wins and its row comes back;
    /// both updated: the row's conflict resolver decides (true keeps the client's row and saves it,
    /// false takes the server's). Without a resolver the adapter's ResolveConflict decides and its
    /// rows are stored.
    /// </remarks>
    public class ProxyDataTable<TDataObject, TId> : IProxyDataTable, IEnumerable<TDataObject>
        where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
    {
        private readonly object _syncRoot = new object();
        private readonly ProxyDataSet _dataSet;
        private readonly IProxyWebServiceAdapter<TDataObject, TId> _adapter;
        private readonly IProxyDataTableSort<TDataObject, TId> _sort;
        private readonly Dictionary<string, Func<TDataObject, object>> _indexDefinitions;
        private readonly Dictionary<string, ILookup<object, TDataObject>> _indexes = new Dictionary<string, ILookup<object, TDataObject>>();
        private readonly string _cacheKey;
        private Dictionary<TId, TDataObject> _rows = new Dictionary<TId, TDataObject>();
        private List<DataObjectTrackingAction<TDataObject, TId>> _pending = new List<DataObjectTrackingAction<TDataObject, TId>>();

        public ProxyDataTable(ProxyDataSet dataSet, IProxyWebServiceAdapter<TDataObject, TId> adapter, IProxyDataTableSort<TDataObject, TId> sort, params KeyValuePair<string, Func<TDataObject, object>>[] indexes)
        {
            _dataSet = dataSet;
            _adapter = adapter;
            _sort = sort;
            _indexDefinitions = indexes.ToDictionary(x => x.Key, x => x.Value);
            _cacheKey = "ProxyDataTable." + typeof(TDataObject).Name;
            SyncTransaction = new TableSyncTransaction(this);
        }

        public ulong LatestRowVersion { get; private set; }

        public IProxyDataTableSyncTransaction SyncTransaction { get; }

        #region Reading

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public TDataObject Get(TId id)
        {
            lock (_syncRoot)
            {
                return _rows.TryGetValue(id, out var dataObject) ? dataObject : null;
            }
        }

        public bool ContainsKey(TId id)
        {
            lock (_syncRoot)
            {
                return _rows.ContainsKey(id);
            }
        }

        /// <summary>
        /// All rows whose index value equals key, as a snapshot. An unknown index name throws.
        /// </summary>
        public IEnumerable<TDataObject> GetViaIndex(string indexName, object key)
        {
            lock (_syncRoot)
            {
                return GetIndex(indexName)[key].ToArray();
            }
        }

        public bool ContainsViaIndex(string indexName, object key)
        {
            lock (_syncRoot)
            {
                return GetIndex(indexName).Contains(key);
            }
        }

        /// <summary>
        /// Enumerates a snapshot, so the table may be changed while the result is enumerated.
        /// </summary>
        public IEnumerator<TDataObject> GetEnumerator()
        {
            TDataObject[] rows;
            lock (_syncRoot)
            {
                rows = _rows.Values.ToArray();
            }
            return ((IEnumerable<TDataObject>)rows).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private ILookup<object, TDataObject> GetIndex(string indexName)
        {
            if (!_indexes.TryGetValue(indexName, out var index))
            {
                if (!_indexDefinitions.TryGetValue(indexName, out var keySelector))
                {
                    throw new ArgumentException($"The table of {typeof(TDataObject).Name} has no index '{indexName}'.", nameof(indexName));
                }
                index = _rows.Values.ToLookup(keySelector);
                _indexes[indexName] = index;
            }
            return index;
        }

        #endregion

        #region Local changes

        public void InsertOrUpdate(TDataObject dataObject)
        {
            InsertOrUpdate(new[] { dataObject }, null);
        }

        /// <summary>
        /// conflictResolver is asked during the next sync if the server changed the row as well;
        /// it gets the server's and the client's version and returns true to keep the client's.
        /// </summary>
        public void InsertOrUpdate(TDataObject dataObject, Func<TDataObject, TDataObject, bool> conflictResolver)
        {
            InsertOrUpdate(new[] { dataObject }, conflictResolver);
        }

        public void InsertOrUpdate(IEnumerable<TDataObject> dataObjects)
        {
            InsertOrUpdate(dataObjects, null);
        }

        public void InsertOrUpdate(IEnumerable<TDataObject> dataObjects, Func<TDataObject, TDataObject, bool> conflictResolver)
        {
            var stored = ApplyInsertOrUpdate(dataObjects.ToList(), conflictResolver);
            OnChanged(ProxyDataTableChangeType.InsertedOrUpdated, stored);
        }

        public void Delete(TId id)
        {
            Delete(new[] { id });
        }

        /// <summary>
        /// A null row is ignored.
        /// </summary>
        public void Delete(TDataObject dataObject)
        {
            if (dataObject != null)
            {
                Delete(dataObject.Id);
            }
        }

        /// <summary>
        /// Unknown ids are skipped.
        /// </summary>
        public void Delete(IEnumerable<TId> ids)
        {
            var removed = ApplyDelete(ids.ToList());
            OnChanged(ProxyDataTableChangeType.Deleted, removed);
        }

        public int QueryPendingChanges()
        {
            lock (_syncRoot)
            {
                return _pending.Count;
            }
        }

        public IClientChangeTransaction GetClientTransaction()
        {
            return new ClientChangeTransaction(this);
        }

        private List<TDataObject> ApplyInsertOrUpdate(IList<TDataObject> dataObjects, Func<TDataObject, TDataObject, bool> conflictResolver)
        {
            lock (_syncRoot)
            {
                foreach (var dataObject in dataObjects)
                {
                    Track(dataObject.Id, _rows.ContainsKey(dataObject.Id) ? TrackingAction.Update : TrackingAction.Insert, dataObject, conflictResolver);
                    _rows[dataObject.Id] = dataObject;
                }
                _indexes.Clear();
            }
            return dataObjects.ToList();
        }

        private List<TDataObject> ApplyDelete(IList<TId> ids)
        {
            var removed = new List<TDataObject>();
            lock (_syncRoot)
            {
                foreach (var id in ids)
                {
                    if (_rows.TryGetValue(id, out var dataObject))
                    {
                        _rows.Remove(id);
                        Track(id, TrackingAction.Delete, null, null);
                        removed.Add(dataObject);
                    }
                }
                _indexes.Clear();
            }
            return removed;
        }

        /// <summary>
        /// Folds a new change into the one already pending for the row: an insert stays an insert
        /// when updated and disappears when deleted before the server saw it; a deleted row that
        /// is stored again becomes an update.
        /// </summary>
        private void Track(TId id, TrackingAction action, TDataObject dataObject, Func<TDataObject, TDataObject, bool> conflictResolver)
        {
            var existing = _pending.FirstOrDefault(x => x.Id.Equals(id));
            if (existing == null)
            {
                _pending.Add(new DataObjectTrackingAction<TDataObject, TId> { Id = id, Action = action, DataObject = dataObject, ConflictResolver = conflictResolver });
                return;
            }

            if (action == TrackingAction.Delete)
            {
                if (existing.Action == TrackingAction.Insert)
                {
                    _pending.Remove(existing);
                    return;
                }
                existing.Action = TrackingAction.Delete;
                existing.DataObject = null;
            }
            else
            {
                if (existing.Action == TrackingAction.Delete)
                {
                    existing.Action = TrackingAction.Update;
                }
                existing.DataObject = dataObject;
            }
            existing.ConflictResolver = conflictResolver;
        }

        private void OnChanged(ProxyDataTableChangeType changeType, IReadOnlyCollection<TDataObject> dataObjects)
        {
            if (dataObjects.Count == 0)
            {
                return;
            }
            _dataSet?.OnTableChanged(this);
            Publish(changeType, dataObjects);
        }

        private void Publish(ProxyDataTableChangeType changeType, IReadOnlyCollection<TDataObject> dataObjects)
        {
            if (dataObjects.Count > 0)
            {
                _dataSet?.EventAggregator?.GetEvent<ProxyDataTableChangedEvent<TDataObject, TId>>().Publish(new ProxyDataTableChangedEventArgs<TDataObject, TId>(changeType, dataObjects));
            }
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// Sends the pending client changes and takes over the server's changes since
        /// LatestRowVersion, following the conflict rules in the class remarks. Reports 1 on
        /// progress when done.
        /// </summary>
        public void Synchronize(IProgress<int> progress)
        {
            List<TId> clientIds;
            DataObjectTrackingAction<TDataObject, TId>[] pending;
            ulong latestRowVersion;
            lock (_syncRoot)
            {
                clientIds = _rows.Keys.ToList();
                pending = _sort != null ? _sort.Sort(_pending) : _pending.ToArray();
                latestRowVersion = LatestRowVersion;
            }

            // A null answer means the adapter could not tell, so only the client changes go out.
            var serverChanges = _adapter.GetChanges(latestRowVersion, clientIds, out var hardDeleteRowVersion)
                                ?? new Dictionary<TId, ProxyDataObjectChangeState>();

            var toStore = new List<TDataObject>();
            var toRemove = new List<TId>();
            var conflicts = new List<TDataObject>();

            foreach (var action in pending)
            {
                if (!serverChanges.TryGetValue(action.Id, out var serverState))
                {
                    if (action.Action == TrackingAction.Delete)
                    {
                        _adapter.Delete(action.Id);
                    }
                    else
                    {
                        _adapter.Save(action.DataObject);
                    }
                    continue;
                }

                // The server's change of this row is settled here, not again below.
                serverChanges.Remove(action.Id);

                if (action.Action == TrackingAction.Delete)
                {
                    if (serverState != ProxyDataObjectChangeState.Deleted)
                    {
                        AddIfNotNull(toStore, _adapter.Get(action.Id));
                    }
                }
                else if (serverState == ProxyDataObjectChangeState.Deleted)
                {
                    if (action.ConflictResolver != null && action.ConflictResolver(null, action.DataObject))
                    {
                        _adapter.Save(action.DataObject);
                    }
                    else
                    {
                        toRemove.Add(action.Id);
                    }
                }
                else if (action.ConflictResolver != null)
                {
                    var serverVersion = _adapter.Get(action.Id);
                    if (action.ConflictResolver(serverVersion, action.DataObject))
                    {
                        _adapter.Save(action.DataObject);
                    }
                    else
                    {
                        AddIfNotNull(toStore, serverVersion);
                    }
                }
                else
                {
                    conflicts.Add(action.DataObject);
                }
            }

            if (conflicts.Count > 0)
            {
                toStore.AddRange(_adapter.ResolveConflict(conflicts).Where(x => x != null));
            }

            var changedOnServer = serverChanges.Where(x => x.Value != ProxyDataObjectChangeState.Deleted).Select(x => x.Key).ToList();
            if (changedOnServer.Count > 0)
            {
                // An id the server no longer returns is left alone.
                toStore.AddRange(_adapter.GetAll(changedOnServer).Where(x => x != null));
            }
            toRemove.AddRange(serverChanges.Where(x => x.Value == ProxyDataObjectChangeState.Deleted).Select(x => x.Key));

            List<TDataObject> removed;
            lock (_syncRoot)
            {
                _pending.RemoveAll(x => pending.Contains(x));
                foreach (var dataObject in toStore)
                {
                    _rows[dataObject.Id] = dataObject;
                }
                removed = toRemove.Where(id => _rows.ContainsKey(id)).Select(id => _rows[id]).ToList();
                toRemove.ForEach(id => _rows.Remove(id));
                _indexes.Clear();
                LatestRowVersion = _rows.Values.Select(x => x.RowVersion).Concat(new[] { latestRowVersion, hardDeleteRowVersion }).Max();
            }

            Publish(ProxyDataTableChangeType.InsertedOrUpdated, toStore);
            Publish(ProxyDataTableChangeType.Deleted, removed);
            progress?.Report(1);
        }

        /// <summary>
        /// Asks the server whether it changed anything since LatestRowVersion, changing nothing
        /// here.
        /// </summary>
        internal bool HasServerChanges()
        {
            List<TId> clientIds;
            lock (_syncRoot)
            {
                clientIds = _rows.Keys.ToList();
            }
            var changes = _adapter.GetChanges(LatestRowVersion, clientIds, out _);
            return changes != null && changes.Count > 0;
        }

        private static void AddIfNotNull(List<TDataObject> list, TDataObject dataObject)
        {
            if (dataObject != null)
            {
                list.Add(dataObject);
            }
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Replaces the rows, pending changes and row version by those in the cache; a table never
        /// persisted loads empty.
        /// </summary>
        public void Load()
        {
            var cache = _dataSet.Cache;
            var rows = cache.Get<List<TDataObject>>(_cacheKey + ".Rows") ?? new List<TDataObject>();
            var pending = cache.Get<List<DataObjectTrackingAction<TDataObject, TId>>>(_cacheKey + ".Pending") ?? new List<DataObjectTrackingAction<TDataObject, TId>>();
            var latestRowVersion = cache.Get<ulong>(_cacheKey + ".RowVersion");
            lock (_syncRoot)
            {
                _rows = rows.ToDictionary(x => x.Id);
                _pending = pending;
                LatestRowVersion = latestRowVersion;
                _indexes.Clear();
            }
        }

        public void Persist()
        {
            List<TDataObject> rows;
            List<DataObjectTrackingAction<TDataObject, TId>> pending;
            ulong latestRowVersion;
            lock (_syncRoot)
            {
                rows = _rows.Values.ToList();
                pending = _pending.ToList();
                latestRowVersion = LatestRowVersion;
            }
            var cache = _dataSet.Cache;
            cache.Save(_cacheKey + ".Rows", rows);
            cache.Save(_cacheKey + ".Pending", pending);
            cache.Save(_cacheKey + ".RowVersion", latestRowVersion);
        }

        #endregion

        /// <summary>
        /// Keeps the table's state at Begin so that a failed sync of the data set can be undone.
        /// </summary>
        private class TableSyncTransaction : IProxyDataTableSyncTransaction
        {
            private readonly ProxyDataTable<TDataObject, TId> _table;
            private Dictionary<TId, TDataObject> _rows;
            private List<DataObjectTrackingAction<TDataObject, TId>> _pending;
            private ulong _latestRowVersion;

            public TableSyncTransaction(ProxyDataTable<TDataObject, TId> table)
            {
                _table = table;
            }

            public void Begin()
            {
                lock (_table._syncRoot)
                {
                    _rows = new Dictionary<TId, TDataObject>(_table._rows);
                    _pending = _table._pending.ToList();
                    _latestRowVersion = _table.LatestRowVersion;
                }
            }

            /// <summary>
            /// Throws when a client change pending at Begin was not sent by the sync. Changes made
            /// during the sync wait for the next one.
            /// </summary>
            public void Validate()
            {
                int unsent;
                lock (_table._syncRoot)
                {
                    unsent = _pending == null ? 0 : _table._pending.Count(x => _pending.Contains(x));
                }
                if (unsent > 0)
                {
                    throw new InvalidOperationException($"{unsent} change(s) of {typeof(TDataObject).Name} were not synchronized.");
                }
            }

            public void Commit()
            {
                _rows = null;
                _pending = null;
                _table.Persist();
            }

            public void Rollback()
            {
                if (_rows == null)
                {
                    return;
                }
                lock (_table._syncRoot)
                {
                    _table._rows = _rows;
                    _table._pending = _pending;
                    _table.LatestRowVersion = _latestRowVersion;
                    _table._indexes.Clear();
                }
                _rows = null;
                _pending = null;
            }
        }

        /// <summary>
        /// Collects changes of this table and applies them together on Complete. Disposing without
        /// Complete drops them.
        /// </summary>
        private class ClientChangeTransaction : IClientChangeTransaction
        {
            private readonly ProxyDataTable<TDataObject, TId> _table;
            private readonly List<TDataObject> _toStore = new List<TDataObject>();
            private readonly List<TId> _toDelete = new List<TId>();
            private List<TDataObject> _stored = new List<TDataObject>();
            private List<TDataObject> _removed = new List<TDataObject>();

            public ClientChangeTransaction(ProxyDataTable<TDataObject, TId> table)
            {
                _table = table;
            }

            public void InsertOrUpdate<TDataObject1, TId1>(TDataObject1 dataObject) where TDataObject1 : class, IProxyDataObject<TId1>, new() where TId1 : struct
            {
                _toStore.Add((TDataObject)(object)dataObject);
            }

            public void Delete<TDataObject1, TId1>(TId1 id) where TDataObject1 : class, IProxyDataObject<TId1>, new() where TId1 : struct
            {
                _toDelete.Add((TId)(object)id);
            }

            public void Complete()
            {
                Validate();
                PushChanges();
                PublishChanges();
            }

            /// <summary>
            /// A row without an id cannot be synchronized and is refused.
            /// </summary>
            public void Validate()
            {
                if (_toStore.Any(x => x == null || x.Id.Equals(default(TId))))
                {
                    throw new InvalidOperationException($"A {typeof(TDataObject).Name} without id cannot be stored.");
                }
            }

            public void PushChanges()
            {
                _stored = _table.ApplyInsertOrUpdate(_toStore, null);
                _removed = _table.ApplyDelete(_toDelete);
                _toStore.Clear();
                _toDelete.Clear();
                if (_stored.Count > 0 || _removed.Count > 0)
                {
                    _table._dataSet?.OnTableChanged(_table);
                }
            }

            public void PublishChanges()
            {
                _table.Publish(ProxyDataTableChangeType.InsertedOrUpdated, _stored);
                _table.Publish(ProxyDataTableChangeType.Deleted, _removed);
                _stored = new List<TDataObject>();
                _removed = new List<TDataObject>();
            }

            public void Dispose()
            {
                _toStore.Clear();
                _toDelete.Clear();
            }
        }
    }
}
