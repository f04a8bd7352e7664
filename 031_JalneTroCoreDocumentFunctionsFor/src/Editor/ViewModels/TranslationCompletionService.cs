/*
 * Keeps a sorted in-memory index of all global translations for auto-completion and lookup, and
 * describes the document and user-interface languages along with the current choice of each. The
 * index is loaded synchronously at construction and then patched from repository change events
 * under a reader-writer lock, after which CompletionDataChanged lets each TranslatableText refresh
 * its shown text. Searches and GetCurrent read under the same lock, while GetData queries the
 * repository instead of the index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MorseCode.ITask;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.Core.Settings;
using JalneTro.Shared;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Repository;
using JalneTro.UI.Components.Infrastructure;
using Microsoft.Practices.Prism.Events;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class TranslationCompletionService
	{
		public event Action CompletionDataChanged;

		private readonly ReaderWriterLockSlim _dictionaryLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		private readonly SortedDictionary<string, TranslationCompletionData> _translationCompletions;
		private readonly IRepositoryProxy _repositoryProxy;
		private readonly IEventAggregator _eventAggregator;

		public TranslationCompletionService(IRepositoryProxy repositoryProxy, IEventAggregator eventAggregator)
		{
			CompletionCommand = new UiCommand<AutoCompletionQueryArgs>(Execute);
			_repositoryProxy = repositoryProxy;
			_eventAggregator = eventAggregator;
			_translationCompletions = LoadCompletions();

			var defaultDocLayoutLcid = _repositoryProxy.GetDefaultDocumentLanguage().LCID;
			var defaultUILayoutLcid = _repositoryProxy.GetDefaultUiLanguage().LCID;

			var currentDocLayoutLcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId;
			// A stored document language id of 0 means none was chosen, so the repository default
			// is used.
			currentDocLayoutLcid = currentDocLayoutLcid == 0 ? defaultDocLayoutLcid : currentDocLayoutLcid;

			var currentUILayoutLcid = _repositoryProxy.GetUILanguage().LCID;

			var docLanguages = new List<LanguageInfo>();
			var uiLanguages = new List<LanguageInfo>();
			// Languages are grouped by their parent culture's LCID, and when a group holds more
			// than one language, each shows its full display name instead of the parent's.
			foreach (var languageGroup in _repositoryProxy.Languages.GroupBy(l => new CultureInfo(l.LCID).Parent?.LCID ?? l.LCID))
			{
				var showFullName = languageGroup.Count() > 1;

				foreach (var language in languageGroup)
				{
					if (language.IsDocumentLanguage)
					{
						var info = new LanguageInfo(language.LCID, defaultDocLayoutLcid, language.LCID == currentDocLayoutLcid, showFullName);
						docLanguages.Add(info);
						if (info.IsCurrent)
							CurrentDocLang = info;
					}

					if (language.IsUserLanguage)
					{
						var info = new LanguageInfo(language.LCID, defaultUILayoutLcid, language.LCID == currentUILayoutLcid, showFullName);
						uiLanguages.Add(info);
						if (info.IsCurrent)
							CurrentUiLang = info;
					}
				}
			}

			// Maps every current, default and neutral LCID seen to its culture name, and the
			// change handler uses it to turn an entry's LCID into a language name.
			LanguageNames = docLanguages.Concat(uiLanguages)
				.SelectMany(l => new[] {(l.CurrentLangLcid, l.CurrentLang), (l.DefaultLangLcid, l.DefaultLang), (l.NeutralLangLcid, l.NeutralLang)})
				.Distinct()
				.ToDictionary(v => v.Item1, v => v.Item2);

			DocLanguages = docLanguages;
			UiLanguages = uiLanguages;

			_eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalTranslation, Guid>>()
				.Subscribe(OnGlobalTranslationChanged);
		}

		private void OnGlobalTranslationChanged(ProxyDataTableChangedEventArgs<GlobalTranslation, Guid> obj)
		{
			// The indexer throws KeyNotFoundException for an LCID absent from LanguageNames.
			string GetLangName(int lcid) => LanguageNames[lcid];

			using (_dictionaryLock.AcquireWriteLock())
			{
				if (obj.ChangeType == ProxyDataTableChangeType.Deleted)
				{
					foreach (var entry in obj.GetDataObjects())
					{
						if (_translationCompletions.TryGetValue(entry.Key, out var data))
						{
							data.Remove(GetLangName(entry.LCID));
							// A key is dropped from the index once its last language is removed.
							if (!data.Translations.Any())
							{
								_translationCompletions.Remove(entry.Key);
							}
						}
					}
				}
				else
				{
					foreach (var entry in obj.GetDataObjects())
					{
						if (_translationCompletions.TryGetValue(entry.Key, out var data))
						{
							data.UpdateOrAdd(GetLangName(entry.LCID), entry.Value);
						}
						else
						{
							_translationCompletions.Add(entry.Key, 
								new TranslationCompletionData(entry.Key, (GetLangName(entry.LCID), entry.Value)));
						}
					}
				}
			}

			// This is raised after the write lock is released. Handlers call GetCurrent, which
			// takes the read lock, and the lock's NoRecursion policy rejects that while the same
			// thread holds the write lock.
			CompletionDataChanged?.Invoke();
		}

		private SortedDictionary<string, TranslationCompletionData> LoadCompletions()
		{
			var globalTranslations = AsyncHelpersITask.RunSync(() => _repositoryProxy.GetAllGlobalTranslationsAsync());

			var lcidToLanguageName = new Dictionary<int, string>();

			// Rows are grouped by key, each culture name is built once per LCID and cached, and
			// the entries inside a key are ordered by language name.
			return globalTranslations.GroupBy(g => g.Key)
				.ToSortedDictionary(g => g.Key, g => new TranslationCompletionData(g.Key,
					g.Select(entry => (lcidToLanguageName.GetOrAdd(entry.LCID, lcid => new CultureInfo(lcid).Name), entry.Value))
						.OrderBy(e => e.Item1)
						.ToArray()));
		}

		internal TranslationCompletionData GetData(string translationKey)
		{
			var lcidToLanguageName = new Dictionary<int, string>();
			// Reads straight from the repository instead of the index, blocking until the query
			// completes.
			var translations = AsyncHelpersITask.RunSync(() => _repositoryProxy.GetGlobalTranslationsAsync(translationKey))
				.Select(g => (lcidToLanguageName.GetOrAdd(g.LCID, lcid => new CultureInfo(lcid).Name), g.Value))
				.ToArray();

			return new TranslationCompletionData(translationKey, translations);
		}

		private void Execute(AutoCompletionQueryArgs query)
		{
			var hitCount = 0;
			using (_dictionaryLock.AcquireReadLock())
			{
				foreach (var value in (IEnumerable<TranslationCompletionData>)_translationCompletions?.Values ?? Array.Empty<TranslationCompletionData>())
				{
					if (query.CancellationToken.IsCancellationRequested)
						return;

					// An entry matches when the query text occurs in the key or in any translation
					// value, ignoring case, and null values never match.
					if (value.Key.IndexOf(query.Text, StringComparison.OrdinalIgnoreCase) < 0)
					{
						if (!value.Translations.Any(t => t.Value?.IndexOf(query.Text, StringComparison.OrdinalIgnoreCase) >= 0))
						{
							continue;
						}
					}

					query.Add(new AutoCompletionEntry
					{
						Content = value,
						Description = value
					});
					hitCount++;

					// The search stops after 100 hits or as soon as cancellation is requested.
					if (hitCount >= 100)
						return;
				}
			}
		}

		internal string GetCurrent(TranslationLanguage translationLanguage, string id)
		{
			using (_dictionaryLock.AcquireReadLock())
			{
				TranslationCompletionData data = null;
				if (id != null)
					if ((_translationCompletions?.TryGetValue(id, out data)).GetValueOrDefault())
					{
						var language = translationLanguage == TranslationLanguage.Document
							? CurrentDocLang
							: CurrentUiLang;

						// The value is resolved for the current document or UI language through
						// GetValue's fallback chain.
						return data.GetValue(language);
					}
				// A null or unknown id throws KeyNotFoundException, so callers must pass a key
				// that is present in the index.
				throw new KeyNotFoundException();
			}
		}

		public UiCommand<AutoCompletionQueryArgs> CompletionCommand { get; }
		public Dictionary<int, string> LanguageNames { get; }
		public IEnumerable<LanguageInfo> DocLanguages { get; }
		public IEnumerable<LanguageInfo> UiLanguages { get; }

		public LanguageInfo CurrentDocLang { get; }
		public LanguageInfo CurrentUiLang { get; }
	}
}
