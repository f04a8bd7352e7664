/*
 * Synchronises Field records with the remote organization service, using one disposable
 * OrganizationWebServiceClient proxy per call. Both read paths, Get and GetAll, call
 * ValidateValidFrom(false) on each field the server returns before handing it to the caller.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class FieldServiceAdapter : IProxyWebServiceAdapter<Field, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // hardDeleteRowVersion is always 0 for fields, and a copy of clientTable is sent
                // to the service.
                return client.Client.GetFieldChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<Field> ResolveConflict(List<Field> conflicts)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.ResolveFieldConflict(conflicts);
            }
        }

        public void Save(Field dataObject)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // The returned row version is stored back on the passed object.
                dataObject.RowVersion = client.Client.SaveField(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                client.Client.DeleteField(id);
            }
        }

        public Field Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                var field = client.Client.GetField(id);
                // The check runs on the fetched field while the proxy is still open and before the
                // field reaches the caller, with false as its argument.
                field.ValidateValidFrom(false);
                return field;
            }
        }

        public List<Field> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                var fields = client.Client.GetFieldsBulk(ids);
                // The same check runs on each field of the bulk result. An empty list comes back
                // empty without any checks.
                fields.ForEach(x => x.ValidateValidFrom(false));
                return fields;
            }
        }
    }
}
