/*
 * Synchronises TemplateGroup records with the remote template service. Every operation opens a
 * TemplateWebServiceClient proxy, makes one call and disposes the proxy through using. Proxies are
 * never reused across calls, and the adapter keeps no state of its own.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class TemplateGroupServiceAdapter : IProxyWebServiceAdapter<TemplateGroup, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // hardDeleteRowVersion is always 0 for template groups. ToList hands the service a
                // new list, not the caller's.
                return client.Client.GetTemplateGroupChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<TemplateGroup> ResolveConflict(List<TemplateGroup> conflicts)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // Resolution is left to the server, and its list is returned as is.
                return client.Client.ResolveTemplateGroupConflict(conflicts);
            }
        }

        public void Save(TemplateGroup dataObject)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // Save changes the argument: its RowVersion takes the value the server returns.
                dataObject.RowVersion = client.Client.SaveTemplateGroup(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                client.Client.DeleteTemplateGroup(id);
            }
        }

        public TemplateGroup Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // The server's object is returned directly, with no local processing before it
                // reaches the caller.
                return client.Client.GetTemplateGroup(id);
            }
        }

        public List<TemplateGroup> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                return client.Client.GetTemplateGroups(ids);
            }
        }
    }
}
