/*
 * Represents a single snippet in the snippet tree, adding commands, auto-text settings, a favorite
 * flag and a set of available translations to the base item. Command availability depends on the
 * main view model: nothing can be edited, deleted or favorited while it is loading or searching.
 * Write rights are checked per snippet for editing and per parent group for deleting. The
 * auto-text setters form a chain in which turning a flag off clears what depends on it. Clone and
 * CopyFrom copy the base properties first, then this class's own.
 */
using Microsoft.Practices.Prism.Commands;
using JalneTro.Core.JalneTroService;
using JalneTro.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
	public class SnippetViewModel : BaseSnippetViewModel
    {
		private bool _isAutoText;
		private bool _isAutoTextAvailable;
		private string _autoText;
		private bool _isFavorite;
		private ISet<int> _availableTranslation;

		/// <summary>
		/// The localization collection is guarded so that only SnippetLocalizationViewModel entries
		/// can be added. The insert-as-link command is re-evaluated whenever Parent changes.
		/// </summary>
		public SnippetViewModel(MainSnippetViewModel mainViewModel) : base(mainViewModel)
        {
			EditCommand = new DelegateCommand(EditSnippet, CanEditSnippet);
			DeleteCommand = new DelegateCommand(DeleteSnippet, CanDeleteSnippet);
			ToggleFavoriteCommand = new DelegateCommand(ToggleFavorite, CanToogleFavorite);
			CopyIdCommand = new DelegateCommand(() => Clipboard.SetText(Id.ToString()));
			Localization.CollectionChanged += Localization_CollectionChanged;
			React(nameof(Parent), InsertAsLinkCommand.RaiseCanExecuteChanged);
		}

		private bool CanToogleFavorite()
		{
			return !MainViewModel.IsLoadingOrSearching;
		}

		/// <summary>
		/// The flag is flipped before the main view model is told, so AddFavorite and
		/// RemoveFavorite see the new state.
		/// </summary>
		private void ToggleFavorite()
		{
            IsFavorite = !IsFavorite;
			if (IsFavorite)
			{
				MainViewModel.AddFavorite(this);
			}
			else
			{
				MainViewModel.RemoveFavorite(this);
			}
        }

		private void DeleteSnippet()
		{
			MainViewModel.DeleteSnippet(this);
		}

		/// <summary>
		/// Deleting needs write access to the parent group, not to the snippet. ParentId.Value
		/// throws InvalidOperationException when the snippet has no parent id.
		/// </summary>
		private bool CanDeleteSnippet()
		{
			return !MainViewModel.IsLoadingOrSearching && MainViewModel.SnippetsContainer.CanWriteSnippetGroup(ParentId.Value);
		}

		private void EditSnippet()
		{
			MainViewModel.EditSnippet(this);
		}

		private bool CanEditSnippet()
		{
			return !MainViewModel.IsLoadingOrSearching && MainViewModel.SnippetsContainer.CanWriteSnippet(Id);
		}

		public DelegateCommand CopyIdCommand { get; }

		public DelegateCommand EditCommand { get; }

		public DelegateCommand DeleteCommand { get; }

		public DelegateCommand ToggleFavoriteCommand { get; }

		public override bool IsSnippetGroup
		{
			get
			{
                return false;
            }
		}

		public override bool IsSnippet
		{
			get
			{
                return true;
            }
		}

		public bool IsAutoTextAvailable
		{
			get
			{
				return _isAutoTextAvailable;
			}
			set
			{
				// Turning availability off cascades: IsAutoText becomes false, which in turn sets
				// AutoText to null.
				RaisePropertyChanged(ref _isAutoTextAvailable, value, nameof(IsAutoTextAvailable));
				if (!value)
				{
					IsAutoText = false;
				}
			}
		}

		public bool IsAutoText
		{
			get
			{
				return _isAutoText;
			}
			set
			{
				RaisePropertyChanged(ref _isAutoText, value, nameof(IsAutoText));
				if (!value)
				{
					AutoText = null;
				}
			}
		}

		public string AutoText
		{
			get
			{
				return _autoText;
			}
			set
			{
				RaisePropertyChanged(ref _autoText, value, nameof(AutoText));
			}
		}

		public bool IsFavorite
		{
			get
			{
				return _isFavorite;
			}
			set
			{
				RaisePropertyChanged(ref _isFavorite, value, nameof(IsFavorite));
			}
		}

		public ISet<int> AvailableTranslation
		{
			get
			{
				return _availableTranslation;
			}
			set
			{
				RaisePropertyChanged(ref _availableTranslation, value, nameof(AvailableTranslation));
				// The insert command's enablement depends on the translations, so it is re-queried
				// whenever the set is replaced.
				InsertCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// The clone shares the main view model and gets fresh commands and event subscriptions
		/// from the constructor, rather than the source's.
		/// </summary>
		internal SnippetViewModel Clone()
		{
			SnippetViewModel item = new SnippetViewModel(MainViewModel);
			BaseSnippetViewModel.ApplyProperties(this, item);
			ApplyProperties(this, item);
			return item;
		}

		public void CopyFrom(SnippetViewModel source)
		{
			BaseSnippetViewModel.ApplyProperties(source, this);
			ApplyProperties(source, this);
		}

		/// <summary>
		/// Order matters: AutoText is copied before IsAutoText, so a source with IsAutoText false
		/// leaves the target's AutoText null even if the source had text. IsAutoTextAvailable is
		/// not copied.
		/// </summary>
		protected static void ApplyProperties(SnippetViewModel source, SnippetViewModel target)
		{
			target.AutoText = source.AutoText;
			target.IsAutoText = source.IsAutoText;
			target.IsFavorite = source.IsFavorite;
		}

		private void Localization_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// On removals or resets NewItems is null, so both counts are null and the check
			// passes. Adding one item of another type gives 1 against 0 and throws.
			int? count = e.NewItems?.Count;
			int? localizationCount = e.NewItems?.OfType<SnippetLocalizationViewModel>().Count();
			if (count != localizationCount)
			{
				throw new NotSupportedException();
			}
		}
	}
}
