using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.Cache;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.ServiceAdapter;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTro.Shared.NetStandard.Infrastructure.Progress;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// The offline copies of all server tables, kept in the client cache. Tables are synchronized
    /// in the order they are listed, so parents come before the rows that refer to them.
    /// </summary>
    public class ProxyDataSet
    {
        private readonly List<IProxyDataTable> _tables = new List<IProxyDataTable>();
        private readonly Dictionary<Type, IProxyDataTable> _tablesByType = new Dictionary<Type, IProxyDataTable>();
        private readonly List<Func<bool>> _serverChangeChecks = new List<Func<bool>>();
        private readonly HashSet<IProxyDataTable> _changedInScope = new HashSet<IProxyDataTable>();
        private readonly object _scopeLock = new object();
        private readonly object _syncLock = new object();
        private int _scopeDepth;

        /// <summary>
        /// One progress per table for the next sync, each done at 1; set by CreateProgress.
        /// </summary>
        private ThreadSafeProgress[] _progresses = new ThreadSafeProgress[0];

        public ProxyDataSet(IClientCache cache, IEventAggregator eventAggregator)
        {
            Cache = cache;
            EventAggregator = eventAggregator;

            Languages = Add(new ProxyDataTable<Language, Guid>(this, new LanguageServiceAdapter(), null));
            DocumentFunctions = Add(new ProxyDataTable<DocumentFunction, Guid>(this, new DocumentFunctionServiceAdapter(), null));
            FieldDefinitions = Add(new ProxyDataTable<FieldDefinition, Guid>(this, new FieldDefinitionServiceAdapter(), null));
            Tags = Add(new ProxyDataTable<TagItem, Guid>(this, new TagItemServiceAdapter(), null));
            OrganizationUnits = Add(new ProxyDataTable<OrganizationUnit, Guid>(this, new OrganizationUnitServiceAdapter(), null));
            User = Add(new ProxyDataTable<User, Guid>(this, new UserServiceAdapter(), null));
            Profiles = Add(new ProxyDataTable<Profile, Guid>(this, new ProfileServiceAdapter(), null));
            Blobs = Add(new ProxyDataTable<Blob, Guid>(this, new BlobServiceAdapter(), null));
            Fields = Add(new ProxyDataTable<Field, Guid>(this, new FieldServiceAdapter(), null,
                Index<Field>("OwnerId", x => x.OwnerId)));
            TemplateGroups = Add(new ProxyDataTable<TemplateGroup, Guid>(this, new TemplateGroupServiceAdapter(), null));
            Templates = Add(new ProxyDataTable<Template, Guid>(this, new TemplateServiceAdapter(), null,
                Index<Template>("TemplateId", x => x.TemplateId),
                Index<Template>("TemplateGroup_Id", x => x.TemplateGroup_Id),
                Index<Template>("MetaTemplateId", x => x.MetaTemplateId)));
            TemplateDocuments = Add(new ProxyDataTable<TemplateDocument, Guid>(this, new TemplateDocumentServiceAdapter(), null,
                Index<TemplateDocument>("TemplateId", x => x.TemplateId)));
            TemplateRelations = Add(new ProxyDataTable<TemplateRelation, Guid>(this, new TemplateRelationServiceAdapter(), null,
                Index<TemplateRelation>("TemplateId", x => x.TemplateId),
                Index<TemplateRelation>("TargetTemplateId", x => x.TargetTemplateId)));
            UserFavoriteTemplates = Add(new ProxyDataTable<UserFavoriteTemplate, Guid>(this, new UserFavoriteTemplateServiceAdapter(), null,
                Index<UserFavoriteTemplate>("TemplateId", x => x.TemplateId)));
            SnippetGroups = Add(new ProxyDataTable<SnippetGroup, Guid>(this, new SnippetGroupWebApiAdapter(), null));
            Snippets = Add(new ProxyDataTable<Snippet, Guid>(this, new SnippetWebApiAdapter(), null,
                Index<Snippet>("SnippetId", x => x.SnippetId)));
            SnippetDatas = Add(new ProxyDataTable<SnippetData, Guid>(this, new SnippetDataWebApiAdapter(), null,
                Index<SnippetData>("SnippetId", x => x.SnippetId)));
            UserFavoriteSnippets = Add(new ProxyDataTable<UserFavoriteSnippet, Guid>(this, new UserFavoriteSnippetServiceAdapter(), null,
                Index<UserFavoriteSnippet>("SnippetId", x => x.SnippetId)));
            GlobalConfigurations = Add(new ProxyDataTable<GlobalConfiguration, Guid>(this, new CommonWebApiAdapter<GlobalConfiguration, Guid>(), null,
                Index<GlobalConfiguration>("Key", x => x.Key)));
            GlobalTranslations = Add(new ProxyDataTable<GlobalTranslation, Guid>(this, new CommonWebApiAdapter<GlobalTranslation, Guid>(), null,
                Index<GlobalTranslation>("Key", x => x.Key),
                Index<GlobalTranslation>("KeyLCID", x => (x.Key, x.LCID))));
            LogEntries = Add(new ProxyDataTable<LogEntry, Guid>(this, new LoggingServiceAdapter(), null));
        }

        internal IClientCache Cache { get; }

        internal IEventAggregator EventAggregator { get; }

        public ProxyDataTable<Language, Guid> Languages { get; }
        public ProxyDataTable<DocumentFunction, Guid> DocumentFunctions { get; }
        public ProxyDataTable<FieldDefinition, Guid> FieldDefinitions { get; }
        public ProxyDataTable<TagItem, Guid> Tags { get; }
        public ProxyDataTable<OrganizationUnit, Guid> OrganizationUnits { get; }
        public ProxyDataTable<User, Guid> User { get; }
        public ProxyDataTable<Profile, Guid> Profiles { get; }
        public ProxyDataTable<Blob, Guid> Blobs { get; }
        public ProxyDataTable<Field, Guid> Fields { get; }
        public ProxyDataTable<TemplateGroup, Guid> TemplateGroups { get; }
        public ProxyDataTable<Template, Guid> Templates { get; }
        public ProxyDataTable<TemplateDocument, Guid> TemplateDocuments { get; }
        public ProxyDataTable<TemplateRelation, Guid> TemplateRelations { get; }
        public ProxyDataTable<UserFavoriteTemplate, Guid> UserFavoriteTemplates { get; }
        public ProxyDataTable<SnippetGroup, Guid> SnippetGroups { get; }
        public ProxyDataTable<Snippet, Guid> Snippets { get; }
        public ProxyDataTable<SnippetData, Guid> SnippetDatas { get; }
        public ProxyDataTable<UserFavoriteSnippet, Guid> UserFavoriteSnippets { get; }
        public ProxyDataTable<GlobalConfiguration, Guid> GlobalConfigurations { get; }
        public ProxyDataTable<GlobalTranslation, Guid> GlobalTranslations { get; }
        public ProxyDataTable<LogEntry, Guid> LogEntries { get; }

        private ProxyDataTable<TDataObject, Guid> Add<TDataObject>(ProxyDataTable<TDataObject, Guid> table) where TDataObject : class, IProxyDataObject<Guid>, new()
        {
            _tables.Add(table);
            _tablesByType.Add(typeof(TDataObject), table);
            _serverChangeChecks.Add(table.HasServerChanges);
            return table;
        }

        private static KeyValuePair<string, Func<TDataObject, object>> Index<TDataObject>(string name, Func<TDataObject, object> keySelector)
        {
            return new KeyValuePair<string, Func<TDataObject, object>>(name, keySelector);
        }

        /// <summary>
        /// Loads every table from the cache.
        /// </summary>
        public void Load()
        {
            _tables.ForEach(t => t.Load());
        }

        /// <summary>
        /// Returns a progress that reaches 1 when the next Synchronize has gone through all tables.
        /// </summary>
        public CombinedProgress CreateProgress()
        {
            _progresses = _tables.Select(t => new ThreadSafeProgress(1)).ToArray();
            return new CombinedProgress(_progresses.Cast<IProgressContainer>().ToArray());
        }

        /// <summary>
        /// Synchronizes all tables as one unit: when a table fails, every table returns to its
        /// state before the sync and false is returned.
        /// </summary>
        public bool Synchronize()
        {
            lock (_syncLock)
            {
                // A progress counts one sync only; the next sync gets new ones unless CreateProgress
                // is called again.
                var progresses = _progresses.Length == _tables.Count ? _progresses : CreateProgressesFor(_tables.Count);
                _progresses = new ThreadSafeProgress[0];
                _tables.ForEach(t => t.SyncTransaction.Begin());
                try
                {
                    for (var i = 0; i < _tables.Count; i++)
                    {
                        _tables[i].Synchronize(progresses[i]);
                    }
                    _tables.ForEach(t => t.SyncTransaction.Validate());
                }
                catch (Exception ex)
                {
                    Trace.TraceError("ProxyDataSet sync failed, all tables are rolled back: {0}", ex);
                    _tables.ForEach(t => t.SyncTransaction.Rollback());
                    return false;
                }
                _tables.ForEach(t => t.SyncTransaction.Commit());
                return true;
            }
        }

        private static ThreadSafeProgress[] CreateProgressesFor(int count)
        {
            return Enumerable.Range(0, count).Select(i => new ThreadSafeProgress(1)).ToArray();
        }

        /// <summary>
        /// True when the server changed any table since its last sync; nothing is taken over.
        /// </summary>
        public bool HasServerNewData()
        {
            return _serverChangeChecks.Any(hasServerChanges => hasServerChanges());
        }

        /// <summary>
        /// 0 for a type that has no table.
        /// </summary>
        public ulong GetLatestRowVersion<T>()
        {
            return _tablesByType.TryGetValue(typeof(T), out var table) ? table.LatestRowVersion : 0UL;
        }

        /// <summary>
        /// While a scope is open, changed tables are written to the cache once, when the outermost
        /// scope ends, instead of after every change.
        /// </summary>
        public IDisposable CreateScope()
        {
            lock (_scopeLock)
            {
                _scopeDepth++;
            }
            return new Scope(this);
        }

        /// <summary>
        /// Collects inserts, updates and deletes over several tables and applies them together on
        /// Complete; disposing without Complete drops them.
        /// </summary>
        public IClientChangeTransaction CreateTransaction()
        {
            return new DataSetChangeTransaction(this);
        }

        internal void OnTableChanged(IProxyDataTable table)
        {
            lock (_scopeLock)
            {
                if (_scopeDepth > 0)
                {
                    _changedInScope.Add(table);
                    return;
                }
            }
            table.Persist();
        }

        private void EndScope()
        {
            IProxyDataTable[] changed;
            lock (_scopeLock)
            {
                if (--_scopeDepth > 0)
                {
                    return;
                }
                changed = _changedInScope.ToArray();
                _changedInScope.Clear();
            }
            foreach (var table in changed)
            {
                table.Persist();
            }
        }

        private IProxyDataTable GetTable(Type dataObjectType)
        {
            if (!_tablesByType.TryGetValue(dataObjectType, out var table))
            {
                throw new ArgumentException($"The data set has no table of {dataObjectType.Name}.");
            }
            return table;
        }

        private class Scope : IDisposable
        {
            private ProxyDataSet _dataSet;

            public Scope(ProxyDataSet dataSet)
            {
                _dataSet = dataSet;
            }

            public void Dispose()
            {
                _dataSet?.EndScope();
                _dataSet = null;
            }
        }

        private class DataSetChangeTransaction : IClientChangeTransaction
        {
            private readonly ProxyDataSet _dataSet;
            private readonly List<IClientChangeTransaction> _transactions = new List<IClientChangeTransaction>();
            private readonly Dictionary<Type, IClientChangeTransaction> _transactionsByType = new Dictionary<Type, IClientChangeTransaction>();

            public DataSetChangeTransaction(ProxyDataSet dataSet)
            {
                _dataSet = dataSet;
            }

            private IClientChangeTransaction For(Type dataObjectType)
            {
                if (!_transactionsByType.TryGetValue(dataObjectType, out var transaction))
                {
                    transaction = _dataSet.GetTable(dataObjectType).GetClientTransaction();
                    _transactionsByType.Add(dataObjectType, transaction);
                    _transactions.Add(transaction);
                }
                return transaction;
            }

            public void InsertOrUpdate<TDataObject, TId>(TDataObject dataObject) where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
            {
                For(typeof(TDataObject)).InsertOrUpdate<TDataObject, TId>(dataObject);
            }

            public void Delete<TDataObject, TId>(TId id) where TDataObject : class, IProxyDataObject<TId>, new() where TId : struct
            {
                For(typeof(TDataObject)).Delete<TDataObject, TId>(id);
            }

            /// <summary>
            /// Validates every table's changes before any is applied, then writes them in one
            /// scope and publishes them.
            /// </summary>
            public void Complete()
            {
                Validate();
                using (_dataSet.CreateScope())
                {
                    PushChanges();
                }
                PublishChanges();
            }

            public void Validate()
            {
                _transactions.ForEach(t => t.Validate());
            }

            public void PushChanges()
            {
                _transactions.ForEach(t => t.PushChanges());
            }

            public void PublishChanges()
            {
                _transactions.ForEach(t => t.PublishChanges());
            }

            public void Dispose()
            {
                _transactions.ForEach(t => t.Dispose());
            }
        }
    }
}
