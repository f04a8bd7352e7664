using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro.Core.Repository
{
    /// <summary>
    /// The function modules the program composed. On the first lookup every module is given the
    /// repository; a module without a database record becomes unavailable, which is what the list
    /// methods call inactive. Whether a document function is switched on is the repository's flag.
    /// </summary>
    [Export(typeof(IDocumentFunctionModuleRegister))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DocumentFunctionModuleRegister : IDocumentFunctionModuleRegister
    {
        private readonly IRepositoryProxy _repository;
        private readonly Lazy<IFunctionModule[]> _modules;

        /// <summary>
        /// The modules come lazily, so that they can import this register in turn.
        /// </summary>
        [ImportingConstructor]
        public DocumentFunctionModuleRegister(IRepositoryProxy repository, [ImportMany] IEnumerable<Lazy<IFunctionModule>> modules)
        {
            _repository = repository;
            _modules = new Lazy<IFunctionModule[]>(() =>
            {
                var loaded = modules.Select(x => x.Value).ToArray();
                foreach (var module in loaded)
                {
                    module.Initialize(_repository);
                }
                return loaded;
            });
        }

        public List<string> TranslationProviderKeywords { get; set; }

        public List<string> ConfigurationProviderKeywords { get; set; }

        public void Initialize()
        {
        }

        public IEnumerable<IFunctionModule> GetFunctionModules(bool includeInactive = false)
        {
            return _modules.Value.Where(x => includeInactive || x.IsAvailable);
        }

        public IEnumerable<IFunctionModule> GetGlobalFunctionModules(bool includeInactive = false)
        {
            return GetFunctionModules(includeInactive).Where(x => x.IsGlobal);
        }

        public IEnumerable<IDocumentFunctionModule> GetDocumentFunctionModules(bool includeInactive = false)
        {
            return GetFunctionModules(includeInactive).OfType<IDocumentFunctionModule>();
        }

        public IEnumerable<IDocumentFunctionModule> GetDefaultDocumentFunctionModules(bool includeInactive = false)
        {
            return GetDocumentFunctionModules(includeInactive).Where(x => x.IsDefault);
        }

        /// <summary>
        /// Null for an unknown id; inactive modules are found too.
        /// </summary>
        public IFunctionModule GetFunctionModule(Guid id)
        {
            return _modules.Value.SingleOrDefault(x => x.Id == id);
        }

        public IDocumentFunctionModule GetDocumentFunctionModule(Guid id)
        {
            return GetFunctionModule(id) as IDocumentFunctionModule;
        }

        public bool IsDocumentFunctionActive(Guid id)
        {
            return _repository.IsDocumentFunctionActive(id);
        }
    }
}
