/*
 * Synchronises DocumentFunction records with the remote setting service. Every operation opens its
 * own SettingWebServiceClient proxy inside a using block, so the proxy is disposed after its
 * single call and no connection is shared between methods. Deleting is not supported.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class DocumentFunctionServiceAdapter : IProxyWebServiceAdapter<DocumentFunction, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // hardDeleteRowVersion is always 0 here. It is assigned before the call, so the
                // out parameter is set on every return path. The server receives a copy of
                // clientTable.
                return client.Client.GetDocumentFunctionsChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<DocumentFunction> ResolveConflict(List<DocumentFunction> conflicts)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.ResolveDocumentFunctionsConflict(conflicts);
            }
        }

        public void Save(DocumentFunction dataObject)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                // The server's returned row version is written back onto the passed object, so
                // Save changes its argument.
                dataObject.RowVersion = client.Client.SaveDocumentFunction(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            // Deletes for this type must not be routed here, because every call throws.
            throw new NotSupportedException();
        }

        public DocumentFunction Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.GetDocumentFunction(id);
            }
        }

        public List<DocumentFunction> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.GetDocumentFunctions(ids);
            }
        }
    }
}
