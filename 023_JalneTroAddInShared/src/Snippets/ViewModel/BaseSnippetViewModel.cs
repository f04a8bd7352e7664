/*
 * Base view model for one node in a snippet tree, which may be a group or a snippet. It holds the
 * node's identity, parent group, sort position, audit data, permissions and per-language
 * localizations. Title and description are taken from the localization matching the current UI
 * culture, and change notifications from the localization collection and its items are passed on
 * as changes to those values. The insert and move commands send their work and their can-execute
 * checks to the shared MainSnippetViewModel, which must be supplied at construction.
 */
using JalneTro.AddIn.Shared.Helper;
using JalneTro.AddIn.Shared.Snippets.Model;
using JalneTro.Shared;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
	public abstract class BaseSnippetViewModel : BaseViewModel
	{
		#region private member

		private Guid _id;
		private SnippetGroupViewModel _parent;
		private int _sort;
		private bool _isVisible = true;
		private DateTime _createdOnUtc;
		private DateTime _modifiedOnUtc;
		private string _modifiedBy;
		private string _createdBy;
		private ItemObservableCollection<BaseLocalizationViewModel> _localization;
		private ObservableCollection<PermissionViewModel> _permissions;
		private bool _isSelected;

		#endregion private member

		#region constructor

		/// <summary>
		/// Localization and Permissions are assigned through their setters so that the change
		/// handlers are attached from the start.
		/// </summary>
		public BaseSnippetViewModel(MainSnippetViewModel mainViewModel)
		{
			MainViewModel = mainViewModel;
			// The culture parameter is passed to the execute method only; the can-execute
			// predicates ignore it.
			InsertCommand = new DelegateCommand<CultureInfo>(ManageInsert, p => CanInsertSnippet());
			InsertOneLevelCommand = new DelegateCommand<CultureInfo>(ManageInsertOneLevel, p => CanInsertSnippetOneLevel());
			InsertAsLinkCommand = new DelegateCommand(InsertSnippetAsLink, CanInsertSnippetAsLink);
			InsertAllLanguagesCommand = new DelegateCommand(InsertAllLanguages);
			Permissions = new ObservableCollection<PermissionViewModel>();
			Localization = new ItemObservableCollection<BaseLocalizationViewModel>();
		}


		/// <summary>
		/// Adding or removing entries can change which localization GetCurrentLocalization picks,
		/// so all three values derived from it are raised again.
		/// </summary>
		private void Localization_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(DisplayTitle));
			RaisePropertyChanged(nameof(Description));
			RaisePropertyChanged(nameof(HasDescription));
		}
		/// <summary>
		/// Makes the base notification method callable from other types in this assembly.
		/// </summary>
		internal void RaisePropertyChanged(params string[] propertyNames)
		{
			base.RaisePropertyChanged(propertyNames);
		}

		/// <summary>
		/// A Name edit raises only DisplayTitle, and a Description edit raises Description and
		/// HasDescription.
		/// </summary>
		private void Localization_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Name")
			{
				RaisePropertyChanged(nameof(DisplayTitle));
			}
			else if (e.PropertyName == "Description")
			{
				RaisePropertyChanged(nameof(Description));
				RaisePropertyChanged(nameof(HasDescription));
			}
		}

		#endregion constructor

		#region public properties

		public virtual string DisplayTitle => GetCurrentUiName(Localization);
		public virtual string Description => GetCurrentUiDescription(Localization);

		public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

		public abstract bool IsSnippetGroup { get; }

		public abstract bool IsSnippet { get; }


		public Guid Id
		{
			get => _id;
			set => RaisePropertyChanged(ref _id, value);
		}

		/// <summary>
		/// Null for a root node.
		/// </summary>
		public Guid? ParentId => _parent?.Id;

		public DelegateCommand<CultureInfo> InsertCommand { get; }

		public DelegateCommand<CultureInfo> InsertOneLevelCommand { get; }


		public DelegateCommand InsertAsLinkCommand { get; }

		public DelegateCommand InsertAllLanguagesCommand { get; }

		private void ManageInsert(CultureInfo cultureInfo)
		{
			// The full insert passes null as the second argument, while ManageInsertOneLevel
			// passes 1.
			MainViewModel.ManageInsert(cultureInfo, null);
		}

		private void ManageInsertOneLevel(CultureInfo cultureInfo)
		{
			MainViewModel.ManageInsert(cultureInfo, 1);
		}

		private void InsertAllLanguages()
		{
			MainViewModel.InsertSnippetWithAllLanguages();
		}


		private void InsertSnippetAsLink()
		{
			MainViewModel.InsertSnippetAsLink();
		}

		private bool CanInsertSnippet()
		{
			// Root nodes are never insertable. A group qualifies only if the main view model finds
			// a snippet among its descendants at any depth.
			return !IsRoot && (IsSnippet || MainViewModel.HasAnyChildSnippetsRecursively(this));
		}

		private bool CanInsertSnippetOneLevel()
		{
			// Only direct children are checked, and there is no IsSnippet shortcut.
			return !IsRoot && MainViewModel.HasAnyChildSnippets(this);
		}

		private bool CanInsertSnippetAsLink()
		{
			// Outside design mode this always returns false. Inside it, the parent's Usage string
			// is compared to the enum name of SnippetUsage.Private.
			if (MainViewModel.IsDesignMode)
				return Parent.Usage != SnippetUsage.Private.ToString();
			else
				return false;
		}

		public string InsertSnippetText
		{
			get
			{
				// Multi-selection takes priority. With two selected items the text is the
				// selection label, and with only groups selected the folder label is used.
				if (MainViewModel.SelectedSnippets.Count > 1)
					return Resource.SnippetMenuInsertSelection;
				if (IsSnippetGroup && MainViewModel.SelectedSnippets.All(s => s.IsSnippetGroup) == true)
					return Resource.SnippetMenuInsertFolder;
				return Resource.SnippetMenuInsert;
			}
		}

		public SnippetGroupViewModel Parent
		{
			get => _parent;
			set
			{
				RaisePropertyChanged(ref _parent, value);
				// ParentId is derived from the parent, so it is raised as well.
				RaisePropertyChanged(nameof(ParentId));
			}
		}

		public int Sort
		{
			get => _sort;
			set => RaisePropertyChanged(ref _sort, value);
		}

		public ItemObservableCollection<BaseLocalizationViewModel> Localization
		{
			get => _localization;
			set {
				// The handlers are detached from the outgoing collection before it is replaced, so
				// it stops driving this object's notifications.
				if (_localization != null)
				{
					Localization.ItemPropertyChanged -= Localization_ItemPropertyChanged;
					Localization.CollectionChanged -= Localization_CollectionChanged;
				}
				RaisePropertyChanged(ref _localization, value);
				if (_localization != null)
				{
					Localization.ItemPropertyChanged += Localization_ItemPropertyChanged;
					Localization.CollectionChanged += Localization_CollectionChanged;
				}

				// The whole source collection changed, so the derived values are raised even if no
				// handler fires.
				RaisePropertyChanged(nameof(DisplayTitle));
				RaisePropertyChanged(nameof(Description));
				RaisePropertyChanged(nameof(HasDescription));
			}
		}

		/// <summary>
		/// Get name from localization that empty name is filter
		/// </summary>
		protected string GetCurrentUiName(IEnumerable<BaseLocalizationViewModel> localizations)
		{
			// Falls back to the no-title resource when no localization has a non-blank name.
			return GetCurrentLocalization(localizations)?.Name ?? Resource.SnippetNoTitle;
		}

		/// <summary>
		/// Get description from localization that empty descriptions are filter
		/// </summary>
		protected string GetCurrentUiDescription(IEnumerable<BaseLocalizationViewModel> localizations)
		{
			return GetCurrentLocalization(localizations)?.Description;
		}

		/// <summary>
		/// Get localization for the current UI language; localizations with empty names are filtered
		/// </summary>
		protected BaseLocalizationViewModel GetCurrentLocalization(IEnumerable<BaseLocalizationViewModel> localizations)
		{
			// Entries with blank names are dropped before matching. For example, with a German
			// entry that has an empty name and an English entry named "Letter", under a German UI
			// culture the German entry is skipped and the English one is returned as the first
			// remaining entry.
			var localizationsWithDescriptions = localizations.Where(l => string.IsNullOrWhiteSpace(l.Name) == false);
			// Matching uses exact LCIDs, so a neutral or sibling culture does not count as a
			// match. Language.Culture is cast to CultureInfo.
			return localizationsWithDescriptions.FirstOrDefault(l => ((CultureInfo)l.Language.Culture).LCID == Thread.CurrentThread.CurrentUICulture.LCID)
					?? localizationsWithDescriptions.FirstOrDefault();

		}

		/// <summary>
		/// The base type reports not expanded and ignores writes; overriding types can supply real
		/// state.
		/// </summary>
		public virtual bool IsExpanded
		{
			get => false;
			set { }
		}

		public bool IsSelected
		{
			get => _isSelected;
			set => RaisePropertyChanged(ref _isSelected, value);
		}

		public DateTime CreatedOn
		{
			// Converts the stored UTC value for display; the setter on CreatedOnUtc raises this
			// property too.
			get => _createdOnUtc.ToLocalTime();
		}

		public DateTime CreatedOnUtc
		{
			get => _createdOnUtc;
			set
			{
				RaisePropertyChanged(ref _createdOnUtc, value);
				RaisePropertyChanged(nameof(CreatedOn));
			}
		}

		public DateTime ModifiedOn
		{
			get => _modifiedOnUtc.ToLocalTime();
		}

		public DateTime ModifiedOnUtc
		{
			get => _modifiedOnUtc;
			set
			{
				RaisePropertyChanged(ref _modifiedOnUtc, value);
				RaisePropertyChanged(nameof(ModifiedOn));
			}
		}

		public string ModifiedBy
		{
			get => _modifiedBy;
			set => RaisePropertyChanged(ref _modifiedBy, value);
		}

		public string CreatedBy
		{
			get => _createdBy;
			set => RaisePropertyChanged(ref _createdBy, value);
		}

		public MainSnippetViewModel MainViewModel { get; }

		public ObservableCollection<PermissionViewModel> Permissions
		{
			get => _permissions;
			set
			{
				if (_permissions != null)
				{
					// Unsubscribes from the old collection so its changes no longer raise
					// HasPermissions here.
					_permissions.CollectionChanged -= _permissions_CollectionChanged;
				}

				RaisePropertyChanged(ref _permissions, value);

				if (_permissions != null)
				{
					_permissions.CollectionChanged += _permissions_CollectionChanged;
				}
			}
		}

		private void _permissions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(HasPermissions));
		}

		public bool HasPermissions
		{
			// Reflects the current collection, which is kept up to date through
			// _permissions_CollectionChanged.
			get => Permissions.Any();
		}

		/// <summary>
		/// Copies state from one node to another through the setters, so notifications fire and
		/// handlers are rewired. Localizations and permissions are cloned item by item into new
		/// collections. Parent is shared by reference.
		/// </summary>
		protected static void ApplyProperties(BaseSnippetViewModel source, BaseSnippetViewModel target)
		{
			target.CreatedBy = source.CreatedBy;
			target.CreatedOnUtc = source.CreatedOnUtc;
			target.Id = source.Id;
			target.Localization = new ItemObservableCollection<BaseLocalizationViewModel>(source.Localization.Select(l => l.Clone()));
			target.Permissions = new ObservableCollection<PermissionViewModel>(source.Permissions.Select(l => l.Clone()));
			target.ModifiedBy = source.ModifiedBy;
			target.ModifiedOnUtc = source.ModifiedOnUtc;
			target.Parent = source.Parent;
			target.Sort = source.Sort;
		}

		public bool IsRoot => Parent == null;

		public bool IsVisible
		{
			get => _isVisible;
			set => RaisePropertyChanged(ref _isVisible, value);
		}

		public SnippetType SnippetType { get; set; }

		public BitmapImage SnippetIcon
		{
			get
			{
				switch (SnippetType)
				{
					case SnippetType.RichText:
						return ImageDictionary.Image;
					case SnippetType.OpenXml:
						return ImageDictionary.OpenXml;
					case SnippetType.Text:
					default:
						// Text and any unlisted SnippetType value both get the plain-text icon.
						return ImageDictionary.PlainText;
				}
			}
		}

		#endregion public properties

		#region public methods

		/// <summary>
		/// A root node cannot be moved. Otherwise the snippets container's write check on the
		/// parent group decides.
		/// </summary>
		public bool CanMove()
		{
			if (ParentId.HasValue)
			{
				return MainViewModel.SnippetsContainer.CanWriteSnippetGroup(ParentId.Value);
			}

			return false;
		}

		#endregion public methods
	}
}
