using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTroService;
using OidcProvider;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// The replacement of the web service and the sign-in service at the addresses of the client's settings
    /// (App.config), started once for the tests that share the client's one connection.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private JalneTroServer _server;

        public ServiceFixture()
        {
            TestEnvironment.Init();
            IdentityProvider = new IdentityProvider(JalneTroEnvironment.ConfigValueForAuthAuthority, JalneTroEnvironment.ConfigValueForAuthClientId, JalneTroEnvironment.ConfigValueForAuthClientSecret);
            Start();
        }

        public ServiceStore Store { get; } = new ServiceStore();

        public IdentityProvider IdentityProvider { get; }

        public void Start() => _server = new JalneTroServer(JalneTroEnvironment.ConfigValueForServiceUrl, Store, JalneTroEnvironment.ConfigValueForAuthAuthority);

        public void Stop()
        {
            _server?.Dispose();
            _server = null;
        }

        public void Dispose()
        {
            Stop();
            IdentityProvider.Dispose();
        }
    }

    [CollectionDefinition("JalneTro service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    /// <summary>
    /// The client's connection to the web service (sign-in with the client credentials) and the offline tables that
    /// sync through its Web API, each client with its own cache.
    /// </summary>
    [Collection("JalneTro service")]
    public class ConnectivityTests : IDisposable
    {
        private readonly ServiceFixture _fixture;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jt-connect-" + Guid.NewGuid().ToString("N"));
        private readonly List<ObjectFileCache> _caches = new List<ObjectFileCache>();

        public ConnectivityTests(ServiceFixture fixture)
        {
            _fixture = fixture;
            // Every test signs in anew.
            ConnectivityManager.IdentityServerLoginInfo = new IdentityServerAuthenticatorResult();
        }

        public void Dispose()
        {
            _caches.ForEach(c => c.Dispose());
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>A client's offline data in a cache folder of its own; the same name gives the same cache.</summary>
        private ProxyDataSet Client(string name)
        {
            var cache = new ObjectFileCache(Path.Combine(_folder, name), false);
            _caches.Add(cache);
            var dataSet = new ProxyDataSet(cache, null);
            dataSet.Load();
            return dataSet;
        }

        /// <summary>As the client's sync does: connect, then synchronize all tables.</summary>
        private static void Sync(ProxyDataSet client)
        {
            Assert.True(ConnectivityManager.Connect());
            Assert.True(client.Synchronize());
        }

        [Fact]
        public void ConnectSignsInAndFindsTheWebApi()
        {
            Assert.True(ConnectivityManager.Connect());

            Assert.Equal(ConnectionState.ConnectedAndAuthenticated, ConnectivityManager.ConnectionState);
            Assert.False(string.IsNullOrEmpty(ConnectivityManager.IdentityServerLoginInfo.AccessToken));
            Assert.Equal(_fixture.Store.DatasourceId, ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource());
            Assert.True(ConnectivityManager.IsInTrialMode);
            Assert.True(WebApiAdapter.IsAvailable());
        }

        [Fact]
        public void AWrongSecretEndsNotAuthenticated()
        {
            _fixture.IdentityProvider.ClientSecret = "renewed by the administrator";
            try
            {
                Assert.False(ConnectivityManager.Connect());
                Assert.Equal(ConnectionState.NotAuthenticated, ConnectivityManager.ConnectionState);
            }
            finally
            {
                _fixture.IdentityProvider.ClientSecret = JalneTroEnvironment.ConfigValueForAuthClientSecret;
            }
        }

        [Fact]
        public void AServiceThatIsDownLeavesTheClientOfflineWithItsCache()
        {
            var client = Client("offline");
            var setting = new GlobalConfiguration { Id = Guid.NewGuid(), Key = "OfflineKey", Value = "kept" };
            client.GlobalConfigurations.InsertOrUpdate(setting);
            Sync(client);

            _fixture.Stop();
            try
            {
                Assert.False(ConnectivityManager.Connect());
                Assert.Equal(ConnectionState.OffLine, ConnectivityManager.ConnectionState);
                Assert.Equal("kept", Client("offline").GlobalConfigurations.Get(setting.Id).Value);
            }
            finally
            {
                _fixture.Start();
            }
        }

        [Fact]
        public void GlobalConfigurationAndTranslationsSyncThroughTheWebApi()
        {
            var admin = Client("admin");
            var user = Client("user");
            var setting = new GlobalConfiguration { Id = Guid.NewGuid(), Key = "Company", Value = "Muster AG" };
            var translation = new GlobalTranslation { Id = Guid.NewGuid(), Key = "Greeting", LCID = 1031, Value = "Grüezi" };
            admin.GlobalConfigurations.InsertOrUpdate(setting);
            admin.GlobalTranslations.InsertOrUpdate(translation);
            Sync(admin);
            Sync(user);

            Assert.Equal("Muster AG", user.GlobalConfigurations.GetViaIndex("Key", "Company").Single().Value);
            Assert.Equal("Grüezi", user.GlobalTranslations.GetViaIndex("KeyLCID", ("Greeting", 1031)).Single().Value);

            admin.GlobalConfigurations.InsertOrUpdate(new GlobalConfiguration { Id = setting.Id, Key = "Company", Value = "Muster GmbH" });
            admin.GlobalTranslations.Delete(translation.Id);
            Sync(admin);
            Sync(user);

            Assert.Equal("Muster GmbH", user.GlobalConfigurations.Get(setting.Id).Value);
            Assert.Null(user.GlobalTranslations.Get(translation.Id));
            Assert.Null(_fixture.Store.GlobalTranslations.Get(translation.Id));
        }

        [Fact]
        public void SnippetsSyncThroughTheWebApi()
        {
            var admin = Client("snippet-admin");
            var user = Client("snippet-user");
            var group = new SnippetGroup { Id = Guid.NewGuid(), Usage = "Word" };
            var snippet = new Snippet { Id = Guid.NewGuid(), SnippetId = Guid.NewGuid(), SnippetGroupId = group.Id, AutoTextName = "Closing" };
            var data = new SnippetData { Id = Guid.NewGuid(), SnippetId = snippet.Id, LCID = 1031, Type = "Text", BlobContentType = "text/plain", BlobEncoding = "utf-8" };
            data.Blob = new BlobReferenceChunk(data.Id.ToString()) { Content = new byte[] { 1, 2, 3 } };
            admin.SnippetGroups.InsertOrUpdate(group);
            admin.Snippets.InsertOrUpdate(snippet);
            admin.SnippetDatas.InsertOrUpdate(data);
            Sync(admin);
            Sync(user);

            Assert.Equal("Word", user.SnippetGroups.Get(group.Id).Usage);
            Assert.Equal("Closing", user.Snippets.Get(snippet.Id).AutoTextName);
            Assert.Equal(new byte[] { 1, 2, 3 }, user.SnippetDatas.GetViaIndex("SnippetId", snippet.Id).Single().Blob.Content);

            data.Blob = new BlobReferenceChunk(data.Id.ToString()) { Content = new byte[] { 4, 5 } };
            admin.SnippetDatas.InsertOrUpdate(data);
            Sync(admin);
            Sync(user);

            Assert.Equal(new byte[] { 4, 5 }, user.SnippetDatas.Get(data.Id).Blob.Content);

            admin.SnippetDatas.Delete(data.Id);
            admin.Snippets.Delete(snippet.Id);
            Sync(admin);
            Sync(user);

            Assert.Null(user.Snippets.Get(snippet.Id));
            Assert.Null(user.SnippetDatas.Get(data.Id));
            Assert.NotNull(user.SnippetGroups.Get(group.Id));
        }
    }
}
