using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;
using MorseCode.ITask;
using Xunit;

namespace JalneTro.Server.GlobalTranslationProvider.Tests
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
            public List<Entry> Entries { get; } = new List<Entry>
            {
                new Entry { Key = "Hello", LCID = 7, Value = "Hallo" },
                new Entry { Key = "Hello", LCID = 2055, Value = "Grüezi" },
                new Entry { Key = "Hello", LCID = 12, Value = "Bonjour" }
            };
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
            public ITask<IEnumerable<IGlobalTranslation>> GetAllGlobalTranslationsAsync() => Task.Run(() => (IEnumerable<IGlobalTranslation>)Entries).AsITask();
            public ITask<IEnumerable<IGlobalTranslation>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalTranslation>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids, IEnumerable<(string, int)> keys) => throw new NotSupportedException();
            public ITask<IEnumerable<IGlobalTranslation>> GetGlobalTranslationsAsync(string key) => throw new NotSupportedException();
        }

        private static GlobalTranslationProviderModule Initialized(Repository repository = null)
        {
            // Composed through MEF, as the host finds its server function modules.
            var module = new CompositionContainer(new AssemblyCatalog(typeof(GlobalTranslationProviderModule).Assembly)).GetExportedValues<IServerFunctionModule>().OfType<GlobalTranslationProviderModule>().Single();
            module.Initialize(repository ?? new Repository());
            return module;
        }

        [Fact]
        public void PreprocessTranslatesForUserInterfaceAndDocumentLanguage()
        {
            // UI de-CH has its own value; document fr-FR falls back to neutral French.
            var result = Initialized().Preprocess("<Label Text='{U[Hello]}' Print='{D[Hello]}' />", null, 1036, 2055);

            Assert.Equal("<Label Text='Grüezi' Print='Bonjour' />", result.Value);
        }

        [Theory]
        [InlineData("{D[Hello]}", 1033, "Hallo")]
        [InlineData("{D[Hello]}", 0, "Grüezi")]
        [InlineData("{U[Missing]}", 1033, "")]
        public void MissingLanguagesFallBackAndUnknownKeysVanish(string configuration, int documentLanguage, string expected)
        {
            Assert.Equal(expected, Initialized().Preprocess(configuration, null, documentLanguage, 2055).Value);
        }

        [Fact]
        public void NoLanguagesFallBackToTheDefaultLanguages()
        {
            Assert.Equal("Hallo Hallo", Initialized().Preprocess("{U[Hello]} {D[Hello]}", null).Value);
        }

        [Fact]
        public void DuplicateTranslationFailsLoadingAndReleasesTheLock()
        {
            var repository = new Repository();
            repository.Entries.Add(new Entry { Key = "Hello", LCID = 7, Value = "Servus" });
            var module = new GlobalTranslationProviderModule();

            Assert.Throws<ArgumentException>(() => module.Initialize(repository));
            Assert.Equal("Hallo", module.Preprocess("{U[Hello]}", null, 7, 7).Value);
        }
    }
}
