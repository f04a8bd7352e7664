using JalneTro.Shared.Repository;

namespace JalneTro.Core.Repository
{
	public partial class RepositoryProxy : IRepositoryProxy, IDataRepositoryRegistration, JalneTro.Shared.Repository.ITemplateRepository<JalneTro.Core.JalneTroService.Template, JalneTro.Core.JalneTroService.TemplateRelation>, JalneTro.Shared.Repository.IDocumentFunctionRepository<JalneTro.Core.JalneTroService.DocumentFunction>, JalneTro.Shared.Repository.IProfileRepository<JalneTro.Core.JalneTroService.Profile>, JalneTro.Shared.Repository.ISnippetRepository<JalneTro.Core.JalneTroService.SnippetData, JalneTro.Core.JalneTroService.Snippet, JalneTro.Core.JalneTroService.SnippetGroup>, JalneTro.Shared.Repository.ISettingsRepository, JalneTro.Shared.Repository.IGlobalConfigurationRepository<JalneTro.Core.JalneTroService.GlobalConfiguration>, JalneTro.Shared.Repository.IGlobalTranslationRepository<JalneTro.Core.JalneTroService.GlobalTranslation>, System.IDisposable
	{
	}
}
