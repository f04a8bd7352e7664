// Stand-in replacement for the JalneTro web service, which can't be had here: the data it serves, held in memory.
// Every save stamps the row with the store's next row version (as the service's database does), so that a client
// asking for the changes since its latest row version gets only what changed after it.
using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;

namespace JalneTroService
{
    /// <summary>
    /// The data of one data source of the service: the tables the client syncs, the settings, the document function
    /// files, the role members and the security accounts. Shared by the WCF services and the Web API; lock on the
    /// store to change several things at once.
    /// </summary>
    public class ServiceStore
    {
        private ulong rowVersion;

        public ServiceStore()
        {
            Languages = new ServiceTable<Language>(this);
            DocumentFunctions = new ServiceTable<DocumentFunction>(this);
            FieldDefinitions = new ServiceTable<FieldDefinition>(this);
            Tags = new ServiceTable<TagItem>(this);
            OrganizationUnits = new ServiceTable<OrganizationUnit>(this);
            Users = new ServiceTable<User>(this);
            Profiles = new ServiceTable<Profile>(this);
            Blobs = new ServiceTable<Blob>(this);
            Fields = new ServiceTable<Field>(this);
            TemplateGroups = new ServiceTable<TemplateGroup>(this);
            Templates = new ServiceTable<Template>(this);
            TemplateDocuments = new ServiceTable<TemplateDocument>(this);
            TemplateRelations = new ServiceTable<TemplateRelation>(this);
            UserFavoriteTemplates = new ServiceTable<UserFavoriteTemplate>(this);
            UserFavoriteSnippets = new ServiceTable<UserFavoriteSnippet>(this);
            SnippetGroups = new ServiceTable<SnippetGroup>(this);
            Snippets = new ServiceTable<Snippet>(this);
            SnippetDatas = new ServiceTable<SnippetData>(this);
            GlobalConfigurations = new ServiceTable<GlobalConfiguration>(this);
            GlobalTranslations = new ServiceTable<GlobalTranslation>(this);
        }

        /// <summary>The data source the service reports and the client sends back as dataSource / CustomDatasource.</summary>
        public Guid DatasourceId { get; set; } = Guid.NewGuid();

        public string DatasourceName { get; set; } = "JalneTro";

        public ServiceTable<Language> Languages { get; }
        public ServiceTable<DocumentFunction> DocumentFunctions { get; }
        public ServiceTable<FieldDefinition> FieldDefinitions { get; }
        public ServiceTable<TagItem> Tags { get; }
        public ServiceTable<OrganizationUnit> OrganizationUnits { get; }
        public ServiceTable<User> Users { get; }
        public ServiceTable<Profile> Profiles { get; }
        public ServiceTable<Blob> Blobs { get; }
        public ServiceTable<Field> Fields { get; }
        public ServiceTable<TemplateGroup> TemplateGroups { get; }
        public ServiceTable<Template> Templates { get; }
        public ServiceTable<TemplateDocument> TemplateDocuments { get; }
        public ServiceTable<TemplateRelation> TemplateRelations { get; }
        public ServiceTable<UserFavoriteTemplate> UserFavoriteTemplates { get; }
        public ServiceTable<UserFavoriteSnippet> UserFavoriteSnippets { get; }
        public ServiceTable<SnippetGroup> SnippetGroups { get; }
        public ServiceTable<Snippet> Snippets { get; }
        public ServiceTable<SnippetData> SnippetDatas { get; }
        public ServiceTable<GlobalConfiguration> GlobalConfigurations { get; }
        public ServiceTable<GlobalTranslation> GlobalTranslations { get; }

        /// <summary>The activity log the clients write.</summary>
        public List<LogEntry> LogEntries { get; } = new List<LogEntry>();

        /// <summary>The installation's settings by key (GetSettingString).</summary>
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        /// <summary>The module file of each document function (DownloadDocumentFunction): its file name and bytes.</summary>
        public Dictionary<Guid, KeyValuePair<string, byte[]>> DocumentFunctionFiles { get; } = new Dictionary<Guid, KeyValuePair<string, byte[]>>();

        /// <summary>The groups of the directory the service knows, besides the users of <see cref="Users"/>.</summary>
        public List<SecurityAccount> Groups { get; } = new List<SecurityAccount>();

        public Dictionary<RoleEnum, List<SecurityAccount>> RoleMembers { get; } = new Dictionary<RoleEnum, List<SecurityAccount>>();

        /// <summary>The users and groups of the service as security accounts.</summary>
        public IEnumerable<SecurityAccount> SecurityAccounts
        {
            get
            {
                lock (this)
                {
                    return Users.Rows.Select(u => new SecurityAccount { Id = u.Id, SID = u.SID, LoginName = u.LoginName, Name = u.Title, AccountType = AccountTypeEnum.User })
                                .Concat(Groups).ToList();
                }
            }
        }

        internal ulong NextRowVersion()
        {
            lock (this) return ++rowVersion;
        }
    }

    /// <summary>
    /// One table of the service: its rows by id, and the row version each deleted row went away with.
    /// </summary>
    public class ServiceTable<T> where T : class, IProxyDataObject<Guid>
    {
        private readonly ServiceStore store;
        private readonly Dictionary<Guid, T> rows = new Dictionary<Guid, T>();
        private readonly Dictionary<Guid, ulong> deleted = new Dictionary<Guid, ulong>();

        internal ServiceTable(ServiceStore store)
        {
            this.store = store;
        }

        /// <summary>A snapshot of the rows.</summary>
        public List<T> Rows
        {
            get { lock (store) return rows.Values.ToList(); }
        }

        /// <summary>Stores the row under its id with the next row version, which it returns.</summary>
        public ulong Save(T row)
        {
            lock (store)
            {
                row.RowVersion = store.NextRowVersion();
                rows[row.Id] = row;
                deleted.Remove(row.Id);
                return row.RowVersion;
            }
        }

        /// <summary>False for an unknown id.</summary>
        public bool Delete(Guid id)
        {
            lock (store)
            {
                if (!rows.Remove(id))
                    return false;
                deleted[id] = store.NextRowVersion();
                return true;
            }
        }

        /// <summary>Null for an unknown id.</summary>
        public T Get(Guid id)
        {
            lock (store) return rows.TryGetValue(id, out var row) ? row : null;
        }

        /// <summary>The rows of the ids the table has, in the order of the ids.</summary>
        public List<T> GetAll(IEnumerable<Guid> ids)
        {
            lock (store) return ids.Where(rows.ContainsKey).Select(id => rows[id]).ToList();
        }

        /// <summary>
        /// What the client must take over: the rows saved after latestRowVersion, and the client's ids the table deleted,
        /// as deleted (an id the table never had is a row the client has not saved yet).
        /// </summary>
        public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, IEnumerable<Guid> clientIds)
        {
            lock (store)
            {
                var changes = rows.Values.Where(r => r.RowVersion > latestRowVersion).ToDictionary(r => r.Id, r => ProxyDataObjectChangeState.NewOrUpdated);
                foreach (var id in clientIds.Where(deleted.ContainsKey))
                    changes[id] = ProxyDataObjectChangeState.Deleted;
                return changes;
            }
        }

        /// <summary>
        /// The changes since latestRowVersion with their row version, a deleted row with null (a delta of the Web
        /// API's DatabaseChanges).
        /// </summary>
        public Dictionary<Guid, ulong?> ChangesSince(ulong latestRowVersion)
        {
            lock (store)
            {
                return rows.Values.Where(r => r.RowVersion > latestRowVersion).Select(r => new KeyValuePair<Guid, ulong?>(r.Id, r.RowVersion))
                           .Concat(deleted.Where(d => d.Value > latestRowVersion).Select(d => new KeyValuePair<Guid, ulong?>(d.Key, null)))
                           .ToDictionary(x => x.Key, x => x.Value);
            }
        }

        /// <summary>
        /// Rows changed by the client and the server since the client's last sync: the server's rows win.
        /// </summary>
        public List<T> ResolveConflict(IEnumerable<T> conflicts)
        {
            return GetAll(conflicts.Select(c => c.Id));
        }
    }
}
