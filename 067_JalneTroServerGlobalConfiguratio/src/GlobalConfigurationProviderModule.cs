/*
 * Loads global configuration key/value pairs from the repository into an in-memory keyword map and
 * replaces `{[key]}` placeholders in configuration strings with the mapped values. Initialize
 * fills the map, but only when repositories are available; until then the map is empty. A
 * reader-writer lock guards the map: loading swaps in a new dictionary under the write lock, while
 * lookups and preprocessing read under the read lock. Placeholders whose key has no entry are
 * replaced by the bare key text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using JalneTro.DocumentEngine.Documents;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Repository;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace JalneTro.Server.GlobalConfigurationProvider
{
    [ModuleExport("Server.GlobalConfigurationProvider", typeof(IServerFunctionModule))]
    [Export(typeof (IServerFunctionModule))]
    public class GlobalConfigurationProviderModule : BaseFunctionModule, IDocumentFunctionConfigurationPreprocessor, IServerFunctionModule
    {
        /// <summary>
        /// Guards every read of KeywordMap and the reassignment of KeywordMap, so readers never see
        /// the map being swapped.
        /// </summary>
        protected readonly ReaderWriterLockSlim KeywordMapLock = new ReaderWriterLockSlim();

        protected IDictionary<string, string> KeywordMap = new Dictionary<string, string>();

        /// <summary>
        /// The lazy `.+?` stops at the first `]}`, so "{[a]}x{[b]}" yields two matches "a" and "b";
        /// "{[]}" does not match because at least one character is required.
        /// </summary>
        protected readonly Regex ReplacementRegex = new Regex(@"\{\[(?<id>.+?)\]\}");
        protected const string ModuleName = "GlobalConfigurationProvider";

        public override Guid Id => KnownDocumentFunctions.GlobalConfigurationProviderModuleId;

        public override string Name => ModuleName;
        
        public override string DisplayName => Resources.Resources.DisplayName;

        public override string Description => Resources.Resources.Description;

        /// <summary>
        /// Reports every meta template id in the directory, so the module applies to all templates.
        /// </summary>
        public override Guid[] MetaTemplateIds => MetaTemplateDirectory.Instance.AllMetaTemplateIds.ToArray();

        public override int FontAwesomeIcon => 0xF292;

        public override bool ShowAsGlobalFunctionInEditor => true;

        public override string Version => "1.0";

        public override bool EditableConfiguration => false;

        public override bool IsVisibleInWindowsClientAdminList => false;

        public override void Initialize(IDataRepositoryRegistration repository)
        {
            base.Initialize(repository);
            // When repositories are unavailable the map stays empty, and Preprocess then replaces
            // each placeholder with its key text.
            if(repository.AreRepositoriesAvailable)
                InitializeKeywords();
        }

        public string GetKeywordValue(string key)
        {
            using (KeywordMapLock.AcquireReadLock())
            {
                string retVal = null;
                // Returns null for an absent key because TryGetValue resets retVal.
                KeywordMap.TryGetValue(key, out retVal);
                return retVal;
            }
        }

        protected virtual void InitializeKeywords()
        {
            // RunSync blocks while the write lock is held, so readers wait until the full fetch
            // finishes.
            using (KeywordMapLock.AcquireWriteLock())
            KeywordMap = AsyncHelpersITask
                .RunSync(() => Repository.GlobalConfigurations.GetAllGlobalConfigurationsAsync())
                .ToDictionaryIgnoreDuplicates(g => g.Key, g => g.Value);
        }

        /// <summary>
        /// Preprocesses the specified configuration
        /// </summary>
        /// <param name="configurationToProcess">The configuration to process.</param>
        /// <param name="preprocesserConfiguration">The preprocesser configuration.</param>
        /// <returns>ExecutionResult.</returns>
        public ExecutionResult<string> Preprocess(string configurationToProcess, string preprocesserConfiguration, int documentLanguageId = 0, int uiLanguageId = 0)
        {
            // Null input yields a null result, not an ExecutionResult, so callers must check for
            // null.
            if (configurationToProcess == null)
                return null;

            string retVal = configurationToProcess;
            using (KeywordMapLock.AcquireReadLock())
            {
                // With map {"Host":"srv1"}, "url={[Host]}/{[Port]}" becomes "url=srv1/Port".
                retVal = ReplacementRegex.Replace(retVal, match =>
                {
                    string val;
                    if (!KeywordMap.TryGetValue(match.Groups["id"].Value, out val))
                        val = match.Groups["id"].Value;
                    return val;
                });
            }

            return ExecutionResult.OK(retVal);
        }

        /// <summary>
        /// Determines whether the specified document function identifier can preprocess.
        /// </summary>
        /// <param name="documentFunctionId">The document function identifier.</param>
        /// <returns><c>true</c> if this instance can preprocess the specified document function identifier; otherwise, <c>false</c>.</returns>
        public bool CanPreprocess(Guid documentFunctionId)
        {
            // Accepts every document function id, so this preprocessor runs for all functions.
            return true;
        }
    }
}
