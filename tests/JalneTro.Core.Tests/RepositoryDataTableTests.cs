using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.Enum;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// The offline table's change tracking and the conflict rules of its sync, against a server
    /// table kept in memory.
    /// </summary>
    public class RepositoryDataTableTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-repo-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectFileCache _cache;
        private readonly ProxyDataSet _dataSet;
        private readonly ServerTable _server = new ServerTable();
        private readonly ProxyDataTable<TagItem, Guid> _table;

        public RepositoryDataTableTests()
        {
            _cache = new ObjectFileCache(_folder, false);
            _dataSet = new ProxyDataSet(_cache, null);
            _table = new ProxyDataTable<TagItem, Guid>(_dataSet, _server, null);
        }

        public void Dispose()
        {
            _cache.Dispose();
            Directory.Delete(_folder, true);
        }

        private static TagItem Tag(Guid id, string name) => new TagItem { Id = id, Name = name };

        [Fact]
        public void LocalChangesAreFoldedAndSentOnce()
        {
            var kept = Guid.NewGuid();
            var dropped = Guid.NewGuid();
            _table.InsertOrUpdate(Tag(kept, "a"));
            _table.InsertOrUpdate(Tag(kept, "b"));
            _table.InsertOrUpdate(Tag(dropped, "x"));
            _table.Delete(dropped);

            Assert.Equal(1, _table.QueryPendingChanges());
            _table.Synchronize(null);

            Assert.Equal(new[] { "save " + kept }, _server.Calls);
            Assert.Equal("b", _server.Rows[kept].Name);
            Assert.Equal(0, _table.QueryPendingChanges());
            Assert.Equal(_server.Rows[kept].RowVersion, _table.LatestRowVersion);
        }

        [Fact]
        public void ServerChangesAreTakenOverAndLookedUpViaIndex()
        {
            var existing = Guid.NewGuid();
            var removed = Guid.NewGuid();
            _server.Store(Tag(existing, "old"));
            _server.Store(Tag(removed, "gone"));
            _table.Synchronize(null);

            _server.Store(Tag(existing, "new"));
            _server.Rows.Remove(removed);
            _server.Deleted.Add(removed);
            _table.Synchronize(null);

            Assert.Equal("new", _table.Get(existing).Name);
            Assert.Null(_table.Get(removed));
            Assert.Single(_table);
        }

        public enum Conflict
        {
            ResolverKeepsClient,
            ResolverTakesServer,
            AdapterResolves,
            ServerDeletedClientUpdated,
            ClientDeletedServerUpdated
        }

        [Theory]
        [InlineData(Conflict.ResolverKeepsClient, "client", "client")]
        [InlineData(Conflict.ResolverTakesServer, "server", "server")]
        [InlineData(Conflict.AdapterResolves, "resolved", "server")]
        [InlineData(Conflict.ServerDeletedClientUpdated, null, null)]
        [InlineData(Conflict.ClientDeletedServerUpdated, "server", "server")]
        public void ConflictsFollowTheRules(Conflict conflict, string expectedLocal, string expectedServer)
        {
            var id = Guid.NewGuid();
            _server.Store(Tag(id, "start"));
            _table.Synchronize(null);

            // The server changes the row after the client's last sync.
            if (conflict == Conflict.ServerDeletedClientUpdated)
            {
                _server.Rows.Remove(id);
                _server.Deleted.Add(id);
            }
            else
            {
                _server.Store(Tag(id, "server"));
            }

            switch (conflict)
            {
                case Conflict.ResolverKeepsClient:
                    _table.InsertOrUpdate(Tag(id, "client"), (server, client) => server.Name == "server");
                    break;
                case Conflict.ResolverTakesServer:
                    _table.InsertOrUpdate(Tag(id, "client"), (server, client) => false);
                    break;
                case Conflict.ClientDeletedServerUpdated:
                    _table.Delete(id);
                    break;
                default:
                    _table.InsertOrUpdate(Tag(id, "client"));
                    break;
            }

            _table.Synchronize(null);

            Assert.Equal(expectedLocal, _table.Get(id)?.Name);
            Assert.Equal(expectedServer, _server.Rows.TryGetValue(id, out var row) ? row.Name : null);
            Assert.Equal(conflict == Conflict.AdapterResolves, _server.Calls.Contains("resolve " + id));
        }

        [Fact]
        public void FailedSyncIsRolledBackWithItsPendingChanges()
        {
            var id = Guid.NewGuid();
            _table.InsertOrUpdate(Tag(id, "a"));
            _server.FailOnSave = true;

            _table.SyncTransaction.Begin();
            Assert.Throws<InvalidOperationException>(() => _table.Synchronize(null));
            _table.SyncTransaction.Rollback();

            Assert.Equal(1, _table.QueryPendingChanges());
            _server.FailOnSave = false;
            _table.SyncTransaction.Begin();
            _table.Synchronize(null);
            _table.SyncTransaction.Validate();
            _table.SyncTransaction.Commit();
            Assert.True(_server.Rows.ContainsKey(id));
        }

        [Fact]
        public void TransactionAppliesOnCompleteOnlyAndIsPersisted()
        {
            var template = new Template { Id = Guid.NewGuid(), TemplateId = Guid.NewGuid() };
            var document = new TemplateDocument { Id = Guid.NewGuid(), TemplateId = template.Id, Type = BlobTypeEnum.Document };

            using (var dropped = _dataSet.CreateTransaction())
            {
                dropped.InsertOrUpdate<Template, Guid>(template);
            }
            Assert.Null(_dataSet.Templates.Get(template.Id));

            using (var tx = _dataSet.CreateTransaction())
            {
                tx.InsertOrUpdate<Template, Guid>(template);
                tx.InsertOrUpdate<TemplateDocument, Guid>(document);
                Assert.Throws<InvalidOperationException>(() =>
                {
                    using (var invalid = _dataSet.CreateTransaction())
                    {
                        invalid.InsertOrUpdate<Template, Guid>(new Template());
                        invalid.Complete();
                    }
                });
                tx.Complete();
            }

            var reloaded = new ProxyDataSet(_cache, null);
            reloaded.Load();
            Assert.Equal(template.TemplateId, reloaded.Templates.Get(template.Id).TemplateId);
            Assert.Equal(document.Id, reloaded.TemplateDocuments.GetViaIndex("TemplateId", template.Id).Single().Id);
            Assert.Equal(2, reloaded.Templates.QueryPendingChanges() + reloaded.TemplateDocuments.QueryPendingChanges());
        }

        /// <summary>
        /// A server table: every save gets the next row version, and changes are reported against
        /// the client's last row version.
        /// </summary>
        private class ServerTable : IProxyWebServiceAdapter<TagItem, Guid>
        {
            private ulong _rowVersion;

            public Dictionary<Guid, TagItem> Rows { get; } = new Dictionary<Guid, TagItem>();
            public HashSet<Guid> Deleted { get; } = new HashSet<Guid>();
            public List<string> Calls { get; } = new List<string>();
            public bool FailOnSave { get; set; }

            public void Store(TagItem item)
            {
                item.RowVersion = ++_rowVersion;
                Rows[item.Id] = item;
            }

            private static TagItem Copy(TagItem item) => item == null ? null : new TagItem { Id = item.Id, Name = item.Name, RowVersion = item.RowVersion };

            public Dictionary<Guid, ProxyDataObjectChangeState> GetChanges(ulong latestRowVersion, List<Guid> clientTable, out ulong hardDeleteRowVersion)
            {
                hardDeleteRowVersion = 0;
                var changes = Rows.Values.Where(x => x.RowVersion > latestRowVersion).ToDictionary(x => x.Id, x => ProxyDataObjectChangeState.NewOrUpdated);
                foreach (var id in Deleted.Where(clientTable.Contains))
                {
                    changes[id] = ProxyDataObjectChangeState.Deleted;
                }
                Deleted.Clear();
                return changes;
            }

            public List<TagItem> ResolveConflict(List<TagItem> conflicts)
            {
                Calls.AddRange(conflicts.Select(x => "resolve " + x.Id));
                return conflicts.Select(x => new TagItem { Id = x.Id, Name = "resolved", RowVersion = Rows[x.Id].RowVersion }).ToList();
            }

            public void Save(TagItem dataObject)
            {
                if (FailOnSave)
                {
                    throw new InvalidOperationException("server down");
                }
                Calls.Add("save " + dataObject.Id);
                var stored = Copy(dataObject);
                Store(stored);
                dataObject.RowVersion = stored.RowVersion;
            }

            public void Delete(Guid id)
            {
                Calls.Add("delete " + id);
                Rows.Remove(id);
            }

            public TagItem Get(Guid id) => Rows.TryGetValue(id, out var item) ? Copy(item) : null;

            public List<TagItem> GetAll(List<Guid> ids) => ids.Select(Get).ToList();
        }
    }
}
