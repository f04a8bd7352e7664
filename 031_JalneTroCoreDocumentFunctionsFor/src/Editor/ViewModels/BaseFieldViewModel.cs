/*
 * Base for editor field view models. A field is built either from an existing configuration field,
 * copying its Id and translatable texts, or as a new field whose Id comes from GetFreeId with the
 * subclass prefix. Every Id assignment makes the main view model revalidate ids, and
 * RecheckIdValidation applies the format and uniqueness rules to this field.
 * SetConfigElementProperties writes the shared values back when a subclass converts itself to
 * configuration.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using JalneTro.CoreDocumentFunctions.Resources;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public abstract class BaseFieldViewModel : BaseElementViewModel
	{
		private string _id;

		protected BaseFieldViewModel(BaseField baseField, EditorMainViewModel mainViewModel)
			: base(mainViewModel)
		{
			Id = baseField.Id;
			Label = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, baseField.Label));
			Description = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, baseField.Description));
			ValidationMessage = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, baseField.ValidationMessage));
		}

		protected BaseFieldViewModel(EditorMainViewModel mainViewModel)
			: base(mainViewModel)
		{
			Label = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface));
			Description = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface));
			ValidationMessage = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface));
			// Set after the texts exist, because the setter immediately calls ValidateIds.
			// IdPrefix here is the subclass override, called from this base constructor.
			Id = mainViewModel.GetFreeId(IdPrefix);
		}

		public abstract string IdPrefix { get; }
		public TranslatableText Description { get; }

		public string Id
		{
			get => _id;
			set
			{
				_id = value;
				MainViewModel.ValidateIds();
			}
		}

		public TranslatableText Label { get; }
		public TranslatableText ValidationMessage { get; }

		public void RecheckIdValidation(IEnumerable<BaseFieldViewModel> fields)
		{
			Validate(_id, id => IdValidation(id, fields), nameof(Id));
		}

		public string IdValidation(string id, IEnumerable<BaseFieldViewModel> fields)
		{
			// Ids are letters and digits starting with a letter, optionally in dot-separated
			// segments of the same form. 'name' and 'a.b2' pass; '1a', 'a.' and 'a..b' fail.
			if (!Regex.IsMatch(id, "^[a-zA-Z][a-zA-Z0-9]*(\\.[a-zA-Z][a-zA-Z0-9]*)*$"))
			{
				return Resource.Forms_Editor_Id_Character;
			}

			if (!MainViewModel.IsIdUnique(id, fields))
			{
				return Resource.Forms_Editor_Id_Unique;
			}

			return string.Empty;
		}

		/// <summary>
		/// Each error becomes its key line, its message line and a blank line. The final Trim drops
		/// the trailing blank lines, so a single error keyed Id with message msg yields just 'Id'
		/// and 'msg' on two lines.
		/// </summary>
		protected override string GetOverallError(IEnumerable<KeyValuePair<string, string>> errors)
		{
			var sb = new StringBuilder();
			foreach (var err in errors)
			{
				sb.AppendLine(err.Key);
				sb.AppendLine(err.Value);
				sb.AppendLine();
			}

			return sb.ToString().Trim();
		}

		protected BaseElementOrGroup SetConfigElementProperties(BaseField field, LanguageInfo uiLanguage, LanguageInfo docLanguage)
		{
			field.Description = Description.GetTextOrKey(uiLanguage, docLanguage);
			field.Id = Id;
			field.Label = Label.GetTextOrKey(uiLanguage, docLanguage);
			field.ValidationMessage = ValidationMessage.GetTextOrKey(uiLanguage, docLanguage);
			return field;
		}
	}
}
