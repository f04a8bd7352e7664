/*
 * Synchronises Template records with the remote template service, covering change detection,
 * server-side conflict resolution, save, delete and reads. Each method wraps one service call in
 * its own TemplateWebServiceClient proxy, disposed when the call ends, so nothing is shared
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
    public class TemplateServiceAdapter : IProxyWebServiceAdapter<Template, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // The out value is always 0, and a copy of clientTable is sent.
                return client.Client.GetTemplateChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<Template> ResolveConflict(List<Template> conflicts)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                return client.Client.ResolveTemplateConflict(conflicts);
            }
        }

        public void Save(Template dataObject)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // The row version returned by SaveTemplate is written back onto the passed
                // template.
                dataObject.RowVersion = client.Client.SaveTemplate(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // The delete is sent to the server by id only.
                client.Client.DeleteTemplate(id);
            }
        }

        public Template Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                return client.Client.GetTemplate(id);
            }
        }

        public List<Template> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // All requested ids go in one call, and the service's list is returned directly.
                return client.Client.GetTemplates(ids);
            }
        }
    }
}
