/*
 * Language list entry for snippets that flags whether its culture is the recognized language and
 * whether snippet data exists for it. A static factory builds these entries from a list of
 * cultures.
 */
using JalneTro.Controls.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
	public class SnippetLanguageItem : LanguageItem
	{
		public bool IsRecognized { get; }
		public bool DataExists { get; }

		public SnippetLanguageItem(CultureInfoNamed culture, bool isDefault, bool isSingle, LanguageType type,
			bool isRecognized, bool dataExists) : base(culture, isDefault, isSingle, type)
		{
			IsRecognized = isRecognized;
			DataExists = dataExists;
		}

		public override string ToString()
		{
			// Recognized entries get the recognized-language resource text appended after the
			// culture name.
			if (IsRecognized == false)
				return Culture.ToString();
			else
				return Culture + " - " + Resource.SnippetRecognizedLanguage;
		}

		public string ToStringWithoutRecognized() => Culture.ToString();

		/// <summary>
		/// Lazily yields one item per input language. The input is enumerated several times: by
		/// ToLookup, by Count and by the loop.
		/// </summary>
		public static IEnumerable<SnippetLanguageItem> CreateLanguageItemCanBeRecognized(
			IEnumerable<(CultureInfo language, bool isDefault)> languages, LanguageType type, int? recognizedLanguageLcid,
			ISet<int> existingLanguages)
		{
			var languagesByParentId = languages.Select(x => x.Item1).ToLookup(x => x.Parent.LCID);

			int? parentLcid = null;
			CultureInfo recognized;
			// Only CultureNotFoundException is absorbed by TryGetCulture; an unknown LCID leaves
			// parentLcid null.
			if (recognizedLanguageLcid.HasValue && TryGetCulture(recognizedLanguageLcid.Value, out recognized))
			{
				// A neutral recognized culture is used as its own parent, and a specific one uses
				// its parent. For example, a recognized de-CH gives the LCID of de.
				parentLcid = recognized.IsNeutralCulture
					? recognizedLanguageLcid
					: recognized.Parent.LCID;
			}

			// Passed as the isSingle flag to every item.
			var only1LanguageExists = languages.Count() == 1;

			foreach (var (l, isDefaultLanguage) in languages)
			{
				var lang = l;
				var item = CultureInfoNamed.CreateAccountingForMultipleWithSameParent(lang, languagesByParentId, false);

				// An exact LCID match counts as recognized. Otherwise the language must share the
				// recognized culture's parent and have no other listed language with that same
				// parent.
				var isRecognized = lang.LCID == recognizedLanguageLcid
				                    || (item.OtherWithSameParentExists == false && ((CultureInfo)item).Parent.LCID == parentLcid);
				// A null set means no data exists for any language.
				var dataExists = existingLanguages?.Contains(lang.LCID) == true;
				yield return new SnippetLanguageItem(item, isDefaultLanguage, only1LanguageExists, type, isRecognized,
					dataExists);
			}
		}

		/// <summary>
		/// Only CultureNotFoundException is caught, so other exceptions from the CultureInfo
		/// constructor propagate.
		/// </summary>
		private static bool TryGetCulture(int lcid, out CultureInfo cultureInfo)
		{
			try
			{
				cultureInfo = new CultureInfo(lcid);
			}
			catch (CultureNotFoundException)
			{
				cultureInfo = null;
				return false;
			}
			return true;
		}
	}
}
