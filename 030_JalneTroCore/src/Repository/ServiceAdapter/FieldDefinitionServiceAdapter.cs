/*
 * Moves FieldDefinition records between the repository and the remote setting service, covering
 * change detection, conflict resolution, save, delete and reads. Each method creates and disposes
 * its own SettingWebServiceClient proxy around one service call, so the adapter keeps no state
 * between calls.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class FieldDefinitionServiceAdapter : IProxyWebServiceAdapter<FieldDefinition, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // The out value is always 0, so no hard-delete row version comes back from this
                // adapter. ToList passes a new list, not the caller's instance.
                return client.Client.GetFieldDefinitionChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<FieldDefinition> ResolveConflict(List<FieldDefinition> conflicts)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                // Conflict resolution is done by the server, and the list it returns is passed
                // straight back to the caller.
                return client.Client.ResolveFieldDefinitionConflict(conflicts);
            }
        }

        public void Save(FieldDefinition dataObject)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                // Save mutates the argument: its RowVersion becomes the value returned by the
                // server.
                dataObject.RowVersion = client.Client.SaveFieldDefinition(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                client.Client.DeleteFieldDefinition(id);
            }
        }

        public FieldDefinition Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.GetFieldDefinition(id);
            }
        }

        public List<FieldDefinition> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.GetFieldDefinitions(ids);
            }
        }
    }
}
