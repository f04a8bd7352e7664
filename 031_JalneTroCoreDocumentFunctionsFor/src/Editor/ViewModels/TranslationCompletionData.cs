/*
 * Holds the translations of one global key, each as a language name and a value, or holds a static
 * text with no translations. GetValue picks the best value for a language, and Remove and
 * UpdateOrAdd keep the entries in step with repository changes applied by
 * TranslationCompletionService.
 */
using System.Collections.Generic;
using System.Linq;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class TranslationCompletionData
	{
		private readonly List<TranslationCompletionDataEntry> _translations;

		public TranslationCompletionData(string key, params (string Lang, string Value)[] translations)
		{
			Key = key;
			_translations = translations.Select(t => new TranslationCompletionDataEntry(t.Lang, t.Value)).ToList();
			IsTranslation = true;
		}

		public TranslationCompletionData(string staticText)
		{
			Key = staticText;
			IsTranslation = false;
		}

		public string Key { get; }
		public IEnumerable<TranslationCompletionDataEntry> Translations => _translations;
		public bool IsTranslation { get; }

		internal string GetValue(LanguageInfo docLanguage)
		{
			// Falls back from the exact culture to its neutral culture, then to the default
			// culture, then to the first entry. For de-CH with only de stored, the de value is
			// returned, and null comes back only when there are no entries.
			var value = Translations.FirstOrDefault(entry => entry.Lang == docLanguage.CurrentLang)?.Value;
			if (value == null)
			{
				value = Translations.FirstOrDefault(entry => entry.Lang == docLanguage.NeutralLang)?.Value;
				if (value == null)
				{
					value = Translations.FirstOrDefault(entry => entry.Lang == docLanguage.DefaultLang)?.Value;
					if (value == null)
					{
						var entry = Translations.FirstOrDefault();
						if (entry == null)
							return null;
						value = entry.Value;
					}
				}
			}

			return value;
		}

		internal bool Remove(string lang)
		{
			return _translations?.RemoveAll(t => t.Lang == lang) > 0;
		}

		internal void UpdateOrAdd(string lang, string value)
		{
			var index = _translations.FindIndex(t => t.Lang == lang);
			if (index > -1)
			{
				_translations[index] = new TranslationCompletionDataEntry(lang, value);
			}
			else
			{
				_translations.Add(new TranslationCompletionDataEntry(lang, value));
			}
		}
	}
}
