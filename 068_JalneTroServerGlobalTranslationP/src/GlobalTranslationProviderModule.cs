using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using JalneTro.DocumentEngine.Documents;
using JalneTro.Server.GlobalTranslationProvider.Resources;
using JalneTro.Shared;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;

using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace JalneTro.Server.GlobalTranslationProvider
{
	/// <summary>
	/// A document function module that globally provides translation support for the entire html.
	/// </summary>
	[ModuleExport("Server.GlobalTranslationProvider", typeof(IServerFunctionModule))]
	[Export(typeof(IServerFunctionModule))]
	public class GlobalTranslationProviderModule : BaseFunctionModule, IDocumentFunctionConfigurationPreprocessor, IServerFunctionModule
	{
		protected const string ModuleName = "GlobalTranslationProvider";

		protected const int DefaultUiLanguage = 7;

		protected int DefaultDocumentLanguage = 7;

		protected readonly ReaderWriterLockSlim TranslationMapLock = new ReaderWriterLockSlim();

		protected Dictionary<string, Dictionary<int, string>> TranslationMap = new Dictionary<string, Dictionary<int, string>>();

		protected readonly Regex replacementRegex = new Regex(@"\{(?<type>U|D)\[(?<value>.+?)\]\}", RegexOptions.Compiled);

		/// <summary>
		/// The module GUID.
		/// </summary>
		public override Guid Id => KnownDocumentFunctions.GlobalTranslationProviderModuleId;

		/// <summary>
		/// Our internal module name.
		/// </summary>
		public override string Name => ModuleName;

		/// <summary>
		/// Signifies whether the module should be available globally throughout the EvtevoEditor.
		/// </summary>
		public override bool ShowAsGlobalFunctionInEditor => true;

		public override int FontAwesomeIcon => 0xF1AB;

		#region Implement BaseModule

		/// <summary>
		/// Gets the name of the module.
		/// </summary>
		/// <value>The name of the module.</value>
		public override string DisplayName =>
			Resources.Resources.DisplayName;

		/// <summary>
		/// A short description of this module.
		/// </summary>
		public override string Description =>
			Resources.Resources.Description;

		/// <summary>
		/// All available metatemplates
		/// </summary>
		public override Guid[] MetaTemplateIds => MetaTemplateDirectory.Instance.AllMetaTemplateIds.ToArray();

		/// <summary>
		/// Module version.
		/// </summary>
		public override string Version => "1.0";

		/// <summary>
		/// The higher this number the higher the priority.
		/// </summary>
		/// <value>The priority.</value>
		public override int Priority => 99;

		/// <summary>
		/// Determines, whether a module can be parameterized.
		/// </summary>
		public override bool EditableConfiguration => false;

		/// <summary>
		/// Signifies whether the function should be visible in the windows client admin panel list as available functions.
		/// </summary>
		public override bool IsVisibleInWindowsClientAdminList => false;

		/// <summary>
		/// Is being called once all resources are ready.
		/// </summary>
		/// <param name="repository"> The repository. </param>
		public override void Initialize(IDataRepositoryRegistration repository)
		{
			base.Initialize(repository);

			// Translations are loaded only when repositories are available. Otherwise the map
			// stays empty, and every placeholder resolves to an empty string.
			if (repository.AreRepositoriesAvailable)
			{
				this.InitializeTranslations();
			}
		}

		#endregion

		protected virtual void InitializeTranslations()
		{
			this.InitializeTranslations(this.DefaultDocumentLanguage);
		}

		protected void InitializeTranslations(int defaultDocumentLcid)
		{
			this.DefaultDocumentLanguage = defaultDocumentLcid;
			// An LCID of zero or less is not accepted as a default, and 7 is used in its place.
			if (this.DefaultDocumentLanguage <= 0)
			{
				this.DefaultDocumentLanguage = 7;
			}

			// The whole rebuild happens under the write lock, so readers never see a map that is
			// only partly loaded.
			using (this.TranslationMapLock.AcquireWriteLock())
			{
				this.TranslationMap.Clear();
				Trace.WriteLine("GlobalTranslationProviderModule: Start loading translation map");
				// The repository call is blocking, and it is made while the write lock is held.
				// All Preprocess calls wait until loading has finished.
				foreach (var translation in AsyncHelpersITask.RunSync(() => this.Repository.GlobalTranslations.GetAllGlobalTranslationsAsync()))
				{
					Dictionary<int, string> lcidToValueMap;
					if (!this.TranslationMap.TryGetValue(translation.Key, out lcidToValueMap))
					{
						lcidToValueMap = new Dictionary<int, string>();
						this.TranslationMap.Add(translation.Key, lcidToValueMap);
					}

					// Dictionary.Add throws if the repository returns two rows with the same key
					// and LCID. The map is left partly filled, and the lock is released when the
					// using block ends.
					lcidToValueMap.Add(translation.LCID, translation.Value);
				}
			}
		}

		/// <summary>
		/// Performs pre-processing on the configuration from a <see cref="DocumentFunctionConfigurationInstance" /> for
		/// a certain document language and ui language.
		/// </summary>
		/// <param name="configurationToProcess">The configuration to process.</param>
		/// <param name="preprocesserConfiguration">The preprocesser configuration.</param>
		/// <param name="documentLanguageId">Id of the document language.</param>
		/// <param name="uiLanguageId">Id of the UI language.</param>
		/// <returns>ExecutionResult.</returns>
		public ExecutionResult<string> Preprocess(
			string configurationToProcess,
			string preprocesserConfiguration,
			int documentLanguageId = 0,
			int uiLanguageId = 0)
		{
			// A document language of zero or less falls back to the UI language, and a UI language
			// of zero or less to the default languages.
			var documentLanguage = documentLanguageId > 0 ? documentLanguageId : (uiLanguageId > 0 ? uiLanguageId : this.DefaultDocumentLanguage);
			// GetCultureInfo throws for an LCID it does not know. That exception leaves Preprocess
			// before any replacement is done.
			var documentCulture = CultureInfo.GetCultureInfo(documentLanguage);
			// The fallback goes up only one level. A specific culture uses its parent LCID, and a
			// neutral culture stays as it is.
			var neutralDocumentLanguage = documentCulture.IsNeutralCulture ? documentCulture.LCID : documentCulture.Parent.LCID;
			var uiLanguage = uiLanguageId > 0 ? uiLanguageId : DefaultUiLanguage;
			var uiCulture = CultureInfo.GetCultureInfo(uiLanguage);
			var neutralUiLanguage = uiCulture.IsNeutralCulture ? uiCulture.LCID : uiCulture.Parent.LCID;

			var result = configurationToProcess;

			// The read lock keeps InitializeTranslations from clearing and refilling the map while
			// a replacement is running. Several Preprocess calls can still run at the same time.
			using (this.TranslationMapLock.AcquireReadLock())
			{
				// Every {U[key]} or {D[key]} placeholder is replaced, and a key that is not in the
				// map becomes an empty string rather than staying as literal text. Keys match
				// lazily up to the first "]".
				result = this.replacementRegex.Replace(
					result,
					delegate(Match match)
					{
						string translation = "";
						string type = match.Groups["type"].Value;
						string translationKey = match.Groups["value"].Value;
						Dictionary<int, string> translations;
						if (this.TranslationMap.TryGetValue(translationKey, out translations))
						{
							if (type == "U")
							{
								// Lookup order for UI placeholders: exact UI LCID, then its
								// neutral parent, then DefaultUiLanguage. If none of them has a
								// value, the placeholder is removed.
								if (!translations.TryGetValue(uiLanguage, out translation) 
										&& !translations.TryGetValue(neutralUiLanguage, out translation) 
										&& !translations.TryGetValue(DefaultUiLanguage, out translation))
								{
									translation = "";
								}
							}
							else if (type == "D")
							{
								// Document placeholders use the same chain, but the last fallback
								// is DefaultDocumentLanguage, which can be set when the
								// translations are loaded.
								if (!translations.TryGetValue(documentLanguage, out translation)
										&& !translations.TryGetValue(neutralDocumentLanguage, out translation)
										&& !translations.TryGetValue(this.DefaultDocumentLanguage, out translation))
								{
									translation = "";
								}
							}
							else
							{
								throw new NotSupportedException();
							}
						}

						return translation;
					});
			}

			return ExecutionResult.OK(result);
		}

		/// <summary>
		/// Determines whether this instance can preprocess the specified document function.
		/// </summary>
		/// <param name="documentFunctionId">The document function Id.</param>
		/// <returns>Can preprocess module.</returns>
		public bool CanPreprocess(Guid documentFunctionId)
		{
			// This preprocessor applies to every document function.
			return true;
		}
	}
}
