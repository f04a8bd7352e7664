/*
 * Base for editor element view models. It holds the selection flag, the main editor view model and
 * a Delete command that passes this element and the owner window to the main view model's Delete.
 * Subclasses turn themselves into configuration through ToConfig.
 */
using System.Windows;
using JalneTro.Server.CoreDocumentFunctions.Forms.Configuration;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor.ViewModels
{
	public abstract class BaseElementViewModel : ChangeViewModel
	{
		private bool _isSelected;

		protected BaseElementViewModel(EditorMainViewModel mainViewModel)
		{
			MainViewModel = mainViewModel;
			Delete = new UiCommand<Window>(Delete_Execute);
		}

		internal abstract BaseElementOrGroup ToConfig(LanguageInfo uiLang, LanguageInfo docLang);

		public EditorMainViewModel MainViewModel { get; }
		public UiCommand<Window> Delete { get; }

		public bool IsSelected
		{
			get => _isSelected;
			set => RaisePropertyChanged(ref _isSelected, value);
		}

		private void Delete_Execute(Window owner)
		{
			MainViewModel.Delete(this, owner);
		}
	}
}
