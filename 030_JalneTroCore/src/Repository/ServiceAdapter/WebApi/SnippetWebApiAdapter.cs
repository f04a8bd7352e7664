/*
 * Follows the same pattern as the other snippet adapters, here for Snippet: each operation is a
 * single plain post to a Snippet route under WebApiAdapter.apiVersion, and the answers keyed by id
 * decide success. Reads return whatever the server sends, while Save and ResolveConflict stamp the
 * returned row versions onto the objects and throw InvalidOperationException on refusal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public class SnippetWebApiAdapter : IProxyWebServiceAdapter<Snippet, Guid>
    {
        public void Delete(Guid id)
        {
            var deletes = HttpClientWebApiAdapter.Post<Dictionary<Guid, bool>>(new List<Guid>
            {
                id
            }, WebApiAdapter.apiVersion, "Snippet/Delete");

            // Both a missing id and a false flag in the answer end in an exception.
            if(!(deletes.TryGetValue(id, out var saveResult) && saveResult))
            {
                throw new InvalidOperationException($"Failed to delete snippet group {id}. Probably no rights on it.");
            }
        }

        public Snippet Get(Guid id)
        {
            // A single id is looked up through GetAll, so exactly one request is made either way.
            return GetAll(new List<Guid>() {id}).SingleOrDefault();
        }

        public List<Snippet> GetAll(List<Guid> ids)
        {
            return HttpClientWebApiAdapter.Post<Snippet[]>(ids, WebApiAdapter.apiVersion, "Snippet/Get").ToList();
        }

        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            hardDeleteRowVersion = 0UL;
            // The body carries every id the client holds, and latestRowVersion travels as a query
            // parameter.
            return HttpClientWebApiAdapter.Post<Dictionary<Guid, ProxyDataObjectChangeState>>(clientTable, WebApiAdapter.apiVersion, "Snippet/GetChanges", $"latestRowVersion={latestRowVersion}");
        }

        public List<Snippet> ResolveConflict(List<Snippet> conflicts)
        {
            var result = HttpClientWebApiAdapter.Post<Dictionary<Guid, ulong?>>(conflicts, WebApiAdapter.apiVersion, "Snippet/Save");

            foreach (var dataObject in conflicts)
            {
                // Ids without an entry are left untouched.
                if (!result.TryGetValue(dataObject.Id, out var saveResult))
                {
                    continue;
                }

                if (saveResult == null)
                {
                    // The first refused id stops the loop, and the objects before it have already
                    // received their new row version.
                    throw new InvalidOperationException($"Failed to save snippet group {dataObject.Id}. Probably no rights on it.");
                }

                dataObject.RowVersion = saveResult.Value;
            }

            return conflicts;
        }

        public void Save(Snippet dataObject)
        {
            var result = HttpClientWebApiAdapter.Post<Dictionary<Guid, ulong?>>(new[] {dataObject}, WebApiAdapter.apiVersion, "Snippet/Save");

            // Here a missing entry fails just as a null one does, since only one object was sent.
            if (!result.TryGetValue(dataObject.Id, out var saveResult) || saveResult == null)
            {
                throw new InvalidOperationException($"Failed to save snippet group {dataObject.Id}. Probably no rights on it.");
            }

            dataObject.RowVersion = saveResult.Value;
        }
    }
}
