/*
 * Holds the state of a snippet translation dialog: the item, the available and existing types and
 * data languages, the current selections, and an overwrite-all flag. Each settable value raises a
 * change notification through BaseViewModel, and nothing here links one value to another. Any
 * filtering or consistency between the available and existing arrays is left to whoever assigns
 * them.
 */
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public class SnippetTranslationViewModel : BaseViewModel
    {
        private readonly MainSnippetViewModel _mainSnippetViewModel;

        private BaseSnippetViewModel _item;

        private SnippetTypeViewModel[] _availableTypes;

        private SnippetTypeViewModel _selectedType;

        private SnippetTypeViewModel[] _existingTypes;

        private SnippetLanguageItem _selectedDataLanguage;

        private SnippetLanguageItem[] _availableDocumentLanguages;

        private SnippetLanguageItem[] _existingDataLanguages;

        private bool _overwriteAll;

        /// <summary>
        /// The main snippet view model is kept in a readonly field for the life of this instance.
        /// </summary>
        public SnippetTranslationViewModel(MainSnippetViewModel mainSnippetViewModel)
        {
            _mainSnippetViewModel = mainSnippetViewModel;
        }

        public BaseSnippetViewModel Item
        {
            get
            {
                return _item;
            }
            set
            {
                RaisePropertyChanged(ref _item, value, nameof(Item));
            }
        }

        /// <summary>
        /// Built like the path in the properties dialog: parent path, a slash, then the display
        /// title, or just the title at the root. It is recomputed on every read and not announced
        /// when Item changes.
        /// </summary>
        public string SnippetPath
        {
            get { return (Item.Parent == null ? "" : Item.Parent.Path + "/") + Item.DisplayTitle; }
        }

        public SnippetTypeViewModel[] AvailableTypes
        {
            get
            {
                return _availableTypes;
            }
            set
            {
                RaisePropertyChanged(ref _availableTypes, value, nameof(AvailableTypes));
            }
        }

        public SnippetTypeViewModel SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                RaisePropertyChanged(ref _selectedType, value, nameof(SelectedType));
            }
        }

        public SnippetTypeViewModel[] ExistingTypes
        {
            get
            {
                return _existingTypes;
            }
            set
            {
                RaisePropertyChanged(ref _existingTypes, value, nameof(ExistingTypes));
            }
        }

        public SnippetLanguageItem SelectedDataLanguage
        {
            get
            {
                return _selectedDataLanguage;
            }
            set
            {
                RaisePropertyChanged(ref _selectedDataLanguage, value, nameof(SelectedDataLanguage));
            }
        }

        public SnippetLanguageItem[] AvailableDocumentLanguages
        {
            get
            {
                return _availableDocumentLanguages;
            }
            set
            {
                RaisePropertyChanged(ref _availableDocumentLanguages, value, nameof(AvailableDocumentLanguages));
            }
        }

        public SnippetLanguageItem[] ExistingDataLanguages
        {
            get
            {
                return _existingDataLanguages;
            }
            set
            {
                RaisePropertyChanged(ref _existingDataLanguages, value, nameof(ExistingDataLanguages));
            }
        }

        /// <summary>
        /// Only stored and announced here; this class does not act on the flag.
        /// </summary>
        public bool OverwriteAll
        {
            get
            {
                return _overwriteAll;
            }
            set
            {
                RaisePropertyChanged(ref _overwriteAll, value, nameof(OverwriteAll));
            }
        }

        /// <summary>
        /// Only code in the same assembly can set this, and changes raise no notification, so it
        /// should be set before bindings read it.
        /// </summary>
        public bool IsAdminMode { get; internal set; }
    }
}
