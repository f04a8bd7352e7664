/*
 * Synchronises Profile records with the remote organization service. Each method wraps a single
 * service call in its own OrganizationWebServiceClient proxy. The using block disposes the proxy
 * whether the call returns or throws, so the adapter holds no state and its methods need no
 * calling order.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class ProfileServiceAdapter : IProxyWebServiceAdapter<Profile, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // hardDeleteRowVersion is always 0 here. It is set before the call so the out
                // parameter is assigned, and ToList passes a new list.
                return client.Client.GetProfileChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<Profile> ResolveConflict(List<Profile> conflicts)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.ResolveProfileConflict(conflicts);
            }
        }

        public void Save(Profile dataObject)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // The server's returned row version overwrites the one on the passed profile.
                dataObject.RowVersion = client.Client.SaveProfile(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // Deletion is handled by the server using only the id, and nothing local is
                // touched here.
                client.Client.DeleteProfile(id);
            }
        }

        public Profile Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.GetProfile(id);
            }
        }

        public List<Profile> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.GetProfiles(ids);
            }
        }
    }
}
