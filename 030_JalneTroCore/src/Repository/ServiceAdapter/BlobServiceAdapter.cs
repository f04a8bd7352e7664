/*
 * Moves Blob records between the local repository and the remote side for synchronisation. Change
 * detection and deletion go through a disposable OrganizationWebServiceClient proxy. Reads,
 * uploads and conflict resolution go through LargeBlobWebApiAdapter, scoped by the datasource id
 * from WebApiAdapter.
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
    public class BlobServiceAdapter : IProxyWebServiceAdapter<Blob, Guid>
    {           
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // The out value is fixed at 0, so this adapter reports no hard-delete row version.
                // ToList sends a new list rather than the caller's own instance.
                return client.Client.GetBlobChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<Blob> ResolveConflict(List<Blob> conflicts)
        {
            var result = LargeBlobWebApiAdapter.ResolveConflics(WebApiAdapter.GetDatasourceId(), conflicts).ToList();
            // Each resolved blob gets a fresh BlobReferenceChunk keyed by its Id string, carrying
            // over the returned Content. This needs BRef to be set on every returned blob, since
            // its Content is read.
            result.ForEach(blob => blob.BRef = new BlobReferenceChunk(blob.Id.ToString()) { Content = blob.BRef.Content });
            return result;
        }

        public void Save(Blob dataObject)
        {
            // The upload result becomes the object's RowVersion, so the caller's instance carries
            // the server's version after saving.
            dataObject.RowVersion = LargeBlobWebApiAdapter.UploadBlob(WebApiAdapter.GetDatasourceId(), dataObject);
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                client.Client.DeleteBlob(id);
            }
        }

        public Blob Get(Guid id)
        {
            return LargeBlobWebApiAdapter.Get(WebApiAdapter.GetDatasourceId(), id);
        }

        public List<Blob> GetAll(List<Guid> ids)
        {
            return LargeBlobWebApiAdapter.GetAll(WebApiAdapter.GetDatasourceId(), ids).ToList();
        }
    }
}
