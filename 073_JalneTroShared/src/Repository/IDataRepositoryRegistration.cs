/*
 * Single access point to the data repositories that a function module receives in Initialize. It
 * covers templates, document functions, profiles, snippets, settings, global configurations and
 * translations. AreRepositoriesAvailable reports whether these repositories can be used.
 */
namespace JalneTro.Shared.Repository
{
    public interface IDataRepositoryRegistration
    {
        ITemplateRepository<ITemplate, ITemplateRelation> TemplateRepository { get; }
        IDocumentFunctionRepository<IDocumentFunctionData> DocumentFunctionRepository { get; }
        IProfileRepository<IProfile> ProfileRepository { get; }
        ISnippetRepository<ISnippetData, ISnippet, ISnippetGroup> SnippetRepository { get; }
        ISettingsRepository SettingsRepository { get; }
        IGlobalConfigurationRepository<IGlobalConfiguration> GlobalConfigurations { get; }
        IGlobalTranslationRepository<IGlobalTranslation> GlobalTranslations { get; }
        bool AreRepositoriesAvailable { get; }
    }
}
