/*
 * Synchronises User records with the remote organization service. Each method opens an
 * OrganizationWebServiceClient proxy for a single call and disposes it through using, even when
 * the call throws, so no proxy outlives its method.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class UserServiceAdapter : IProxyWebServiceAdapter<User, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // hardDeleteRowVersion is always 0 here. It is assigned before the call so the out
                // parameter is set, and ToList passes a new list rather than the caller's
                // instance.
                return client.Client.GetUserChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<User> ResolveConflict(List<User> conflicts)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // The server resolves the conflicting users, and its list is returned unchanged.
                return client.Client.ResolveUserConflict(conflicts);
            }
        }

        public void Save(User dataObject)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // Save mutates the argument: its RowVersion becomes the value the server returns.
                dataObject.RowVersion = client.Client.SaveUser(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                client.Client.DeleteUser(id);
            }
        }

        public User Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return client.Client.GetUser(id);
            }
        }

        public List<User> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                // One call fetches all requested ids, and the service's list is returned as is.
                return client.Client.GetUsers(ids);
            }
        }
    }
}
