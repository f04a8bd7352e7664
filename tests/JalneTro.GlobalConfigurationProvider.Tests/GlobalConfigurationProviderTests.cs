using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;
using Microsoft.Practices.Prism.Events;
using MorseCode.ITask;
using Xunit;

namespace JalneTro.GlobalConfigurationProvider.Tests
{
    public class GlobalConfigurationProviderTests
    {
        private class Entry : IGlobalConfiguration
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        private class Repository : IDataRepositoryRegistration, IDocumentFunctionRepository<IDocumentFunctionData>, IGlobalConfigurationRepository<IGlobalConfiguration>
        {
            public List<Entry> Entries { get; } = new List<Entry> { new Entry { Key = "Zeta", Value = "z" }, new Entry { Key = "Alpha", Value = "a" } };
            public bool AreRepositoriesAvailable => true;
            public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => null;
            public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => this;
            public IProfileRepository<IProfile> ProfileRepository => null;
            public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => null;
            public ISettingsRepository SettingsRepository => null;
            public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => this;
            public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => null;
            public IEnumerable<IDocumentFunctionData> GetDocumentFunctions() => new IDocumentFunctionData[0];
            public void Save(IDocumentFunctionData documentFunction) => throw new NotSupportedException();
            public bool IsDocumentFunctionActive(Guid documentFunctionId) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalConfiguration>> GetAllGlobalConfigurationsAsync() => Task.Run(() => (IEnumerable<IGlobalConfiguration>)Entries.ToList()).AsITask();
            public ITask<IEnumerable<IGlobalConfiguration>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalConfiguration>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids, IEnumerable<string> keys) => throw new NotSupportedException();
        }

        /// <summary>The client's repository proxy, which the module register imports; these tests ask it nothing.</summary>
        private class RepositoryProxy : RealProxy
        {
            public RepositoryProxy() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg) => throw new NotSupportedException(((IMethodCallMessage)msg).MethodName);
        }

        private readonly IEventAggregator _events = new EventAggregator();
        private readonly IDocumentFunctionModuleRegister _register;
        private readonly Repository _repository = new Repository();
        private readonly IFunctionModule _module;

        public GlobalConfigurationProviderTests()
        {
            // Composed through MEF with the client's event aggregator and module register, as the client finds its modules.
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(GlobalConfigurationProviderModule).Assembly), new TypeCatalog(typeof(DocumentFunctionModuleRegister))));
            container.ComposeExportedValue(_events);
            container.ComposeExportedValue((IRepositoryProxy)new RepositoryProxy().GetTransparentProxy());
            _register = container.GetExportedValue<IDocumentFunctionModuleRegister>();
            _module = container.GetExportedValues<IFunctionModule>().Single();
            _module.Initialize(_repository);
        }

        [Fact]
        public void InitializeHandsTheSortedKeywordsToTheRegister()
        {
            Assert.Equal(new[] { "Alpha", "Zeta" }, _register.ConfigurationProviderKeywords);
        }

        [Theory]
        [InlineData(1, "Alpha|Beta|Zeta")]
        [InlineData(0, "Alpha|Zeta")]
        public void ChangedRowsRebuildTheKeywords(int changedRows, string expected)
        {
            _repository.Entries.Add(new Entry { Key = "Beta", Value = "b" });

            _events.GetEvent<ProxyDataTableChangedEvent<GlobalConfiguration, Guid>>().Publish(
                new ProxyDataTableChangedEventArgs<GlobalConfiguration, Guid>(ProxyDataTableChangeType.InsertedOrUpdated, Enumerable.Repeat(new GlobalConfiguration(), changedRows).ToList()));

            Assert.Equal(expected.Split('|'), _register.ConfigurationProviderKeywords);
            GC.KeepAlive(_module);
        }
    }
}
