/*
 * Adapts four data object types to WCF service proxies, and adds a log-entry adapter that mostly
 * only writes. Each method that calls a service wraps that one call in a fresh
 * ProxyServiceAdapter. That adapter clears OperationContext.Current, creates and opens a client,
 * and closes it when the using block ends, so no connection outlives a call. Template relations
 * use the template client, favourite snippets and templates use the organization client, and tag
 * items and log entries use the setting client. GetChanges always reports a hard-delete row
 * version of zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTro.Core.Repository.ServiceAdapter
{
    public class TemplateRelationServiceAdapter : IProxyWebServiceAdapter<TemplateRelation, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            // The out value is set before the call so it is assigned on every return path. This
            // adapter never reports a hard-delete version other than zero.
            hardDeleteRowVersion = 0L;
            using (var adp = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // The return value is evaluated inside the using block, so the reply is read
                // before Dispose closes the client. clientTable is passed as a new list copy.
                return adp.Client.GetTemplateRelationChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<TemplateRelation> ResolveConflict(List<TemplateRelation> conflicts)
        {
            using (var adp = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                return adp.Client.ResolveTemplateRelationConflict(conflicts);
            }
        }

        public void Save(TemplateRelation dataObject)
        {
            using (var adp = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // The row version returned by the service is written back to the object, and that
                // is the only change Save makes to it.
                dataObject.RowVersion = adp.Client.SaveTemplateRelation(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // Failures surface only as exceptions from the service call itself.
                adp.Client.DeleteTemplateRelation(id);
            }
        }

        public TemplateRelation Get(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                return adp.Client.GetTemplateRelation(id);
            }
        }

        public List<TemplateRelation> GetAll(List<Guid> ids)
        {
            using (var adp = new ProxyServiceAdapter<TemplateWebServiceClient>(true))
            {
                // GetAll fetches all ids in one service call instead of calling Get once per id.
                return adp.Client.GetTemplateRelations(ids);
            }
        }
    }

    public class UserFavoriteSnippetServiceAdapter : IProxyWebServiceAdapter<UserFavoriteSnippet, Guid>
    {
        /// <summary>
        /// Same pattern as the template relation adapter, but run against the organization service
        /// client.
        /// </summary>
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            hardDeleteRowVersion = 0L;
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return adp.Client.GetUserFavoriteSnippetChanges(latestRowVersion, clientTable.ToList());
            }
        }

        public List<UserFavoriteSnippet> ResolveConflict(List<UserFavoriteSnippet> conflicts)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return adp.Client.ResolveUserFavoriteSnippetConflict(conflicts);
            }
        }

        public void Save(UserFavoriteSnippet dataObject)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                dataObject.RowVersion = adp.Client.SaveUserFavoriteSnippet(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                adp.Client.DeleteUserFavoriteSnippet(id);
            }
        }

        public UserFavoriteSnippet Get(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return adp.Client.GetUserFavoriteSnippet(id);
            }
        }

        public List<UserFavoriteSnippet> GetAll(List<Guid> ids)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return adp.Client.GetUserFavoriteSnippets(ids);
            }
        }
    }

    public class UserFavoriteTemplateServiceAdapter : IProxyWebServiceAdapter<UserFavoriteTemplate, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            hardDeleteRowVersion = 0L;
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                return adp.Client.GetUserFavoriteTemplateChanges(latestRowVersion, clientTable.ToList());
            }
        }

        /// <summary>
        /// Without braces, the using still covers just the single return statement, so the client
        /// is closed after the reply is obtained.
        /// </summary>
        public List<UserFavoriteTemplate> ResolveConflict(List<UserFavoriteTemplate> conflicts)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
                return adp.Client.ResolveUserFavoriteTemplateConflict(conflicts);
        }

        public void Save(UserFavoriteTemplate dataObject)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
            {
                dataObject.RowVersion = adp.Client.SaveUserFavoriteTemplate(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
                adp.Client.DeleteUserFavoriteTemplate(id);
        }

        public UserFavoriteTemplate Get(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
                return adp.Client.GetUserFavoriteTemplate(id);
        }

        public List<UserFavoriteTemplate> GetAll(List<Guid> ids)
        {
            using (var adp = new ProxyServiceAdapter<OrganizationWebServiceClient>(true))
                return adp.Client.GetUserFavoriteTemplates(ids);
        }
    }

    public class TagItemServiceAdapter : IProxyWebServiceAdapter<TagItem, Guid>
    {
        public TagItemServiceAdapter()
        {
        }

        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            // This is assigned before the try so that the catch path, which returns null, also
            // leaves the out value set.
            hardDeleteRowVersion = 0L;
            try
            {
                using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
                {
                    return adp.Client.GetTagItemChanges(latestRowVersion, clientTable.ToList());
                }
            }
            catch (Exception)
            {
                // Any failure, including creating or opening the proxy, yields null instead of an
                // exception, so callers get null rather than an empty change set.
                return null;
            }
        }

        public List<TagItem> ResolveConflict(List<TagItem> conflicts)
        {
            // The client's conflicting objects are sent to the service, and whatever list it sends
            // back is returned.
            using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                return adp.Client.ResolveTagItemConflict(conflicts);
            }
        }

        public void Save(TagItem dataObject)
        {
            using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                dataObject.RowVersion = adp.Client.SaveTagItem(dataObject);
            }
        }

        public void Delete(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
                adp.Client.DeleteTagItem(id);
        }

        public TagItem Get(Guid id)
        {
            using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
                return adp.Client.GetTagItem(id);
        }

        public List<TagItem> GetAll(List<Guid> ids)
        {
            using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
                return adp.Client.GetTagItems(ids);
        }
    }

    public class LoggingServiceAdapter : IProxyWebServiceAdapter<LogEntry, Guid>
    {
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
        {
            // GetChanges contacts no service and always returns an empty change set with a
            // hard-delete version of zero.
            hardDeleteRowVersion = 0;
            return new Dictionary<Guid, ProxyDataObjectChangeState>();
        }

        public List<LogEntry> ResolveConflict(List<LogEntry> conflicts)
        {
            throw new NotSupportedException();
        }

        public void Save(LogEntry dataObject)
        {
            // Saving a log entry only sends it through AddLogEntry. Unlike the other adapters, no
            // row version is written back.
            using (var adp = new ProxyServiceAdapter<SettingWebServiceClient>(true))
            {
                adp.Client.AddLogEntry(dataObject);
            }
        }

        public void Delete(Guid id)
        {
        }

        public LogEntry Get(Guid id)
        {
            return null;
        }

        public List<LogEntry> GetAll(List<Guid> ids)
        {
            // Each id is mapped through Get, which returns null, so the list holds one null per
            // requested id. An empty ids list gives an empty result.
            return ids.Select(Get).ToList();
        }
    }
}
