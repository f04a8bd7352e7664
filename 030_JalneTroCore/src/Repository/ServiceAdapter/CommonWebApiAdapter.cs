/*
 * Implements the proxy data adapter for any data object type over a versioned HTTP Web API,
 * deriving each endpoint path from the type's name. Every call goes through the static
 * HttpClientWebApiAdapter: Get, GetAll, Delete and Save post id or object lists, and GetChanges
 * sends a GET with the client's latest row version. GetChanges turns the server's answer into a
 * change state per id, either straight from a delta or by comparing a full id and version listing
 * with the ids the client holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTro.Shared.Enum;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class CommonWebApiAdapter<TDataObject, TId> : IProxyWebServiceAdapter<TDataObject, TId> where TDataObject : class, IProxyDataObject<TId> where TId : struct
    {
        private readonly string _entityName;
        private readonly string _deletePath;
        private readonly string _getPath;
        private readonly string _getChangesPath;
        private readonly string _savePath;
        private readonly string _apiVersion;

        public CommonWebApiAdapter() : this("v1")
        {
        }

        public CommonWebApiAdapter(string apiVersion)
        {
            // Paths are built once from the type's short name. For a type named Foo they become
            // Foo/Delete, Foo/Get, Foo/GetChanges and Foo/Save.
            _entityName = typeof(TDataObject).Name;
            _deletePath = _entityName + "/Delete";
            _getPath = _entityName + "/Get";
            _getChangesPath = _entityName + "/GetChanges";
            _savePath = _entityName + "/Save";
            _apiVersion = apiVersion;
        }

        public void Delete(TId id)
        {
            // The server answers with a map from id to success flag. A missing entry for the id
            // and a false value both throw, so a failed delete never returns quietly.
            if (!HttpClientWebApiAdapter.Post<Dictionary<TId, bool>>(new List<TId> { id }, _apiVersion, _deletePath).TryGetValue(id, out var succeeded) || !succeeded)
            {
                throw new InvalidOperationException($"Failed to delete {_entityName} data with {id}. Probably no rights on it.");
            }
        }

        public virtual TDataObject Get(TId id)
        {
            // GetAll returns one slot per requested id, so SingleOrDefault sees exactly one
            // element and yields null when the server did not return the object.
            return GetAll(new List<TId> { id }).SingleOrDefault();
        }

        public virtual List<TDataObject> GetAll(List<TId> ids)
        {
            // Indexing by Id lets the results be matched whatever order the server uses. A
            // repeated Id in the response makes ToDictionary throw.
            var dataObjectsById = HttpClientWebApiAdapter.Post<List<TDataObject>>(ids, _apiVersion, _getPath).ToDictionary(d => d.Id);
            return ids.Select(id => dataObjectsById.TryGetValue(id, out var dataObject) ? dataObject : null).ToList();
        }

        public Dictionary<TId, ProxyDataObjectChangeState> GetChanges(ulong latestClientRowVersion, List<TId> clientTable, out ulong hardDeleteRowVersion)
        {
            var result = HttpClientWebApiAdapter.Get<DatabaseChanges<TId>>(_apiVersion, _getChangesPath, $"latestRowVersion={latestClientRowVersion}");
            hardDeleteRowVersion = result.HardDeleteRowVersion;

            if (result.IsDelta)
            {
                // In a delta, a null value marks an id as deleted and any other value marks it new
                // or updated. clientTable is not consulted in this case.
                return result.Changes.ToDictionary(k => k.Key, k => k.Value == null ? ProxyDataObjectChangeState.Deleted : ProxyDataObjectChangeState.NewOrUpdated);
            }

            // Otherwise the response lists every server id with its row version. Example: latest
            // 100, client {A, B}, server {A:120, C:50} gives A NewOrUpdated, B Deleted, C NewOrUpdated.
            var changes = result.Changes;
            var resultingChanges = new Dictionary<TId, ProxyDataObjectChangeState>();

            foreach (var clientId in clientTable)
            {
                if (changes.TryGetValue(clientId, out var changedOn))
                {
                    // An id whose server version equals or is below the client's latest version is
                    // unchanged and gets no entry.
                    if (changedOn > latestClientRowVersion)
                    {
                        resultingChanges.Add(clientId, ProxyDataObjectChangeState.NewOrUpdated);
                    }
                }
                else
                {
                    resultingChanges.Add(clientId, ProxyDataObjectChangeState.Deleted);
                }
            }

            // Ids known only to the server count as NewOrUpdated whatever their version. A repeated id
            // in clientTable makes Add throw.
            changes.Keys.Except(clientTable).ForEach(id => resultingChanges.Add(id, ProxyDataObjectChangeState.NewOrUpdated));

            return resultingChanges;
        }

        public List<TDataObject> ResolveConflict(List<TDataObject> conflicts)
        {
            throw new NotSupportedException();
        }

        public virtual void Save(TDataObject dataObject)
        {
            // The server returns the new row version per id. A missing entry or a null version
            // throws and leaves RowVersion untouched.
            if (!HttpClientWebApiAdapter.Post<Dictionary<TId, ulong?>>(new[] { dataObject }, _apiVersion, _savePath).TryGetValue(dataObject.Id, out var rowVersion) || !rowVersion.HasValue)
            {
                throw new InvalidOperationException($"Failed to save {_entityName} {dataObject.Id}. Probably no rights on it.");
            }
            dataObject.RowVersion = rowVersion.Value;
        }
    }
}
