/*
 * Represents a group in the form editor: a translatable UI-language title plus child element view
 * models, built from a Group configuration or empty. The group stays invalid while it has no
 * children, and IsGroupValid also requires a valid title. Its SelectedIndex works with
 * EditorMainViewModel, so selecting a child clears the top-level selection and any other group's
 * selection. ToConfig turns the title and children back into a Group element.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using JalneTro.CoreDocumentFunctions.Resources;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.Shared;
using JalneTro.Shared.Helper;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public class GroupViewModel : BaseElementViewModel
	{
		/// <summary>
		/// -1 means that no child is selected.
		/// </summary>
		private int _selectedIndex = -1;

		public GroupViewModel(Server.CoreDocumentFunctions.Forms.Configuration.Group element, EditorMainViewModel mainViewModel) : base(mainViewModel)
		{
			this.Title = this.Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, element.Title, TranslatableText.ValidationMode.DisallowWhitespace, false));
			// Children come from the same factory the editor uses for top-level elements, and a
			// missing list yields an empty group.
			this.Children = this.TrackCollection(new ItemObservableCollection<BaseElementViewModel>(element?.Children?.Select(e => ViewModelFactory.GetViewModelFromElement(e, mainViewModel)) ?? Array.Empty<BaseElementViewModel>()));
			this.Children.CollectionChanged += this.Children_CollectionChanged;
			this.React(nameof(this.IsValid), () => this.RaisePropertyChanged(nameof(this.IsGroupValid)));
			// Called once by hand so the empty-group rule is evaluated before any change arrives;
			// a new group therefore starts out showing the at-least-one-element message.
			this.Children_CollectionChanged(null, null);
		}

		public GroupViewModel(EditorMainViewModel mainViewModel) : base(mainViewModel)
		{
			this.Title = this.Track(new TranslatableText(mainViewModel.TranslationCompletionService, TranslationLanguage.UserInterface, null, TranslatableText.ValidationMode.DisallowWhitespace, false));
			this.Children = this.TrackCollection(new ItemObservableCollection<BaseElementViewModel>());
			this.Children.CollectionChanged += this.Children_CollectionChanged;
			this.React(nameof(this.IsValid), () => this.RaisePropertyChanged(nameof(this.IsGroupValid)));
			this.Children_CollectionChanged(null, null);
		}
		private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// An empty string marks the rule as met, while a count of 0 yields the
			// at-least-one-element message.
			this.Validate(this.Children, (ItemObservableCollection<BaseElementViewModel> col) => col.Count > 0 ? string.Empty : Resource.Forms_Editor_Groups_AtLeastOneElement, nameof(this.Children_CollectionChanged));
			this.RaisePropertyChanged(nameof(this.HasChildren));
		}

		/// <summary>
		/// This is re-raised through the IsValid reaction registered in the constructors.
		/// </summary>
		public bool IsGroupValid => this.Title.IsValid && this.Children.Count > 0;

		public bool HasChildren => this.Children.Count > 0;

		public TranslatableText Title { get; }

		public ItemObservableCollection<BaseElementViewModel> Children { get; }

		public int SelectedIndex {
			get => this._selectedIndex;
			set {
				var hasChanged = this.RaisePropertyChanged(ref this._selectedIndex, value);
				if (hasChanged && value >= 0) {
					// Clearing the main index to -1 triggers nothing more there. Registering this
					// group then clears a different previously selected group, and finally the
					// chosen child's Id binding is refreshed.
					this.MainViewModel.SelectedIndex = -1;
					this.MainViewModel.LastOrCurrentGroupWithSelection = this;
					this.Children[value].Refresh(nameof(BaseFieldViewModel.Id));
				}
			}
		}

		internal override Server.CoreDocumentFunctions.Forms.Configuration.BaseElementOrGroup ToConfig(LanguageInfo uiLanguage, LanguageInfo docLanguage) {
			// Each child's configuration is cast to BaseElement, the element type the Group's
			// Children array takes.
			return new Server.CoreDocumentFunctions.Forms.Configuration.Group
			{
				Title = this.Title.GetTextOrKey(uiLanguage, docLanguage),
				Children = this.Children.Select(c => (Server.CoreDocumentFunctions.Forms.Configuration.BaseElement)c.ToConfig(uiLanguage, docLanguage)).ToArray()
			};
		}
	}
}
