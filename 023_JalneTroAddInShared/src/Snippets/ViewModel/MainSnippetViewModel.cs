using GongSolutions.Wpf.DragDrop;
using JalneTro.AddIn.Shared.Settings;
using JalneTro.Controls.Helper;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.IPC;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Settings;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.Repository;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
	/// <summary>
	/// View model of the snippet pane: loads the library from the client program, shows it as a
	/// tree with the favourites on top, filters it by the search term and inserts, links, moves,
	/// edits and deletes its entries. Every change is saved through the client and then the
	/// library is loaded again.
	/// </summary>
	public class MainSnippetViewModel : BaseViewModel
	{
		#region private member

		private Task _loadTask;
		private bool _isInitialized;
		private bool _isLoading;
		private bool _isSearching;
		private string _searchTerm;
		private LanguageItem[] _documentLanguages = new LanguageItem[0];
		private LanguageItem _selectedLanguage;
		private LanguageItem[] _uiLanguages = new LanguageItem[0];
		private string _userName;

		#endregion private member

		#region constructor

		public MainSnippetViewModel()
		{
			UiDispatcher = Dispatcher.CurrentDispatcher;
			DragAndDropSupport = new SnippetDragAndDropSupport(this);
			RefreshCommand = new DelegateCommand(Reload, () => AppConnector != null);
		}

		#endregion constructor

		#region public properties

		public ISnippetAppConnector AppConnector { get; private set; }

		public SnippetContainer<SnippetData, Snippet, SnippetGroup> SnippetsContainer { get; private set; }

		/// <summary>
		/// The root groups: favourites first, then one per usage.
		/// </summary>
		public ObservableCollection<SnippetGroupViewModel> Snippets { get; } = new ObservableCollection<SnippetGroupViewModel>();

		public SnippetDragAndDropSupport DragAndDropSupport { get; }

		public Dispatcher UiDispatcher { get; }

		public DelegateCommand RefreshCommand { get; }

		public bool IsDesignMode => AppConnector?.IsDesignMode == true;

		public bool IsOnPremises { get; private set; }

		public bool IsInitialized
		{
			get => _isInitialized;
			private set => RaisePropertyChanged(ref _isInitialized, value);
		}

		public bool IsLoading
		{
			get => _isLoading;
			private set
			{
				RaisePropertyChanged(ref _isLoading, value);
				RaisePropertyChanged(nameof(IsLoadingOrSearching));
			}
		}

		public bool IsSearching
		{
			get => _isSearching;
			private set
			{
				RaisePropertyChanged(ref _isSearching, value);
				RaisePropertyChanged(nameof(IsLoadingOrSearching));
			}
		}

		public bool IsLoadingOrSearching => IsLoading || IsSearching;

		public string SearchTerm
		{
			get => _searchTerm;
			set
			{
				if (RaisePropertyChanged(ref _searchTerm, value))
				{
					ApplySearch();
				}
			}
		}

		public LanguageItem[] DocumentLanguages
		{
			get => _documentLanguages;
			private set => RaisePropertyChanged(ref _documentLanguages, value);
		}

		/// <summary>
		/// The language snippets are inserted in.
		/// </summary>
		public LanguageItem SelectedLanguage
		{
			get => _selectedLanguage;
			set => RaisePropertyChanged(ref _selectedLanguage, value);
		}

		public List<BaseSnippetViewModel> SelectedSnippets => AllItems().Where(i => i.IsSelected).ToList();

		#endregion public properties

		#region loading

		/// <summary>
		/// Loads the library once; later calls return the same load. The document language given
		/// becomes the selected language.
		/// </summary>
		public Task Initialize(ISnippetAppConnector appConnector, int documentLcid)
		{
			AppConnector = appConnector;
			RefreshCommand.RaiseCanExecuteChanged();
			return _loadTask ?? (_loadTask = LoadAsync(documentLcid));
		}

		private void Reload()
		{
			_loadTask = LoadAsync(SelectedLanguage?.Culture.LCID ?? AppConnector.GetDocumentLcid());
		}

		private async Task LoadAsync(int documentLcid)
		{
			var expandedIds = IsInitialized ? ExpandedGroupIds() : ReadExpandedGroupIdsFromSettings();
			var includeDesignerSnippets = IsDesignMode;
			IsLoading = true;
			try
			{
				var (container, languages, isOnPremises, user) = await Task.Run(() =>
				{
					using (var client = CreateClient())
					{
						return (client.Service.GetAllSnippets(includeDesignerSnippets), client.Service.GetLanguages(),
							client.Service.IsOnPremises(), client.Service.GetUser());
					}
				});

				SnippetsContainer = container;
				IsOnPremises = isOnPremises;
				_userName = user?.LoginName;
				_uiLanguages = LanguageItem.CreateLanguageItems(languages.Where(l => l.IsUserLanguage).OrderBy(l => l.Sort)
					.Select(l => (l.GetCultureInfo(), l.IsDefaultUiLanguage)), LanguageItem.LanguageType.Ui).ToArray();
				DocumentLanguages = LanguageItem.CreateLanguageItems(languages.Where(l => l.IsDocumentLanguage).OrderBy(l => l.Sort)
					.Select(l => (l.GetCultureInfo(), l.IsDefaultDocumentLanguage)), LanguageItem.LanguageType.User).ToArray();
				SelectedLanguage = DocumentLanguages.FirstOrDefault(l => l.Culture.LCID == documentLcid)
					?? DocumentLanguages.FirstOrDefault(l => l.IsDefault) ?? DocumentLanguages.FirstOrDefault();

				BuildTree(expandedIds);
				IsInitialized = true;
			}
			catch (Exception ex)
			{
				// The next Initialize tries again, e.g. once the client program runs.
				_loadTask = null;
				Trace.TraceError("Loading the snippets failed: {0}", ex.ToMessageStack());
			}
			finally
			{
				IsLoading = false;
			}
		}

		private static JalneTroClientServiceProxy CreateClient()
		{
			return new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback());
		}

		/// <summary>
		/// Saves a change through the client, then loads the library again.
		/// </summary>
		private void Change(Action<IJalneTroClientService> change)
		{
			using (var client = CreateClient())
			{
				change(client.Service);
			}

			Reload();
		}

		private void BuildTree(ISet<Guid> expandedIds)
		{
			// The favourites group is no group of the library: Guid.Empty tells it apart.
			var favorites = new SnippetGroupViewModel(this) { Id = Guid.Empty, Usage = "Favorite", IsFavoriteGroup = true };
			var roots = SnippetsContainer.ConvertHierarchy<SnippetViewModel, SnippetGroupViewModel, BaseSnippetViewModel>(
				s => (true, ToViewModel(s)), ToViewModel, (group, child) =>
				{
					child.Parent = group;
					group.Children.Add(child);
				}).ToList();

			// A favourite shows a copy that keeps its own group as Parent, so its rights are its own.
			foreach (var snippet in roots.SelectMany(Descendants).OfType<SnippetViewModel>().Where(s => s.IsFavorite).ToList())
			{
				var copy = snippet.Clone();
				copy.SnippetType = snippet.SnippetType;
				favorites.Children.Add(copy);
			}

			Snippets.Clear();
			Snippets.Add(favorites);
			roots.ForEach(Snippets.Add);
			foreach (var group in AllItems().OfType<SnippetGroupViewModel>())
			{
				group.IsExpanded = expandedIds.Contains(group.Id);
			}

			ApplySearch();
		}

		private SnippetGroupViewModel ToViewModel(SnippetGroup group)
		{
			var viewModel = new SnippetGroupViewModel(this)
			{
				Id = group.Id,
				Sort = group.Sort,
				Usage = group.Usage,
				CreatedBy = group.CreatedBy,
				CreatedOnUtc = group.CreatedOnUtc,
				ModifiedBy = group.ModifiedBy,
				ModifiedOnUtc = group.ModifiedOnUtc
			};
			foreach (var text in group.LocalizedText ?? new SnippetGroupLocalization[0])
			{
				viewModel.Localization.Add(new BaseLocalizationViewModel { Language = LanguageFor(text.Lcid), Name = text.Name, Description = text.Description });
			}

			foreach (var permission in group.Permissions ?? new SnippetGroupPermission[0])
			{
				viewModel.Permissions.Add(ToViewModel(permission.Account, permission));
			}

			return viewModel;
		}

		private SnippetViewModel ToViewModel(Snippet snippet)
		{
			var data = SnippetsContainer.GetDataForSnippet(snippet.Id).ToList();
			var viewModel = new SnippetViewModel(this)
			{
				Id = snippet.Id,
				Sort = snippet.Sort,
				CreatedBy = snippet.CreatedBy,
				CreatedOnUtc = snippet.CreatedOnUtc,
				ModifiedBy = snippet.ModifiedBy,
				ModifiedOnUtc = snippet.ModifiedOnUtc,
				SnippetType = data.Select(d => ((ISnippetData)d).Type).FirstOrDefault(),
				AvailableTranslation = new HashSet<int>(data.Select(d => d.LCID)),
				IsFavorite = SnippetsContainer.IsFavorite(snippet.Id),
				// Available first: making it unavailable would clear the autotext.
				IsAutoTextAvailable = true,
				AutoText = snippet.AutoTextName,
				IsAutoText = snippet.IsAutoText
			};
			foreach (var text in snippet.LocalizedText ?? new SnippetLocalization[0])
			{
				viewModel.Localization.Add(new SnippetLocalizationViewModel
				{
					Language = LanguageFor(text.Lcid),
					Name = text.Name,
					Description = text.Description,
					SearchKeywords = text.SearchKeywords
				});
			}

			foreach (var permission in snippet.Permissions ?? new SnippetPermission[0])
			{
				viewModel.Permissions.Add(ToViewModel(permission.Account, permission));
			}

			return viewModel;
		}

		private static PermissionViewModel ToViewModel(SecurityAccount account, IPermission permission)
		{
			return new PermissionViewModel
			{
				AccountId = account.Id,
				AccountType = account.AccountType,
				SID = account.SID,
				Text = account.Name,
				HasModifyPermission = permission.HasModifyPermission,
				HasUsingPermission = permission.HasUsingPermission
			};
		}

		private static SecurityAccount ToAccount(PermissionViewModel permission)
		{
			return new SecurityAccount { Id = permission.AccountId, AccountType = permission.AccountType, SID = permission.SID, Name = permission.Text };
		}

		/// <summary>
		/// The user interface language of the LCID, or the bare culture when it is none of them.
		/// </summary>
		private LanguageItem LanguageFor(int lcid)
		{
			return _uiLanguages.FirstOrDefault(l => l.Culture.LCID == lcid)
				?? LanguageItem.CreateLanguageItems(new[] { (new CultureInfo(lcid), false) }, LanguageItem.LanguageType.Ui, true).Single();
		}

		private Snippet ToSnippet(SnippetViewModel viewModel)
		{
			var snippet = SnippetsContainer.GetSnippet(viewModel.Id)
				?? new Snippet { Id = viewModel.Id, SnippetId = viewModel.Id, CreatedBy = _userName, CreatedOnUtc = DateTime.UtcNow };
			snippet.SnippetGroupId = viewModel.ParentId.Value;
			snippet.Sort = viewModel.Sort;
			snippet.AutoTextName = viewModel.IsAutoText ? viewModel.AutoText : null;
			snippet.LocalizedText = viewModel.Localization.Where(l => l.IsSet).Select(l => new SnippetLocalization
			{
				Lcid = l.Language.Culture.LCID,
				Name = l.Name,
				Description = l.Description,
				SearchKeywords = (l as SnippetLocalizationViewModel)?.SearchKeywords
			}).ToList();
			snippet.Permissions = viewModel.Permissions.Select(p => new SnippetPermission
			{
				Account = ToAccount(p),
				HasModifyPermission = p.HasModifyPermission,
				HasUsingPermission = p.HasUsingPermission
			}).ToList();
			snippet.ModifiedBy = _userName;
			snippet.ModifiedOnUtc = DateTime.UtcNow;
			return snippet;
		}

		private SnippetGroup ToSnippetGroup(SnippetGroupViewModel viewModel)
		{
			var group = SnippetsContainer.GetSnippetGroup(viewModel.Id)
				?? new SnippetGroup { Id = viewModel.Id, CreatedBy = _userName, CreatedOnUtc = DateTime.UtcNow };
			group.ParentId = viewModel.ParentId;
			group.Sort = viewModel.Sort;
			group.Usage = viewModel.Usage;
			group.LocalizedText = viewModel.Localization.Where(l => l.IsSet).Select(l => new SnippetGroupLocalization
			{
				Lcid = l.Language.Culture.LCID,
				Name = l.Name,
				Description = l.Description
			}).ToList();
			group.Permissions = viewModel.Permissions.Select(p => new SnippetGroupPermission
			{
				Account = ToAccount(p),
				HasModifyPermission = p.HasModifyPermission,
				HasUsingPermission = p.HasUsingPermission
			}).ToList();
			group.ModifiedBy = _userName;
			group.ModifiedOnUtc = DateTime.UtcNow;
			return group;
		}

		#endregion loading

		#region tree

		private IEnumerable<BaseSnippetViewModel> AllItems()
		{
			return Snippets.SelectMany(Descendants);
		}

		/// <summary>
		/// The item and everything below it.
		/// </summary>
		private static IEnumerable<BaseSnippetViewModel> Descendants(BaseSnippetViewModel item)
		{
			var children = (item as SnippetGroupViewModel)?.Children ?? Enumerable.Empty<BaseSnippetViewModel>();
			return new[] { item }.Concat(children.SelectMany(Descendants));
		}

		/// <summary>
		/// The snippets of an item: itself, or those of a group down to depth levels (null: all).
		/// </summary>
		private static IEnumerable<SnippetViewModel> CollectSnippets(BaseSnippetViewModel item, int? depth)
		{
			if (item is SnippetViewModel snippet)
			{
				return new[] { snippet };
			}

			if (depth == 0)
			{
				return Enumerable.Empty<SnippetViewModel>();
			}

			return ((SnippetGroupViewModel)item).Children.SelectMany(c => CollectSnippets(c, c.IsSnippet ? depth : depth - 1));
		}

		public bool HasAnyChildSnippets(BaseSnippetViewModel item)
		{
			return item is SnippetGroupViewModel group && group.Children.Any(c => c.IsSnippet);
		}

		public bool HasAnyChildSnippetsRecursively(BaseSnippetViewModel item)
		{
			return item is SnippetGroupViewModel group && group.Children.Any(c => c.IsSnippet || HasAnyChildSnippetsRecursively(c));
		}

		/// <summary>
		/// Shows the items whose name, description or keywords hold the search term, with the groups
		/// above them, opened; the root groups always stay.
		/// </summary>
		private void ApplySearch()
		{
			IsSearching = true;
			foreach (var root in Snippets)
			{
				Filter(root);
				root.IsVisible = true;
			}

			IsSearching = false;
		}

		private bool Filter(BaseSnippetViewModel item)
		{
			var searching = !string.IsNullOrWhiteSpace(SearchTerm);
			var visible = !searching || item.Localization.Any(l =>
				new[] { l.Name, l.Description, (l as SnippetLocalizationViewModel)?.SearchKeywords }
					.Any(t => t?.IndexOf(SearchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0));
			if (item is SnippetGroupViewModel group)
			{
				var anyChildVisible = group.Children.Select(Filter).ToList().Contains(true);
				if (searching && anyChildVisible)
				{
					group.IsExpanded = true;
				}

				visible |= anyChildVisible;
			}

			item.IsVisible = visible;
			return visible;
		}

		private ISet<Guid> ExpandedGroupIds()
		{
			return new HashSet<Guid>(AllItems().OfType<SnippetGroupViewModel>().Where(g => g.IsExpanded).Select(g => g.Id));
		}

		private static ISet<Guid> ReadExpandedGroupIdsFromSettings()
		{
			var ids = JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.ExpandedSnippetGroupIds ?? string.Empty;
			return new HashSet<Guid>(ids.Split(',').Where(s => Guid.TryParse(s, out _)).Select(Guid.Parse));
		}

		public void WriteExpandedSnippetGroupIdsIntoSettings()
		{
			// Before the first load there is no tree, and the stored groups stay.
			if (!IsInitialized)
			{
				return;
			}

			JalneTroSettingsProvider<JalneTroAddInSettings>.Settings.ExpandedSnippetGroupIds = string.Join(",", ExpandedGroupIds());
			JalneTroSettingsProvider<JalneTroAddInSettings>.SaveSettings();
		}

		#endregion tree

		#region inserting

		private int CurrentLcid => SelectedLanguage?.Culture.LCID ?? AppConnector.GetDocumentLcid();

		/// <summary>
		/// The data in the language; else in the default document language; else the lowest LCID.
		/// </summary>
		private SnippetData DataFor(Guid snippetId, int lcid)
		{
			var defaultLcid = DocumentLanguages.FirstOrDefault(l => l.IsDefault)?.Culture.LCID;
			return SnippetsContainer.GetDataForSnippet(snippetId)
				.OrderBy(d => d.LCID == lcid ? 0 : d.LCID == defaultLcid ? 1 : 2).ThenBy(d => d.LCID).FirstOrDefault();
		}

		/// <summary>
		/// Inserts the data as one undo step, each page after a page break at the end of the
		/// document; stops at the first insert the document refuses.
		/// </summary>
		private bool InsertPages(IEnumerable<IList<SnippetData>> pages, Action beforeInsert = null)
		{
			using (var client = CreateClient())
			using (AppConnector.GetEditScope(Resource.SnippetInsertionUndoAction))
			{
				beforeInsert?.Invoke();
				var first = true;
				foreach (var page in pages.Where(p => p.Count > 0))
				{
					if (!first && !AppConnector.CreateNewPageAtTheEnd())
					{
						return false;
					}

					first = false;
					foreach (var data in page)
					{
						if (!AppConnector.Insert(data.Type, data.BlobContentType, data.BlobEncoding, client.Service.GetSnippetData(data.Id)))
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Inserts the selected snippets and those of the selected groups down to depth levels
		/// (null: all), in the culture given or else in the selected language.
		/// </summary>
		public void ManageInsert(CultureInfo culture = null, int? depth = null)
		{
			var lcid = culture?.LCID ?? CurrentLcid;
			var data = SelectedSnippets.SelectMany(s => CollectSnippets(s, depth)).Select(s => DataFor(s.Id, lcid)).Where(d => d != null).ToList();
			InsertPages(new[] { data });
		}

		/// <summary>
		/// Inserts the selection once per document language that has data, each on a new page.
		/// </summary>
		public void InsertSnippetWithAllLanguages()
		{
			var snippets = SelectedSnippets.SelectMany(s => CollectSnippets(s, null)).ToList();
			InsertPages(DocumentLanguages.Select(l => (IList<SnippetData>)snippets
				.Select(s => SnippetsContainer.GetDataForSnippet(s.Id).FirstOrDefault(d => d.LCID == l.Culture.LCID))
				.Where(d => d != null).ToList()));
		}

		public void InsertSnippetAsLink()
		{
			foreach (var snippet in SelectedSnippets.OfType<SnippetViewModel>())
			{
				if (!AppConnector.InsertLink(snippet.Id))
				{
					return;
				}
			}
		}

		/// <summary>
		/// Replaces the selection, or the longest word or words before the cursor, that names an
		/// autotext snippet by that snippet.
		/// </summary>
		public bool ExpandSelectionToSnippet()
		{
			if (!IsInitialized)
			{
				return false;
			}

			var (behindCursor, text) = AppConnector.GetSelectedOrBehindCurosrText(SnippetsContainer.MaxAutoTextNameLength);
			text = behindCursor ? text ?? string.Empty : (text ?? string.Empty).Trim();
			// A selection must be the name as a whole; before the cursor the name starts a word.
			for (var i = 0; i < (behindCursor ? text.Length : Math.Min(1, text.Length)); i++)
			{
				var key = text.Substring(i).ToLowerInvariant();
				var snippet = i > 0 && !char.IsWhiteSpace(text[i - 1]) ? null : SnippetsContainer.GetSnippetByAutoText(key);
				var data = snippet == null ? null : DataFor(snippet.Id, CurrentLcid);
				if (data != null)
				{
					return InsertPages(new[] { new[] { data } }, () => AppConnector.ClearWord(key.Length));
				}
			}

			return false;
		}

		/// <summary>
		/// After snippets were dragged into the document, replaces the dropped marker by them.
		/// </summary>
		public void PostProcessDragAndDrop(IEnumerable<BaseSnippetViewModel> snippets, IDragInfo dragInfo)
		{
			var lcid = CurrentLcid;
			var data = snippets.SelectMany(s => CollectSnippets(s, null)).Select(s => DataFor(s.Id, lcid)).Where(d => d != null).ToList();
			using (var client = CreateClient())
			using (AppConnector.GetEditScope(Resource.SnippetInsertionUndoAction))
			{
				AppConnector.PostProcess(data.Select(d => (d, client.Service.GetSnippetData(d.Id))).ToList());
			}
		}

		#endregion inserting

		#region editing

		private bool ShowDialog(Window window)
		{
			new WindowInteropHelper(window) { Owner = AppConnector.GetActiveOfficeWindow() };
			return window.ShowDialog() == true;
		}

		private static bool Confirm(string caption, string prompt, BaseSnippetViewModel item)
		{
			return MessageBox.Show(string.Format(prompt, item.DisplayTitle), caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
		}

		/// <summary>
		/// Shows the properties of the item, with a name entry for every user interface language;
		/// null when the user cancelled.
		/// </summary>
		private SnippetPropertiesViewModel EditProperties(BaseSnippetViewModel item, bool isNew, SnippetTypeViewModel[] types)
		{
			foreach (var language in _uiLanguages.Where(u => item.Localization.All(l => l.Language.Culture.LCID != u.Culture.LCID)))
			{
				item.Localization.Add(item.IsSnippet ? new SnippetLocalizationViewModel { Language = language } : new BaseLocalizationViewModel { Language = language });
			}

			var documentLanguages = DocumentLanguageItems(types.FirstOrDefault()?.RecognizedLcid, types.Where(t => t.ActualLcid.HasValue).Select(t => t.ActualLcid.Value));
			var properties = new SnippetPropertiesViewModel(item)
			{
				IsNew = isNew,
				AvailableDocumentLanguages = documentLanguages,
				AvailableTypes = types,
				AvailableUiLanguages = _uiLanguages,
				CanEditPermissions = ((item as SnippetGroupViewModel)?.Usage ?? item.Parent?.Usage) == SnippetUsage.Public.ToString(),
				SelectedType = types.FirstOrDefault(),
				SelectedDataLanguage = documentLanguages.FirstOrDefault(l => l.Culture.LCID == types.FirstOrDefault()?.ActualLcid) ?? documentLanguages.FirstOrDefault(),
				SelectedLocalization = item.Localization.FirstOrDefault(l => l.Language.Culture.LCID == Thread.CurrentThread.CurrentUICulture.LCID) ?? item.Localization.FirstOrDefault(),
				SelectedPermission = item.Permissions.FirstOrDefault()
			};

			return ShowDialog(new SnippetsPropertiesWindow { DataContext = properties }) ? properties : null;
		}

		private SnippetLanguageItem[] DocumentLanguageItems(int? recognizedLcid, IEnumerable<int> existingLcids)
		{
			return SnippetLanguageItem.CreateLanguageItemCanBeRecognized(DocumentLanguages.Select(l => ((CultureInfo)l.Culture, l.IsDefault)).ToList(),
				LanguageItem.LanguageType.User, recognizedLcid, new HashSet<int>(existingLcids)).ToArray();
		}

		private SnippetTypeViewModel[] TypesOf(Guid snippetId)
		{
			return SnippetsContainer.GetDataForSnippet(snippetId).Select(d => new SnippetTypeViewModel(d.Type, ((ISnippetData)d).Type, 0, null, d.LCID,
				d.BlobContentType, d.CreatedBy, d.ModifiedBy, d.CreatedOnUtc.ToLocalTime(), d.ModifiedOnUtc.ToLocalTime())).ToArray();
		}

		/// <summary>
		/// The dropped content as the type of snippet it makes: Word content, RTF, text or else an
		/// image.
		/// </summary>
		private SnippetTypeViewModel ReadDroppedData(IDataObject data, int? recognizedLcid)
		{
			var openXml = AppConnector.GrabOpenXmlIncludingImagePart(data);
			var (type, content) = openXml != null ? (SnippetType.OpenXml, (object)openXml)
				: data.GetDataPresent(DataFormats.Rtf) ? (SnippetType.RichText, data.GetData(DataFormats.Rtf))
				: data.GetDataPresent(DataFormats.UnicodeText) ? (SnippetType.Text, data.GetData(DataFormats.UnicodeText))
				: (SnippetType.Image, data);
			return new SnippetTypeViewModel(type.ToString(), type, content, 0, recognizedLcid, CurrentLcid);
		}

		public void EditSnippet(SnippetViewModel snippet)
		{
			var copy = snippet.Clone();
			if (EditProperties(copy, false, TypesOf(snippet.Id)) != null)
			{
				Change(service => service.SaveSnippets(ToSnippet(copy)));
			}
		}

		public void EditGroup(SnippetGroupViewModel group)
		{
			var copy = group.Clone();
			if (EditProperties(copy, false, new SnippetTypeViewModel[0]) != null)
			{
				Change(service => service.SaveSnippetGroups(ToSnippetGroup(copy)));
			}
		}

		public void CreateNewGroup(SnippetGroupViewModel parent)
		{
			var group = new SnippetGroupViewModel(this) { Id = Guid.NewGuid(), Parent = parent, Usage = parent.Usage, Sort = parent.Children.Count };
			if (EditProperties(group, true, new SnippetTypeViewModel[0]) != null)
			{
				Change(service => service.SaveSnippetGroups(ToSnippetGroup(group)));
			}
		}

		public void DeleteSnippet(SnippetViewModel snippet)
		{
			if (Confirm(Resource.SnippetDeleteCaption, Resource.SnippetDeletePrompt, snippet))
			{
				Change(service => service.DeleteSnippets(new[] { snippet.Id }));
			}
		}

		public void DeleteSnippetGroup(SnippetGroupViewModel group)
		{
			if (Confirm(Resource.SnippetDeleteGroupCaption, Resource.SnippetDeleteGroupPrompt, group))
			{
				Change(service => service.DeleteSnippetGroups(new[] { group.Id }));
			}
		}

		public void AddFavorite(SnippetViewModel snippet)
		{
			Change(service => service.SetSnippetFavorite(SnippetsContainer.GetSnippet(snippet.Id).SnippetId, true));
		}

		public void RemoveFavorite(SnippetViewModel snippet)
		{
			Change(service => service.SetSnippetFavorite(SnippetsContainer.GetSnippet(snippet.Id).SnippetId, false));
		}

		/// <summary>
		/// Puts the item into the group, before or after the target item or else at the end, and
		/// numbers the group's items anew. A group moved to another usage takes it on, with all its
		/// subgroups.
		/// </summary>
		public void MoveIntoGroup(BaseSnippetViewModel item, SnippetGroupViewModel targetGroup, BaseSnippetViewModel targetItem, RelativeInsertPosition position)
		{
			Change(service => SaveOrder(service, item, targetGroup, targetItem, position));
		}

		private void SaveOrder(IJalneTroClientService service, BaseSnippetViewModel item, SnippetGroupViewModel targetGroup, BaseSnippetViewModel targetItem, RelativeInsertPosition position)
		{
			var items = targetGroup.Children.Where(c => c.Id != item.Id).ToList();
			var index = items.FindIndex(c => c.Id == targetItem?.Id);
			index = position == RelativeInsertPosition.TargetItemCenter || index < 0 ? items.Count
				: position == RelativeInsertPosition.AfterTargetItem ? index + 1 : index;
			items.Insert(index, item);

			var snippets = new List<Snippet>();
			var groups = new Dictionary<Guid, SnippetGroup>();
			foreach (var subGroup in Descendants(item).OfType<SnippetGroupViewModel>())
			{
				groups[subGroup.Id] = SnippetsContainer.GetSnippetGroup(subGroup.Id);
				groups[subGroup.Id].Usage = targetGroup.Usage;
			}

			for (var i = 0; i < items.Count; i++)
			{
				if (items[i] is SnippetViewModel snippet)
				{
					var dto = SnippetsContainer.GetSnippet(snippet.Id) ?? ToSnippet(snippet);
					dto.SnippetGroupId = targetGroup.Id;
					dto.Sort = i;
					snippets.Add(dto);
				}
				else
				{
					var dto = groups.TryGetValue(items[i].Id, out var known) ? known : SnippetsContainer.GetSnippetGroup(items[i].Id);
					dto.ParentId = targetGroup.Id;
					dto.Sort = i;
					groups[dto.Id] = dto;
				}
			}

			service.SaveSnippets(snippets.ToArray());
			service.SaveSnippetGroups(groups.Values.ToArray());
		}

		/// <summary>
		/// Makes a snippet of the dropped content at the drop position, once the user named it.
		/// </summary>
		public void CreateNewSnippet(IDataObject data, SnippetGroupViewModel targetGroup, BaseSnippetViewModel targetItem, RelativeInsertPosition position)
		{
			var type = ReadDroppedData(data, AppConnector.GetRangeLcid());
			var snippet = new SnippetViewModel(this) { Id = Guid.NewGuid(), Parent = targetGroup, SnippetType = type.SnippetType };
			var properties = EditProperties(snippet, true, new[] { type });
			if (properties == null)
			{
				return;
			}

			var lcid = properties.SelectedDataLanguage?.Culture.LCID ?? CurrentLcid;
			Change(service =>
			{
				SaveOrder(service, snippet, targetGroup, targetItem, position);
				service.SaveSnippetData(snippet.Id, type.SnippetType, lcid, type.Data, type.ContentType, type.Encoding);
			});
		}

		/// <summary>
		/// Adds the dropped content to the snippet in the language the user picks; with
		/// OverwriteAll the other languages are removed first.
		/// </summary>
		public void IntegrateIntoSnippet(IDataObject data, SnippetViewModel targetSnippet)
		{
			var recognizedLcid = AppConnector.GetRangeLcid();
			var type = ReadDroppedData(data, recognizedLcid);
			var existingTypes = TypesOf(targetSnippet.Id);
			var languages = DocumentLanguageItems(recognizedLcid, existingTypes.Select(t => t.ActualLcid.Value));
			var translation = new SnippetTranslationViewModel(this)
			{
				Item = targetSnippet,
				AvailableTypes = new[] { type },
				SelectedType = type,
				ExistingTypes = existingTypes,
				AvailableDocumentLanguages = languages,
				ExistingDataLanguages = languages.Where(l => l.DataExists).ToArray(),
				SelectedDataLanguage = languages.FirstOrDefault(l => l.IsRecognized) ?? languages.FirstOrDefault(l => l.Culture.LCID == CurrentLcid) ?? languages.FirstOrDefault(),
				// Data of another type would not fit the new one.
				OverwriteAll = existingTypes.Any(t => t.SnippetType != type.SnippetType)
			};
			if (!ShowDialog(new SnippetsOverwriteWindow { DataContext = translation }) || translation.SelectedDataLanguage == null)
			{
				return;
			}

			Change(service =>
			{
				if (translation.OverwriteAll)
				{
					service.ClearSnippetData(targetSnippet.Id);
				}

				service.SaveSnippetData(targetSnippet.Id, type.SnippetType, translation.SelectedDataLanguage.Culture.LCID, type.Data, type.ContentType, type.Encoding);
			});
		}

		#endregion editing
	}
}
