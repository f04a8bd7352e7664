using JalneTro.Shared.Repository;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// The repositories of a data source, as the document engine asks for them.
    /// </summary>
    public class DataRepositoryRegistration : IDataRepositoryRegistration
    {
        private readonly IDataRepositoryRegistration _repository;

        public DataRepositoryRegistration(IDataRepositoryRegistration repository)
        {
            _repository = repository;
        }

        public ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository => _repository.TemplateRepository;
        public IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository => _repository.DocumentFunctionRepository;
        public IProfileRepository<IProfile> ProfileRepository => _repository.ProfileRepository;
        public ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository => _repository.SnippetRepository;
        public ISettingsRepository SettingsRepository => _repository.SettingsRepository;
        public IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations => _repository.GlobalConfigurations;
        public IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations => _repository.GlobalTranslations;
        public bool AreRepositoriesAvailable => _repository.AreRepositoriesAvailable;
    }
}
