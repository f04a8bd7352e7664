/*
 * Wraps an informational text element of the form configuration for editing: one constructor loads
 * its text, which may be a translation marker, the other starts empty, and ToConfig writes the
 * text back into a new Info element.
 */
using System.Xml.Serialization;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.StructuralElements;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	internal class InfoViewModel : BaseElementViewModel
	{
		public InfoViewModel(Info info, EditorMainViewModel mainViewModel) : base(mainViewModel)
		{
			Text = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, info.Text, TranslatableText.ValidationMode.None));
		}

		public InfoViewModel(EditorMainViewModel mainViewModel) : base(mainViewModel)
		{
			Text = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, validation: TranslatableText.ValidationMode.None));
		}

		public TranslatableText Text { get; }

		/// <summary>
		/// When a language is null the text is written back as its marker; otherwise the resolved
		/// translation for that language is written.
		/// </summary>
		internal override BaseElementOrGroup ToConfig(LanguageInfo uiLanguage, LanguageInfo docLanguage)
		{
			var info = new Info()
			{
				Text = Text.GetTextOrKey(uiLanguage, docLanguage),
			};
			return info;
		}
	}
}
