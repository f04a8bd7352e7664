/*
 * Reads Language records and their changes from the remote setting service, using one disposable
 * SettingWebServiceClient proxy per call. Languages are read-only through this adapter: Save and
 * Delete throw NotSupportedException, so only change detection, conflict resolution and reads
 * reach the server.
 */
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class LanguageServiceAdapter : IProxyWebServiceAdapter<Language, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                hardDeleteRowVersion = 0;
                // The out value is always 0, and the service gets a copy of clientTable.
                return client.Client.GetLanguageChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<Language> ResolveConflict(List<Language> conflicts)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                // The server resolves the conflicts, and its list is returned unchanged.
                return client.Client.ResolveLanguageConflict(conflicts);
            }
        }

        public void Save(Language dataObject)
        {
            // Any attempt to save a language fails here and never contacts the server.
            throw new NotSupportedException();
        }

        public void Delete(Guid id)
        {
            throw new NotSupportedException();
        }

        public Language Get(Guid id)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.GetLanguage(id);
            }
        }

        public List<Language> GetAll(List<Guid> ids)
        {
            using (var client = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return client.Client.GetLanguages(ids);
            }
        }
    }
}
