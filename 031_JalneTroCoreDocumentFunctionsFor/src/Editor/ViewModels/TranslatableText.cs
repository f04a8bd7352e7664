/*
 * Holds a text that is either literal or a reference to a global translation, written in
 * configuration as {U[key]} for the user-interface language or {D[key]} for the document language.
 * The constructor parses the marker, looks up the current translation through
 * TranslationCompletionService and subscribes to its change event. RefreshText then re-reads the
 * translation, auto-completion picks a key, and GetTextOrKey turns the state back into a marker or
 * a resolved value. Because the Text setter clears the key and the flag, every path that sets a
 * translation assigns Text first, then TranslationKey, then IsTranslation.
 */
using System;
using System.Runtime.CompilerServices;
using FontAwesome.WPF;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.CoreDocumentFunctions.Resources;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class TranslatableText : ChangeViewModel
	{
		/// <summary>
		/// The flags combine, so DisallowNullEmptyWhitespace is 7 and rejects all three cases.
		/// </summary>
		[Flags]
		public enum ValidationMode
		{
			None = 0,
			DisallowNull = 1 << 0,
			DisallowEmpty = 1 << 1,
			DisallowNullOrEmpty = DisallowNull | DisallowEmpty,
			DisallowWhitespace = 1 << 2,
			DisallowNullEmptyWhitespace = DisallowNullOrEmpty | DisallowWhitespace,
		}

		private string _text;
		private bool _isTranslation;
		private bool _isPlaceholder;
		private string _translationKey;

		public UiCommand<AutoCompletionEntry> AutoCompleted { get; }

		public TranslatableText(TranslationCompletionService translationCompletionService, TranslationLanguage translationLanguage,
			string text = null, ValidationMode validation = ValidationMode.None, bool isPlaceholder = false)
		{
			TranslationCompletionService = translationCompletionService;
			translationCompletionService.CompletionDataChanged += RefreshText;
			TranslationLanguage = translationLanguage;
			Validation = validation;
			AutoCompleted = new UiCommand<AutoCompletionEntry>(AutoCompleted_Execute);
			IsPlaceholder = isPlaceholder;
			if (text == null)
			{
				IsTranslation = false;
				return;
			}

			// Both prefixes are accepted whatever TranslationLanguage is, and a string with a
			// prefix but no closing ]} is kept as plain text.
			if (text.StartsWith("{U[") //Qualifier is in the start
					|| text.StartsWith("{D[")) //Qualifier is in the start
			{
				if (text.EndsWith("]}")) //Ends with Key
				{
					// Strips three leading and two trailing characters, so {U[abc]}, of length 8,
					// gives Substring(3, 3), which is abc.
					var remainder = text.Substring(3, text.Length - 5);
					Text = TranslationCompletionService.GetCurrent(TranslationLanguage, remainder);
					TranslationKey = remainder;
					IsTranslation = true;
					return;
				}
			}

			Text = text;
			TranslationKey = null;
		}

		protected void RaiseOptionPropertyChanged<T>(T value, [CallerMemberName] string propertyName = "", Func<T, string> validation = null)
		{
			if (validation != null)
			{
				Validate(value, validation, propertyName);
			}

			RaisePropertyChanged(propertyName);
		}

		/// <summary>
		/// With a null language the marker is rebuilt from the key, so the configuration keeps the
		/// reference; otherwise the value is resolved through TranslationData.GetValue, which loads
		/// the entries from the repository.
		/// </summary>
		internal string GetTextOrKey(LanguageInfo uiLanguage, LanguageInfo docLanguage)
		{
			if (IsTranslation)
			{
				if (TranslationLanguage == TranslationLanguage.Document)
				{
					if (docLanguage == null)
					{
						return $"{{D[{TranslationKey}]}}";
					}
					return TranslationData.GetValue(docLanguage);
				}
				else
				{
					if (uiLanguage == null)
					{
						return $"{{U[{TranslationKey}]}}";
					}
					return TranslationData.GetValue(uiLanguage);
				}
			}
			else
			{
				return Text;
			}
		}

		private void AutoCompleted_Execute(AutoCompletionEntry entry)
		{
			var data = (TranslationCompletionData) entry.Content;
			// A static completion clears only the key and the flag, and Text keeps its current
			// value.
			if (!data.IsTranslation)
			{
				IsTranslation = false;
				TranslationKey = null;
				return;
			}
			Text = TranslationCompletionService.GetCurrent(TranslationLanguage, data.Key);
			TranslationKey = data.Key;
			IsTranslation = true;
		}

		public string Text
		{
			get => _text;
			set
			{
				_text = value;
				RaiseOptionPropertyChanged(value, validation: ValidateText);
				TranslationKey = null;
				IsTranslation = false;
			}
		}

		public void RefreshText()
		{
			if (IsTranslation)
			{
				// The key is saved before Text is assigned because the setter resets it to null.
				var key = TranslationKey;
				Text = TranslationCompletionService.GetCurrent(TranslationLanguage, key);
				TranslationKey = key;
				IsTranslation = true;
			}
		}

		private string ValidateText(string value)
		{
			// An empty string means no error, and placeholders and ValidationMode.None skip every
			// check.
			if (Validation == ValidationMode.None || IsPlaceholder)
			{
				return string.Empty;
			}

			var isNull = value == null;
			var isEmpty = value != null && value.Length == 0;
			// Only a non-empty string, such as three spaces, counts as whitespace, so each value
			// falls into at most one case.
			var isWhiteSpace = !(isNull || isEmpty) && string.IsNullOrWhiteSpace(value);

			if (isNull && Validation.HasFlag(ValidationMode.DisallowNull))
				return Resource.Forms_Editor_TranslateableTextError;
			if (isEmpty && Validation.HasFlag(ValidationMode.DisallowEmpty))
				return Resource.Forms_Editor_TranslateableTextError;
			if (isWhiteSpace && Validation.HasFlag(ValidationMode.DisallowWhitespace))
				return Resource.Forms_Editor_TranslateableTextError_NotOnlyWhiteSpaces;

			return string.Empty;
		}

		public bool IsTranslation
		{
			get => _isTranslation;
			set
			{
				RaisePropertyChanged(ref _isTranslation, value);
				RaisePropertyChanged(nameof(Icon));
			}
		}

		public bool IsPlaceholder
		{
			get => _isPlaceholder;
			set
			{
				_isPlaceholder = value;
				RaisePropertyChanged(nameof(Text));
			}
		}

		public TranslationCompletionData TranslationData => TranslationKey != null ? TranslationCompletionService.GetData(TranslationKey) : null;

		public string TranslationKey
		{
			get => _translationKey;
			set
			{
				RaisePropertyChanged(ref _translationKey, value);
				RaisePropertyChanged(nameof(TranslationData));
			}
		}

		public bool IsDocumentLanguage { get; }

		public bool IsUILanguage { get; }
		public TranslationCompletionService TranslationCompletionService { get; }
		public TranslationLanguage TranslationLanguage { get; }
		public ValidationMode Validation { get; }

		public FontAwesomeIcon Icon => IsTranslation ? FontAwesomeIcon.Language : FontAwesomeIcon.Font;
	}
}
