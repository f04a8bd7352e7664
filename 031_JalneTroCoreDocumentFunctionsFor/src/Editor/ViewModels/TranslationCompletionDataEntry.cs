/*
 * One immutable pair of language name and translated value for a translation key.
 */
using System.ComponentModel;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class TranslationCompletionDataEntry
	{
		public TranslationCompletionDataEntry(string lang, string value)
		{
			Lang = lang;
			Value = value;
		}

		public string Lang { get; }
		public string Value { get; }
	}
}
