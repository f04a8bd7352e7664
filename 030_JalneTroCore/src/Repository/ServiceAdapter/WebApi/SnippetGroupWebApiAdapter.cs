/*
 * Offers the same fetch, save, delete and change-query operations for SnippetGroup, but each one
 * is a plain post to a route under WebApiAdapter.apiVersion rather than a streamed body. Save and
 * ResolveConflict write the row versions issued by the server back onto the objects passed in, and
 * throw InvalidOperationException when the server refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public class SnippetGroupWebApiAdapter : IProxyWebServiceAdapter<SnippetGroup, Guid>
    {
        public void Delete(Guid id)
        {
            var deletes = HttpClientWebApiAdapter.Post<Dictionary<Guid, bool>>(new List<Guid>
            {
                id
            }, WebApiAdapter.apiVersion, "SnippetGroup/Delete");

            // Delete succeeds only if the returned map holds the id with the value true.
            if(!(deletes.TryGetValue(id, out var saveResult) && saveResult))
            {
                throw new InvalidOperationException($"Failed to delete snippet group {id}. Probably no rights on it.");
            }
        }

        public SnippetGroup Get(Guid id)
        {
            // Returns null if the server sends nothing back for the id.
            return GetAll(new List<Guid>() {id}).SingleOrDefault();
        }

        public List<SnippetGroup> GetAll(List<Guid> ids)
        {
            // The array from the server is copied into a new list.
            return HttpClientWebApiAdapter.Post<SnippetGroup[]>(ids, WebApiAdapter.apiVersion, "SnippetGroup/Get").ToList();
        }

        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            hardDeleteRowVersion = 0UL;
            // hardDeleteRowVersion is fixed at 0 before the request, and only the change map comes
            // from the server.
            return HttpClientWebApiAdapter.Post<Dictionary<Guid, ProxyDataObjectChangeState>>(clientTable, WebApiAdapter.apiVersion, "SnippetGroup/GetChanges", $"latestRowVersion={latestRowVersion}");
        }

        public List<SnippetGroup> ResolveConflict(List<SnippetGroup> conflicts)
        {
            // All conflicts go to the save route in one request, and the answer maps each id to
            // its new row version or to null.
            var result = HttpClientWebApiAdapter.Post<Dictionary<Guid, ulong?>>(conflicts, WebApiAdapter.apiVersion, "SnippetGroup/Save");

            foreach (var dataObject in conflicts)
            {
                // An id the server leaves out is skipped without error, unlike in Save.
                if (!result.TryGetValue(dataObject.Id, out var saveResult))
                {
                    continue;
                }

                if (saveResult == null)
                {
                    throw new InvalidOperationException($"Failed to save snippet group {dataObject.Id}. Probably no rights on it.");
                }

                dataObject.RowVersion = saveResult.Value;
            }

            return conflicts;
        }

        public void Save(SnippetGroup dataObject)
        {
            var result = HttpClientWebApiAdapter.Post<Dictionary<Guid, ulong?>>(new[] {dataObject}, WebApiAdapter.apiVersion, "SnippetGroup/Save");

            if (!result.TryGetValue(dataObject.Id, out var saveResult) || saveResult == null)
            {
                throw new InvalidOperationException($"Failed to save snippet group {dataObject.Id}. Probably no rights on it.");
            }

            // The caller's object is updated in place with the new row version.
            dataObject.RowVersion = saveResult.Value;
        }
    }
}
