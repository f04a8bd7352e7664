/*
 * Edits a text input field of the form configuration: required and multi-line flags plus a default
 * value that may be plain text or a translation marker. Values are loaded from a Text element or
 * left at their defaults, and ToConfig builds a new Text element and passes it to
 * SetConfigElementProperties together with both languages.
 */
using System.Windows;
using JalneTro.CoreDocumentFunctions.Resources;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	internal class TextViewModel : BaseFieldViewModel
	{
		private bool _required;
		private bool _multiLine;

		public TextViewModel(Text text, EditorMainViewModel mainViewModel) : base(text, mainViewModel)
		{
			Required = text.Required;
			MultiLine = text.MultiLine;
			// The value goes through Track, as the Info text does, and has no validation, so null,
			// empty or whitespace text is accepted.
			Value = Track(new TranslatableText(mainViewModel.TranslationCompletionService,
				TranslationLanguage.UserInterface, text.Value, TranslatableText.ValidationMode.None));
		}

		public TextViewModel(EditorMainViewModel mainViewModel) : base(mainViewModel)
		{
			Value = Track(new TranslatableText(mainViewModel.TranslationCompletionService,
				TranslationLanguage.UserInterface, validation: TranslatableText.ValidationMode.None));
		}

		public bool Required
		{
			get => _required;
			set => RaisePropertyChanged(ref _required, value);
		}

		public TranslatableText Value { get; }

		public AsyncUiCommand<Window> SettingsCommand { get; }

		public override string IdPrefix => Resource.Forms_Editor_Elements_Text_Prefix;

		public bool MultiLine
		{
			get => _multiLine;
			set => RaisePropertyChanged(ref _multiLine, value);
		}

		internal override BaseElementOrGroup ToConfig(LanguageInfo uiLanguage, LanguageInfo docLanguage)
		{
			var text = new Text
			{
				MultiLine = MultiLine,
				Required = Required,
				Value = Value.GetTextOrKey(uiLanguage, docLanguage),
			};
			// Common field properties are applied by the base class after the field-specific ones
			// are set.
			return SetConfigElementProperties(text, uiLanguage, docLanguage);
		}
	}
}
