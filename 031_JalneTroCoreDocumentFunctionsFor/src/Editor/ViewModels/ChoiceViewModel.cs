/*
 * View models for a choice field and its options. The option list ends in an empty placeholder
 * row: filling in the last row appends a new one, and a deletion re-adds one when no empty row
 * remains. The collection handler flags only the last item as the placeholder. An option's value
 * must be non-empty unless it is the placeholder, and unique among its siblings; a validity change
 * on one option revalidates the others. ToConfig drops empty options and stores the selected
 * option's value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JalneTro.CoreDocumentFunctions.Resources;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields;
using JalneTro.Shared;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class ChoiceViewModel : BaseFieldViewModel
	{
		private bool _required;
		private ChoiceOptionViewModel _selectedOption;

		public ChoiceViewModel(Choice choice, EditorMainViewModel mainViewModel)
			: base(choice, mainViewModel)
		{
			// Options is assigned, and its collection handler subscribed, before any option
			// exists, because option constructors and the IsPlaceholder setter read
			// Parent.Options.
			Options = TrackCollection(new ItemObservableCollection<ChoiceOptionViewModel>());
			Options.CollectionChanged += Options_CollectionChanged;
			// Empty options from the configuration are dropped and a blank placeholder is
			// appended. The item handler is attached only afterwards, so loading does not run the
			// append-on-fill logic.
			Options.AddRange(choice.Options.Select(o => new ChoiceOptionViewModel(this, MainViewModel.TranslationCompletionService, o)).Where(o => !o.IsEmpty));
			Options.Add(new ChoiceOptionViewModel(this, MainViewModel.TranslationCompletionService));
			Options.ItemPropertyChanged += Options_ItemPropertyChanged;

			EmptyOptionLabel = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, choice.EmptyOptionLabel));

			Required = choice.Required;
			var selectedItem = Options.FirstOrDefault(o => o.Value == choice.SelectedValue);
			// If it is not set null will be selected. Prohibited by UI.
			if (selectedItem != null)
			{
				SelectedOption = selectedItem;
			}

			DeleteOptionCommand = new UiCommand<ChoiceOptionViewModel>(DeleteOption);
		}

		public ChoiceViewModel(EditorMainViewModel mainViewModel)
			: base(mainViewModel)
		{
			EmptyOptionLabel = Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface));

			Options = TrackCollection(new ItemObservableCollection<ChoiceOptionViewModel>());
			Options.CollectionChanged += Options_CollectionChanged;
			Options.Add(new ChoiceOptionViewModel(this, MainViewModel.TranslationCompletionService));
			Options.ItemPropertyChanged += Options_ItemPropertyChanged;

			DeleteOptionCommand = new UiCommand<ChoiceOptionViewModel>(DeleteOption);
		}

		/// <summary>
		/// Example: with A, B and a blank placeholder, deleting A leaves B and the placeholder, so
		/// nothing is added. Deleting the only option leaves none, so a fresh placeholder is added.
		/// Removing the selected option also clears the selection.
		/// </summary>
		private void DeleteOption(ChoiceOptionViewModel obj)
		{
			Options.Remove(obj);
			if (Options.Count == 0 || !Options.Any(o => o.IsEmpty))
			{
				Options.Add(new ChoiceOptionViewModel(this, MainViewModel.TranslationCompletionService));
			}

			if (SelectedOption == obj)
			{
				SelectedOption = null;
			}
		}

		/// <summary>
		/// When the last option stops being empty, a new placeholder is appended, so typing into
		/// the placeholder grows the list. An IsValid change revalidates every other option: if A
		/// and B both hold x and B changes to y, A's duplicate error is rechecked too.
		/// </summary>
		private void Options_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var changedOption = (ChoiceOptionViewModel)sender;

			switch (e.PropertyName)
			{
				case nameof(ChoiceOptionViewModel.IsEmpty):
					var lastOption = Options.LastOrDefault();
					if (lastOption == changedOption && !lastOption.IsEmpty)
					{
						Options.Add(new ChoiceOptionViewModel(this, MainViewModel.TranslationCompletionService));
					}

					RaisePropertyChanged(nameof(HasNonEmptyOption));
					break;

				case nameof(ChoiceOptionViewModel.IsValid):
					Options.Where(o => o != sender).ForEach(o => o.ValidateValue());
					break;
			}
		}

		/// <summary>
		/// Recomputes the placeholder flag for every option on each change, so only the current
		/// last option carries it. On a removal, that last option also has its value and label
		/// reset to empty.
		/// </summary>
		private void Options_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var options = (ItemObservableCollection<ChoiceOptionViewModel>)sender;
			var lastItem = options.LastOrDefault();

			foreach (var option in options)
			{
				option.IsPlaceholder = lastItem == option;
				if (e.Action == NotifyCollectionChangedAction.Remove && option.IsPlaceholder)
				{
					option.Value = string.Empty;
					option.Label.Text = string.Empty;
				}
			}
		}

		public ItemObservableCollection<ChoiceOptionViewModel> Options { get; set; }

		public TranslatableText EmptyOptionLabel { get; }

		public bool Required
		{
			get => _required;
			set => RaisePropertyChanged(ref _required, value);
		}

		public bool HasNonEmptyOption => Options.Any(o => !o.IsEmpty);

		public override string IdPrefix => Resource.Forms_Editor_Elements_Choice_Prefix;
		public UiCommand<ChoiceOptionViewModel> DeleteOptionCommand { get; }
		public UiCommand<string> SetSelectedValueCommand { get; }

		public ChoiceOptionViewModel SelectedOption
		{
			get => _selectedOption;
			set => RaisePropertyChanged(ref _selectedOption, value);
		}

		internal override BaseElementOrGroup ToConfig(LanguageInfo uiLanguage, LanguageInfo docLanguage)
		{
			var choice = new Choice
			{
				EmptyOptionLabel = EmptyOptionLabel.GetTextOrKey(uiLanguage, docLanguage),
				Required = Required,
				SelectedValue = SelectedOption?.Value,
				Options = Options
					.Where(o => !o.IsEmpty)
					.Select(o => new Option { Label = o.Label.GetTextOrKey(uiLanguage, docLanguage), Value = o.Value })
					.ToArray()
			};

			return SetConfigElementProperties(choice, uiLanguage, docLanguage);
		}

		/// <summary>
		/// Errors whose key parses as an integer are left out of the summary. If those were the
		/// only errors, the generic default message is returned instead. Example: keys '0' and 'Id'
		/// give only the Id entry.
		/// </summary>
		protected override string GetOverallError(IEnumerable<KeyValuePair<string, string>> errors)
		{
			// filter errors for options because there is an extra error message
			var filteredErrors = errors.Where(kvp => !int.TryParse(kvp.Key, out int _));
			if (!filteredErrors.Any() && errors.Any())
			{
				return JalneTro.UI.Components.Localization.Resource.BaseViewModel_OverallDefaultError;
			}

			return base.GetOverallError(filteredErrors);
		}
	}

	public class ChoiceOptionViewModel : ChangeViewModel
	{
		private string _value;
		private bool _isPlaceholder;

		public ChoiceOptionViewModel(ChoiceViewModel parent, TranslationCompletionService translationCompletionService)
		{
			Label = Track(new TranslatableText(translationCompletionService, TranslationLanguage.Document, null, TranslatableText.ValidationMode.DisallowNullEmptyWhitespace));
			// Label edits recompute IsEmpty and revalidate the value, because emptiness depends on
			// both the label and the value.
			Label.React(nameof(Label.Text), () => RaisePropertyChanged(nameof(IsEmpty)));
			Label.React(nameof(Label.Text), ValidateValue);
			Parent = parent;

			// This is the only option, so we select default as value
			if (Parent.Options.Count == 0)
			{
				Value = string.Empty;
			}
		}

		/// <summary>
		/// Value is assigned before Parent, so the validation it triggers runs while Parent is
		/// still null; IsValueValid's null-conditional access covers this case.
		/// </summary>
		public ChoiceOptionViewModel(ChoiceViewModel parent, TranslationCompletionService translationCompletionService, Option o)
		{
			Label = Track(new TranslatableText(translationCompletionService, TranslationLanguage.Document, o.Label, TranslatableText.ValidationMode.DisallowNullEmptyWhitespace));
			Label.React(nameof(Label.Text), () => RaisePropertyChanged(nameof(IsEmpty)));
			Label.React(nameof(Label.Text), ValidateValue);
			Value = o.Value;
			Parent = parent;
		}

		public TranslatableText Label { get; }

		public string Value
		{
			get => _value;
			set
			{
				RaisePropertyChanged(ref _value, value, nameof(Value), IsValueValid);
				RaisePropertyChanged(nameof(IsEmpty));

				// keep Label not empty!
				Label.Text = Label.Text ?? string.Empty;
			}
		}

		public bool IsPlaceholder
		{
			get => _isPlaceholder;
			set
			{
				RaisePropertyChanged(ref _isPlaceholder, value);
				// The label is shown as a placeholder only when other options exist, so a lone
				// option is never displayed as one.
				Label.IsPlaceholder = value && Parent.Options.Count > 1;
			}
		}

		public bool IsEmpty => string.IsNullOrWhiteSpace(Label.Text) && string.IsNullOrWhiteSpace(Value);
		public ChoiceViewModel Parent { get; }

		/// <summary>
		/// Returns an error text or an empty string. An empty value is allowed only on the
		/// placeholder, and a non-empty value must not be a duplicate among the parent's option
		/// values.
		/// </summary>
		public string IsValueValid(string value)
		{
			if (string.IsNullOrWhiteSpace(value) && !IsPlaceholder)
			{
				return Resource.Forms_Editor_Choice_Option_NotEmpty;
			}

			if (!string.IsNullOrWhiteSpace(value) && Parent?.Options.Select(o => o.Value).IsDuplicate(value) == true)
			{
				return Resource.Forms_Editor_Choice_Option_Unique;
			}

			return string.Empty;
		}

		internal void ValidateValue()
		{
			Validate(Value, IsValueValid, nameof(Value));
		}
	}
}
