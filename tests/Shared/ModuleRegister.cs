using System;
using System.Collections.Generic;
using JalneTro.Shared.DocumentFunction;

namespace JalneTro
{
    /// <summary>
    /// The client's module register as far as the global provider modules use it: it keeps the keywords they hand in.
    /// </summary>
    internal class ModuleRegister : IDocumentFunctionModuleRegister
    {
        public List<string> TranslationProviderKeywords { get; set; }
        public List<string> ConfigurationProviderKeywords { get; set; }
        public void Initialize() { }
        public IEnumerable<IDocumentFunctionModule> GetDefaultDocumentFunctionModules(bool includeInactive = false) => throw new NotSupportedException();
        public IFunctionModule GetFunctionModule(Guid id) => throw new NotSupportedException();
        public IDocumentFunctionModule GetDocumentFunctionModule(Guid id) => throw new NotSupportedException();
        public IEnumerable<IFunctionModule> GetFunctionModules(bool includeInactive = false) => throw new NotSupportedException();
        public IEnumerable<IFunctionModule> GetGlobalFunctionModules(bool includeInactive = false) => throw new NotSupportedException();
        public IEnumerable<IDocumentFunctionModule> GetDocumentFunctionModules(bool includeInactive = false) => throw new NotSupportedException();
        public bool IsDocumentFunctionActive(Guid id) => throw new NotSupportedException();
    }
}
