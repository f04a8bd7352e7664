using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;
using MorseCode.ITask;
using Xunit;

namespace JalneTro.Server.GlobalConfigurationProvider.Tests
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
            public bool AreRepositoriesAvailable { get; set; } = true;
            public Entry[] Entries { get; set; }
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
            public ITask<IEnumerable<IGlobalConfiguration>> GetAllGlobalConfigurationsAsync() => Task.Run(() => (IEnumerable<IGlobalConfiguration>)Entries).AsITask();
            public ITask<IEnumerable<IGlobalConfiguration>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalConfiguration>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids, IEnumerable<string> keys) => throw new NotSupportedException();
        }

        private static GlobalConfigurationProviderModule Initialized(bool available = true)
        {
            // Composed through MEF, as the host finds its server function modules.
            var module = new CompositionContainer(new AssemblyCatalog(typeof(GlobalConfigurationProviderModule).Assembly)).GetExportedValues<IServerFunctionModule>().OfType<GlobalConfigurationProviderModule>().Single();
            module.Initialize(new Repository
            {
                AreRepositoriesAvailable = available,
                Entries = new[] { new Entry { Key = "Server", Value = "docs.example.org" }, new Entry { Key = "Empty" }, new Entry { Key = "Server", Value = "second" } }
            });
            return module;
        }

        [Fact]
        public void PreprocessReplacesGlobalKeysInAConfiguration()
        {
            var result = Initialized().Preprocess("<Configuration Url='http://{[Server]}/{[Server]}' />", null);

            Assert.Equal("<Configuration Url='http://docs.example.org/docs.example.org' />", result.Value);
        }

        [Theory]
        [InlineData(true, "{[Empty]}", "")]
        [InlineData(true, "{[Missing]}", "Missing")]
        [InlineData(false, "{[Server]}", "Server")]
        public void KeyWithoutValueIsEmptiedAndUnknownKeysKeepTheirName(bool repositoriesAvailable, string configuration, string expected)
        {
            Assert.Equal(expected, Initialized(repositoriesAvailable).Preprocess(configuration, null).Value);
        }

        [Fact]
        public void NoConfigurationGivesNoResult()
        {
            Assert.Null(Initialized().Preprocess(null, null));
        }
    }
}
