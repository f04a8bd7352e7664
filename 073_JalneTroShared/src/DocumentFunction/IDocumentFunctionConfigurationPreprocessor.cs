/*
 * Function module that rewrites a configuration string using its own preprocessor configuration
 * and language ids. CanPreprocess tells which document function ids it handles, and both language
 * ids default to 0 when omitted.
 */
using System;
using Microsoft.Practices.Prism.Modularity;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.DocumentFunction
{
    public interface IDocumentFunctionConfigurationPreprocessor : IFunctionModule, IModule
    {
        ExecutionResult<string> Preprocess(string configurationToProcess, string preprocesserConfiguration, int documentLanguageId = 0, int uiLanguageId = 0);
        bool CanPreprocess(Guid documentFunctionId);
    }
}
