using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Microsoft.Practices.Prism.Events;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Repository.ServiceAdapter;
using JalneTro.Shared.Enum;
using JalneTroService;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// The client's offline tables synchronized with the replacement of the web service (its WCF services and Web API),
    /// which the administration fills through the services' own calls. The repository's sync runs on these tables after
    /// ConnectivityManager.Connect; the repository itself reads settings of a WPF type and does not run under Mono.
    /// </summary>
    [Collection("JalneTro service")]
    public class ServiceSyncTests : IDisposable
    {
        private readonly ServiceFixture _fixture;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-sync-" + Guid.NewGuid().ToString("N"));
        private readonly List<ObjectFileCache> _caches = new List<ObjectFileCache>();
        private readonly TemplateGroup _group = new TemplateGroup { Id = Guid.NewGuid(), LocalizedText = { new TemplateLocalize { Lcid = 2055, Name = "Letters" } } };
        private readonly Template _template;

        public ServiceSyncTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            ConnectivityManager.IdentityServerLoginInfo = new IdentityServerAuthenticatorResult();
            _template = NewTemplate("Letter");
        }

        public void Dispose()
        {
            _caches.ForEach(c => c.Dispose());
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private ServiceStore Store => _fixture.Store;

        private Template NewTemplate(string name)
        {
            return new Template
            {
                Id = Guid.NewGuid(), TemplateId = Guid.NewGuid(), TemplateGroup_Id = _group.Id, IsPublished = true, SupportedLanguages = { 2055 },
                LocalizedText = { new TemplateLocalize { Lcid = 2055, Name = name } }
            };
        }

        private static string NameOf(Template template) => template?.LocalizedText.Single().Name;

        /// <summary>A call of the administration, through the client's own proxy of the service.</summary>
        private static void Admin<TClient>(Action<TClient> call) where TClient : class, IDisposable, ICommunicationObject
        {
            using (var adapter = new ProxyServiceAdapter<TClient>(true))
                call(adapter.Client);
        }

        private void PublishGroupAndTemplate()
        {
            Admin<TemplateWebServiceClient>(c =>
            {
                c.SaveTemplateGroup(_group);
                c.SaveTemplate(_template);
            });
        }

        /// <summary>A client's offline tables in a cache folder of its own; the same name opens the same cache.</summary>
        private ProxyDataSet Client(string name, IEventAggregator events = null)
        {
            var cache = new ObjectFileCache(Path.Combine(_folder, name), false);
            _caches.Add(cache);
            var dataSet = new ProxyDataSet(cache, events);
            dataSet.Load();
            return dataSet;
        }

        /// <summary>As the repository's sync does: connect, then synchronize all tables.</summary>
        private static void Sync(ProxyDataSet client)
        {
            Assert.True(ConnectivityManager.Connect());
            Assert.True(client.Synchronize());
        }

        [Fact]
        public void FirstSyncFillsTheTablesAndTheFileCache()
        {
            var unit = new OrganizationUnit { Id = Guid.NewGuid(), Title = "Finance" };
            var user = new User { Id = Guid.NewGuid(), LoginName = "hmuster", Title = "Hans Muster", SID = "S-1-5-21-7", IsPrimary = true, OuId = unit.Id };
            var profile = new Profile { Id = Guid.NewGuid(), UserId = user.Id, Title = "Hans Muster, Finance", OrganizationUnitId = unit.Id };
            var function = new DocumentFunction { Id = Guid.NewGuid(), Name = "Toolbox", IsActive = true };
            var language = new Language { Id = Guid.NewGuid(), LCID = 2055, IsDocumentLanguage = true, IsUserLanguage = true, IsDefaultDocumentLanguage = true };
            Store.Languages.Save(language);
            Admin<OrganizationWebServiceClient>(c =>
            {
                c.SaveOrganizationUnit(unit);
                c.SaveUser(user);
                c.SaveProfile(profile);
            });
            Admin<SettingWebServiceClient>(c => c.SaveDocumentFunction(function));
            PublishGroupAndTemplate();

            var client = Client("first");
            Sync(client);

            Assert.True(client.User.Get(user.Id).IsPrimary);
            Assert.Equal("Hans Muster, Finance", client.Profiles.Get(profile.Id).Title);
            Assert.Equal("Finance", client.OrganizationUnits.Get(unit.Id).Title);
            Assert.Equal("Letters", client.TemplateGroups.Get(_group.Id).GetName());
            Assert.Equal("Letter", NameOf(client.Templates.GetViaIndex("TemplateId", _template.TemplateId).Single()));
            Assert.True(client.DocumentFunctions.Get(function.Id).IsActive);
            Assert.Equal(2055, client.Languages.Get(language.Id).LCID);

            _caches.Single().Dispose();
            var cached = Client("first");
            Assert.Equal("Letter", NameOf(cached.Templates.Get(_template.Id)));
            Assert.NotNull(cached.User.Get(user.Id));
            Assert.NotNull(cached.Profiles.Get(profile.Id));
            Assert.NotNull(cached.TemplateGroups.Get(_group.Id));
        }

        [Fact]
        public void SecondSyncBringsOnlyWhatChangedOnTheServer()
        {
            var other = NewTemplate("Memo");
            PublishGroupAndTemplate();
            Admin<TemplateWebServiceClient>(c => c.SaveTemplate(other));
            var events = new EventAggregator();
            var client = Client("second", events);
            Sync(client);
            var taken = new List<string>();
            events.GetEvent<ProxyDataTableChangedEvent<Template, Guid>>().Subscribe(e => taken.AddRange(e.GetDataObjects().Select(t => e.ChangeType + " " + t.Id)));

            other.LocalizedText.Single().Name = "Memo 2";
            Admin<TemplateWebServiceClient>(c =>
            {
                c.SaveTemplate(other);
                c.DeleteTemplate(_template.Id);
            });
            Sync(client);

            Assert.Equal(new[] { ProxyDataTableChangeType.InsertedOrUpdated + " " + other.Id, ProxyDataTableChangeType.Deleted + " " + _template.Id }, taken);
            Assert.Equal("Memo 2", NameOf(client.Templates.Get(other.Id)));
            Assert.Null(client.Templates.Get(_template.Id));
        }

        [Fact]
        public void ATemplateSavedOnTheClientIsSavedToTheServerAndReachesTheOthers()
        {
            PublishGroupAndTemplate();
            var author = Client("author");
            var reader = Client("reader");
            Sync(author);
            Sync(reader);

            var revised = author.Templates.Get(_template.Id);
            revised.LocalizedText.Single().Name = "Letter, revised";
            author.Templates.InsertOrUpdate(revised);
            author.LogEntries.InsertOrUpdate(new LogEntry { Id = Guid.NewGuid(), ObjectId = _template.Id, Action = "Update" });
            Sync(author);
            Sync(reader);

            Assert.Equal("Letter, revised", NameOf(Store.Templates.Get(_template.Id)));
            Assert.Contains(Store.LogEntries, e => e.ObjectId == _template.Id);
            Assert.Equal("Letter, revised", NameOf(reader.Templates.Get(_template.Id)));
            Assert.Equal(0, author.Templates.QueryPendingChanges());
        }

        /// <summary>The proxy's conflict rules for a template the client and the server changed since the last sync.</summary>
        [Theory]
        [InlineData(false, false, "Letter, server")]
        [InlineData(false, true, null)]
        [InlineData(true, false, "Letter, server")]
        public void AConflictFollowsTheProxysRules(bool deletedOnClient, bool deletedOnServer, string expected)
        {
            PublishGroupAndTemplate();
            var client = Client("conflict");
            Sync(client);

            if (deletedOnClient)
            {
                client.Templates.Delete(_template.Id);
            }
            else
            {
                var mine = client.Templates.Get(_template.Id);
                mine.LocalizedText.Single().Name = "Letter, client";
                client.Templates.InsertOrUpdate(mine);
            }
            var theirs = NewTemplate("Letter, server");
            theirs.Id = _template.Id;
            Admin<TemplateWebServiceClient>(c =>
            {
                if (deletedOnServer)
                    c.DeleteTemplate(_template.Id);
                else
                    c.SaveTemplate(theirs);
            });
            Sync(client);

            Assert.Equal(expected, NameOf(client.Templates.Get(_template.Id)));
            Assert.Equal(expected, NameOf(Store.Templates.Get(_template.Id)));
        }

        [Fact]
        public void TemplateDocumentsAndBlobsAreUploadedAndDownloaded()
        {
            PublishGroupAndTemplate();
            var author = Client("doc-author");
            var reader = Client("doc-reader");
            Sync(author);
            var document = new TemplateDocument { Id = Guid.NewGuid(), TemplateId = _template.Id, Type = BlobTypeEnum.Document, ContentType = ".docx" };
            document.Document = new BlobReferenceChunk(document.Id.ToString()) { Content = new byte[] { 0x50, 0x4b, 3, 4, 42 } };
            var blob = new Blob { Id = Guid.NewGuid(), ContentType = "image/png", Content = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray() };
            author.TemplateDocuments.InsertOrUpdate(document);
            author.Blobs.InsertOrUpdate(blob);

            Sync(author);
            Sync(reader);

            Assert.Equal(document.Document.Content, Store.TemplateDocuments.Get(document.Id).Document.Content);
            Assert.Equal(document.Document.Content, reader.TemplateDocuments.GetViaIndex("TemplateId", _template.Id).Single().Document.Content);
            Assert.Equal(blob.Content, Store.Blobs.Get(blob.Id).Content);
            Assert.Equal(blob.Content, reader.Blobs.Get(blob.Id).Content);
        }

        [Fact]
        public void ADocumentFunctionIsDownloadedIntoTheModuleFolder()
        {
            var function = new DocumentFunction { Id = Guid.NewGuid(), Name = "Letterhead", IsActive = true };
            var module = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            Admin<SettingWebServiceClient>(c => c.SaveDocumentFunction(function));
            Store.DocumentFunctionFiles[function.Id] = new KeyValuePair<string, byte[]>("JalneTro.DocumentFunction.Letterhead.dll", module);

            Admin<SettingWebServiceClient>(c =>
            {
                var fileName = c.DownloadDocumentFunction(function.Id, out var length, out var stream);
                Assert.Equal(module.Length, length);
                JalneTroEnvironment.Init();
                using (var file = File.Create(Path.Combine(JalneTroEnvironment.ModuleDir, fileName)))
                    stream.CopyTo(file);
            });

            Assert.Equal(module, File.ReadAllBytes(Path.Combine(JalneTroEnvironment.ModuleDir, "JalneTro.DocumentFunction.Letterhead.dll")));
            Assert.Throws<FaultException>(() => Admin<SettingWebServiceClient>(c => c.DownloadDocumentFunction(Guid.NewGuid(), out _, out _)));
        }
    }
}
