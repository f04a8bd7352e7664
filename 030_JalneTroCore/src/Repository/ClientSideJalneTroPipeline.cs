using System;
using Microsoft.Practices.ServiceLocation;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// The template pipeline of the client: templates, their content and the meta-template policy
    /// come from the local repository, the document functions from the loaded modules.
    /// </summary>
    public class ClientSideJalneTroPipeline : JalneTroPipelineHelper
    {
        private readonly IRepositoryProxy _repository;

        public ClientSideJalneTroPipeline(IRepositoryProxy repository)
            : base(ModuleRegister.GetFunctionModules())
        {
            _repository = repository;
        }

        private static IDocumentFunctionModuleRegister ModuleRegister => ServiceLocator.Current.GetInstance<IDocumentFunctionModuleRegister>();

        public override string GetMetaTemplateIdFor(Guid internalTemplateId)
        {
            return _repository.GetTemplate(TemplateIds.Internal(internalTemplateId), CreationMode.Specific)?.MetaTemplateId.ToString();
        }

        /// <summary>
        /// The template's document; the id is the internal template id.
        /// </summary>
        public override byte[] LoadTemplateContent(string id)
        {
            return _repository.GetTemplateData(Guid.Parse(id), BlobTypeEnum.Document);
        }

        /// <summary>
        /// Disabled by the meta-template policy the server sent with the settings.
        /// </summary>
        public override bool IsMetaTemplateDisabled(Guid id)
        {
            return MetaTemplateDirectory.IsDisabledViaPolicy(id, _repository.CacheGet<string>(MetaTemplateDirectory.MetaTemplatePolicySettingsKey));
        }

        public override bool IsDfActive(string dfId)
        {
            return Guid.TryParse(dfId, out var id) && ModuleRegister.IsDocumentFunctionActive(id);
        }

        public override ITemplate LoadTemplate(TemplateIds templateId, CreationMode mode)
        {
            return _repository.GetTemplate(templateId, mode);
        }

        /// <summary>
        /// The chain's services get the local repository too, which the legacy steps read.
        /// </summary>
        public override CreationContext GetLegacyServices(TemplateTree templateTree, CreationChain chain, JalneTroConnect connect, IDocumentFunctionArgs documentFunctionArgs)
        {
            var services = base.GetLegacyServices(templateTree, chain, connect, documentFunctionArgs);
            services.AddService<IDataRepositoryRegistration>(_repository);
            return services;
        }
    }
}
