using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    /// <summary>
    /// Organization-service adapter for organization units; each method opens its own client and disposes it
    /// even when the call throws.
    /// </summary>
    public class OrganizationUnitServiceAdapter : IProxyWebServiceAdapter<OrganizationUnit, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // The service gives no hard-delete marker, so this out value is always 0.
                hardDeleteRowVersion = 0;
                return client.Client.GetOrganizationUnitChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<OrganizationUnit> ResolveConflict(List<OrganizationUnit> conflicts)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.ResolveOrganizationUnitConflict(conflicts);
            }
        }

        public void Save(OrganizationUnit dataObject)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // The server's row version replaces the local one; a failed save leaves it as it
                // was.
                dataObject.RowVersion = client.Client.SaveOrganizationUnit(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                client.Client.DeleteOrganizationUnit(id);
            }
        }

        public OrganizationUnit Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.GetOrganizationUnit(id);
            }
        }

        public List<OrganizationUnit> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // The id list is passed as given, not copied.
                return client.Client.GetOrganizationUnits(ids);
            }
        }
    }
}
