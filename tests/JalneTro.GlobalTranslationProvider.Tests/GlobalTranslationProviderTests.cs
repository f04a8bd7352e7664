using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;
using Microsoft.Practices.Prism.Events;
using MorseCode.ITask;
using Xunit;

namespace JalneTro.GlobalTranslationProvider.Tests
{
    public class GlobalTranslationProviderTests
    {
        private class Entry : IGlobalTranslation
        {
            public string Key { get; set; }
            public int LCID { get; set; }
            public string Value { get; set; }
        }

        private class Repository : IDataRepositoryRegistration, IDocumentFunctionRepository<IDocumentFunctionData>, IGlobalTranslationRepository<IGlobalTranslation>
        {
            public List<Entry> Entries { get; } = new List<Entry> { new Entry { Key = "Hello", LCID = 7, Value = "Hallo" }, new Entry { Key = "Hello", LCID = 12, Value = "Bonjour" }, new Entry { Key = "Date", LCID = 7, Value = "Datum" } };
            public bool AreRepositoriesAvailable => true;
            public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => null;
            public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => this;
            public IProfileRepository<IProfile> ProfileRepository => null;
            public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => null;
            public ISettingsRepository SettingsRepository => null;
            public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => null;
            public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => this;
            public IEnumerable<IDocumentFunctionData> GetDocumentFunctions() => new IDocumentFunctionData[0];
            public void Save(IDocumentFunctionData documentFunction) => throw new NotSupportedException();
            public bool IsDocumentFunctionActive(Guid documentFunctionId) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalTranslation>> GetAllGlobalTranslationsAsync() => Task.Run(() => (IEnumerable<IGlobalTranslation>)Entries.ToList()).AsITask();
            public ITask<IEnumerable<IGlobalTranslation>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalTranslation>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids, IEnumerable<(string, int)> keys) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalTranslation>> GetGlobalTranslationsAsync(string key) => throw new NotSupportedException();
        }

        /// <summary>The client's repository proxy, answering only the default document language (French).</summary>
        private class RepositoryProxy : RealProxy
        {
            public RepositoryProxy() : base(typeof(IRepositoryProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IRepositoryProxy.GetDefaultDocumentLanguage))
                    throw new NotSupportedException(call.MethodName);
                return new ReturnMessage(new Language { LCID = 12 }, null, 0, call.LogicalCallContext, call);
            }
        }

        private readonly IEventAggregator _events = new EventAggregator();
        private readonly IDocumentFunctionModuleRegister _register;
        private readonly Repository _repository = new Repository();
        private readonly IFunctionModule _module;

        public GlobalTranslationProviderTests()
        {
            // Composed through MEF with the client's services, as the client finds its modules. The module's type
            // alone: the assembly's WPF converter does not load under Mono.
            var container = new CompositionContainer(new TypeCatalog(typeof(GlobalTranslationProviderModule), typeof(DocumentFunctionModuleRegister)));
            container.ComposeExportedValue((IRepositoryProxy)new RepositoryProxy().GetTransparentProxy());
            container.ComposeExportedValue(_events);
            _register = container.GetExportedValue<IDocumentFunctionModuleRegister>();
            _module = container.GetExportedValues<IFunctionModule>().Single();
            _module.Initialize(_repository);
        }

        [Fact]
        public void InitializeLoadsTheDefaultDocumentLanguageAndHandsTheSortedKeywordsToTheRegister()
        {
            Assert.Equal(new[] { "Date", "Hello" }, _register.TranslationProviderKeywords);
            // English has no value, so the document placeholder falls back to the repository's default document language.
            Assert.Equal("Bonjour", ((IDocumentFunctionConfigurationPreprocessor)_module).Preprocess("{D[Hello]}", null, 1033, 7).Value);
        }

        [Theory]
        [InlineData(1, "Date|Hello|Title")]
        [InlineData(0, "Date|Hello")]
        public void ChangedRowsRebuildTheKeywords(int changedRows, string expected)
        {
            _repository.Entries.Add(new Entry { Key = "Title", LCID = 7, Value = "Titel" });

            _events.GetEvent<ProxyDataTableChangedEvent<GlobalTranslation, Guid>>().Publish(
                new ProxyDataTableChangedEventArgs<GlobalTranslation, Guid>(ProxyDataTableChangeType.InsertedOrUpdated, Enumerable.Repeat(new GlobalTranslation(), changedRows).ToList()));

            Assert.Equal(expected.Split('|'), _register.TranslationProviderKeywords);
        }

        [Fact]
        public void ExportStylesheetWritesTheColumnsTheImportReads()
        {
            // The converter's stylesheet, loaded as the converter does (the converter itself is WPF).
            var transform = new XslCompiledTransform();
            using (var xsl = typeof(GlobalTranslationProviderModule).Assembly.GetManifestResourceStream("JalneTro.GlobalTranslationProvider.Converter.OOTranslationsToCSV.xsl"))
                transform.Load(XmlReader.Create(xsl));
            var csv = new StringWriter();

            transform.Transform(XmlReader.Create(new StringReader(
                "<TranslationMap><group name='Letter'><data name='Hello'><value lcid='7'>Hallo</value><value lcid='12'>Bonjour</value><comment>Greeting</comment></data>" +
                "<data name='Date'><value lcid='12'>Date</value></data></group></TranslationMap>")), null, csv);

            Assert.Equal("group;keyword;7;12;comment\nLetter;Hello;Hallo;Bonjour;Greeting\nLetter;Date;;Date;\n", csv.ToString());
        }
    }
}
