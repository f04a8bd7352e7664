/*
 * Registry of loaded function modules. Modules can be looked up by id or listed by kind: all,
 * global, document and default. It also holds keyword lists for translation and configuration
 * providers and answers whether a given document function id is active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Modularity;

namespace JalneTro.Shared.DocumentFunction
{
    public interface IDocumentFunctionModuleRegister: IModule
    {
        IEnumerable<IDocumentFunctionModule> GetDefaultDocumentFunctionModules(bool includeInactive = false);
        /// <summary>
        /// Returns the general IFunctionModule, while GetDocumentFunctionModule returns the
        /// document function interface for an id.
        /// </summary>
        IFunctionModule GetFunctionModule(Guid id);
        IDocumentFunctionModule GetDocumentFunctionModule(Guid id);
        IEnumerable<IFunctionModule> GetFunctionModules(bool includeInactive = false);
        IEnumerable<IFunctionModule> GetGlobalFunctionModules(bool includeInactive = false);
        IEnumerable<IDocumentFunctionModule> GetDocumentFunctionModules(bool includeInactive = false);

        List<string> TranslationProviderKeywords { get; set; }
        List<string> ConfigurationProviderKeywords { get; set; }

        bool IsDocumentFunctionActive(Guid id);
    }
}
