/*
 * Maps fetch, save, delete and change queries for SnippetData onto posts to the "v2" routes
 * through HttpClientWebApiAdapter. Fetches and saves send streamed bodies using the SnippetData
 * reader and the header and content extractors, while deletes and change queries post plain id
 * lists. Save and ResolveConflict copy the server's returned row version onto the objects they
 * were given, and a refusal reported by the server becomes an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using JalneTro.Shared.WebApi.v1;

namespace JalneTro.Core.Repository.ServiceAdapter.WebApi
{
    public class SnippetDataWebApiAdapter : IProxyWebServiceAdapter<SnippetData, Guid>
    {
        public void Delete(Guid id)
        {
            var deletes = HttpClientWebApiAdapter.Post<Dictionary<Guid, bool>>(new List<Guid>
            {
                id
            }, "v2", "SnippetData/Delete");

            // The server answers with a map from id to success flag, and an id missing from that
            // map counts as a failure just like false.
            if (!(deletes.TryGetValue(id, out var saveResult) && saveResult))
            {
                throw new InvalidOperationException($"Failed to delete snippet data {id}. Probably no rights on it.");
            }
        }

        public SnippetData Get(Guid id)
        {
            // SingleOrDefault gives null when the server returns no entity for the id and throws
            // if it returns more than one.
            return GetAll(new List<Guid> {id}).SingleOrDefault();
        }

        public List<SnippetData> GetAll(List<Guid> ids)
        {
            return HttpClientWebApiAdapter.StreamPost(ids, "v2", "SnippetData/Get", null, entityReader: EntityReaderExtractorMethods.SnippetDataReader).ToList();
        }

        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            hardDeleteRowVersion = 0UL;
            // The client's known ids go in the body and its latest row version in the query
            // string, while the hard-delete row version is always reported as 0.
            return HttpClientWebApiAdapter.Post<Dictionary<Guid, ProxyDataObjectChangeState>>(clientTable, "v2", "SnippetData/GetChanges", $"latestRowVersion={latestRowVersion}");
        }

        public List<SnippetData> ResolveConflict(List<SnippetData> conflicts)
        {
            var result = HttpClientWebApiAdapter.UploadStreamPost<Dictionary<Guid, ulong?>, SnippetData>("v2", "SnippetData/Save", null, conflicts.Count, conflicts,
                header: EntityReaderExtractorMethods.SnippetDataHeaderExtractor, content: EntityReaderExtractorMethods.SnippetDataContentExtractor);

            foreach (var conflict in conflicts)
            {
                // Ids absent from the server's answer are skipped and keep their old RowVersion.
                if (!result.TryGetValue(conflict.Id, out var saveResult))
                {
                    continue;
                }
                // A null row version means the server refused, and throwing here leaves the
                // objects earlier in the list already updated.
                if (saveResult == null)
                {
                    throw new InvalidOperationException($"Failed to save snippet data {conflict.Id}. Probably no rights on it.");
                }
                conflict.RowVersion = saveResult.Value;
            }

            return conflicts;
        }

        public void Save(SnippetData dataObject)
        {
            var result = HttpClientWebApiAdapter.UploadStreamPost<Dictionary<Guid, ulong?>, SnippetData>("v2", "SnippetData/Save", null, 1, new[] {dataObject},
                header: EntityReaderExtractorMethods.SnippetDataHeaderExtractor, content: EntityReaderExtractorMethods.SnippetDataContentExtractor);

            // Unlike in ResolveConflict, a missing entry counts as a failure here.
            if (!result.TryGetValue(dataObject.Id, out var saveResult) || saveResult == null)
            {
                throw new InvalidOperationException($"Failed to save snippet data {dataObject.Id}. Probably no rights on it.");
            }

            dataObject.RowVersion = saveResult.Value;
        }
    }
}
