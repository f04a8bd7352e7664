/*
 * Connects TemplateDocument records to the remote side. Change detection uses a disposable
 * TemplateWebServiceClient proxy. Conflict resolution, upload and reads go through
 * TemplateDocumentWebApiAdapter, using the datasource id from WebApiAdapter.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class TemplateDocumentServiceAdapter : IProxyWebServiceAdapter<TemplateDocument, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // The out value is always 0, and the service receives a copy of clientTable.
                return client.Client.GetTemplateDocumentChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<TemplateDocument> ResolveConflict(List<TemplateDocument> conflicts)
        {
            // The number of conflicts is passed alongside the list itself, and the returned
            // sequence is materialised into a list.
            return TemplateDocumentWebApiAdapter.ResolveConflics(WebApiAdapter.GetDatasourceId(), conflicts, conflicts.Count).ToList();
        }

        public void Save(TemplateDocument dataObject)
        {
            // The upload's returned row version becomes the object's RowVersion, so Save changes
            // its argument.
            dataObject.RowVersion = TemplateDocumentWebApiAdapter.UploadTemplateDocument(WebApiAdapter.GetDatasourceId(), dataObject);
        }

        public void Delete(Guid id)
        {
        }

        public TemplateDocument Get(Guid id)
        {
            return TemplateDocumentWebApiAdapter.Get(WebApiAdapter.GetDatasourceId(), id);
        }

        public List<TemplateDocument> GetAll(List<Guid> ids)
        {
            return TemplateDocumentWebApiAdapter.GetAll(WebApiAdapter.GetDatasourceId(), ids).ToList();
        }
    }
}
