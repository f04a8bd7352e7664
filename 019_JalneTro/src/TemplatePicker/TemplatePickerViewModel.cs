/*
 * Drives the template picker. It loads profiles, document languages and a first template search,
 * and feeds profile, language and search-term choices into a TemplateFilter. UpdateResults runs
 * the filter on a background thread and reuses cached template view models. It then publishes
 * Templates on the UI dispatcher and preselects the first template when there are at most ten.
 * Selecting a template loads its preview and enables CreateCommand. Create and Cancel both build a
 * context through the Callback delegate, which WriteResult may turn into a connector result file,
 * and then close the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Settings;
using JalneTro.Ribbon.Interface;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JalneTro.DocumentEngine;
using System.Threading;
using JalneTro.Core.Helper;
using System.Drawing;
using JalneTro.Core.Repository;
using JalneTro.Utilities;
using System.Windows.Controls;
using JalneTro.Controls.Controls;
using JalneTro.Shared;
using JalneTro.Shared.Connect;
using System.IO.Abstractions;
using JalneTro.DocumentEngine.Connect;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Core.Connect;
using JalneTro.Controls.Helper;
using static JalneTro.Shared.Connect.JalneTroConnectAnalyser;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.Shared.Helper;
using JalneTro.Document.ViewModels;
using JalneTro.Shared.Repository;

namespace JalneTro.TemplatePicker
{
    public class TemplatePickerViewModel : NotificationObject
    {
        private readonly Dispatcher _uiDispatcher;
        private readonly IRepositoryProxy _repository;
        private TemplateViewModel _selectedTemplate = null;
        private System.Drawing.Bitmap _previewImage;
        /// <summary>
        /// Fallback profile picture, built once from an embedded resource. It is used whenever the
        /// repository returns no image for a profile.
        /// </summary>
        private readonly System.Drawing.Image _defaultProfileImage = ImageUtilities.ConvertBitmapImageToBitmap(ImageUtilities.GetBitmapImageFromResource("JalneTro", "Resources/Ribbon/ProfileNewActiveBigDefault.png"));
        private string _filterTitle = JalneTro.Core.Resources.TemplatePickerDefaultFilterTitle;
        private IEnumerable<ProfileItem> _profiles = null;
        private ProfileItem _selectedProfile = null;
        private IEnumerable<CultureInfoNamed> _availableLanguages = null;
        /// <summary>
        /// The key is template id, profile id and document language LCID, so the same template
        /// under another profile or language gets its own view model. Entries are never removed, so
        /// going back to an earlier profile or language reuses the existing view models.
        /// </summary>
        private Dictionary<(Guid, Guid , int), TemplateViewModel> _viewModelCache = new Dictionary<(Guid, Guid, int), TemplateViewModel>();
        /// <summary>
        /// Guards UpdateResults: while it is true, further calls return at once. A request made
        /// during a running search is dropped, not queued.
        /// </summary>
        private bool _isSearching = false;

        public IEnumerable<CultureInfoNamed> AvailableLanguages
        {
            get
            {
                return _availableLanguages;
            }
            set
            {
                _availableLanguages = value;
                RaisePropertyChanged(() => AvailableLanguages);
            }
        }

        public TemplateViewModel SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                _selectedTemplate = value;
                UpdatePreview();
                RaisePropertyChanged(() => SelectedTemplate);
                // CreateCommand_CanExecute only checks SelectedTemplate for null, so the command
                // state must be re-queried after every assignment.
                CreateCommand.RaiseCanExecuteChanged();
            }
        }

        public System.Drawing.Bitmap PreviewImage
        {
            get
            {
                return _previewImage;
            }
            set
            {
                _previewImage = value;
                RaisePropertyChanged(() => PreviewImage);
            }
        }

        public RelayCommand<Window> CreateCommand { get; private set; }
        public IEnumerable<ProfileItem> Profiles
        {
            get
            {
                return _profiles;
            }
            set
            {
                _profiles = value;
                RaisePropertyChanged(() => Profiles);
            }
        }

        public List<TemplateViewModel> Templates { get; private set; }

        public CultureInfoNamed SelectedDocumentLanguage
        {
            get
            {
                // Returns null when no available language has the filter's LCID. For example, the
                // filter holds 0 when there are no document languages.
                return AvailableLanguages.FirstOrDefault(x => x.LCID == Filter.SelectedDocumentLanguage);
            }
            set
            {
                // Precondition: value must be non-null, because its LCID is read directly. Only
                // the LCID goes into the filter, and a new search starts right away.
                Filter.SelectedDocumentLanguage = value.LCID;

                UpdateResults();

                RaisePropertyChanged(() => SelectedDocumentLanguage);
            }
        }

        public void UpdateResults()
        {
            // A call that arrives while a search runs is ignored entirely, so its filter change
            // takes effect only on a later search.
            if (_isSearching)
            {
                return;
            }

            IsSearching = true;

            // Captures the calling thread's UI culture and applies it as both culture and UI
            // culture on the worker. The filter therefore runs under the user's UI language rather
            // than the worker's defaults.
            var currentUICulture = Thread.CurrentThread.CurrentUICulture;
            ThreadHelper.RunBackground(() =>
            {
                Thread.CurrentThread.CurrentCulture = currentUICulture;
                Thread.CurrentThread.CurrentUICulture = currentUICulture;

                var templates = Filter.GetResults(out TemplateFilterInformation filterInformation);
                // Templates is replaced on the worker thread. The binding is told about the change
                // only afterwards, on the dispatcher.
                Templates = templates.Select(x =>
                    _viewModelCache.GetOrAdd((x.Template.TemplateId, filterInformation.CurrentProfile.Id , filterInformation.CurrentDocumentLanguage), id => new TemplateViewModel(x, _repository, null))
                ).ToList();

                // Invoke is synchronous, so the worker waits until the UI thread has published the
                // results and cleared IsSearching.
                _uiDispatcher.Invoke(new Action(() =>
                {
                    RaisePropertyChanged(() => Templates);
                    // Selection is cleared first, then set again only for short lists. With 3
                    // results Templates[0] becomes selected; with 11 results nothing is selected
                    // and the user must choose.
                    SelectedTemplate = null;
                    if (HasFewOfItems)
                    {
                        SelectedTemplate = Templates.Any() ? Templates.First() : null;
                    }
                    IsSearching = false;
                }));
            });
        }

        public string SearchTerm
        {
            get
            {
                return Filter.SearchTerm;
            }
            set
            {
                // Changing the term does not search. The search runs through SearchCommand, or
                // through a later profile or language change.
                Filter.SearchTerm = value;
                RaisePropertyChanged(() => SearchTerm);
            }
        }

        public ProfileItem SelectedProfile
        {
            get
            {
                return _selectedProfile;
            }
            set
            {
                _selectedProfile = value;

                if (_selectedProfile != null)
                {
                    if (_selectedProfile.Image == null)
                    {
                        // The image is fetched lazily once per profile item and stored on it. A
                        // null from the repository falls back to the default picture.
                        _selectedProfile.Image = _repository.GetProfileImage(_selectedProfile.Id) ?? _defaultProfileImage;
                    }
                }

                // When value is null, the filter keeps its current profile id.
                if (_selectedProfile != null)
                {
                    Filter.SelectedProfileId = _selectedProfile.Id;
                }

                // A search starts even for a null profile, using whatever profile id the filter
                // already holds.
                UpdateResults();

                RaisePropertyChanged(() => SelectedProfile);
            }
        }

        public DelegateCommand<ProfileItem> ProfileSelectionCommand { get; private set; }
        public DelegateCommand SearchCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        public string FilterTooltip
        {
            get
            {
                return _filterTitle;
            }
            set
            {
                _filterTitle = value;
                RaisePropertyChanged(() => FilterTooltip);
            }
        }

        public TemplateFilter Filter { get; private set; }

        /// <summary>
        /// The Filter must exist before UpdateProfiles and UpdateLanguages write into it. The
        /// SelectedProfile setter inside UpdateProfiles already starts a search, so the final
        /// UpdateResults call returns early if that search is still running.
        /// </summary>
        public TemplatePickerViewModel(IEnumerable<string> tagNamesFilter)
        {
            // Remembers the constructing thread's dispatcher, which search results are marshalled
            // back to. The view model must therefore be created on the UI thread.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
            _repository = ServiceLocator.Current.GetInstance<IRepositoryProxy>();
            CreateCommand = new RelayCommand<Window>(CreateCommand_Execute, CreateCommand_CanExecute);
            ProfileSelectionCommand = new DelegateCommand<ProfileItem>(ProfileCommand_Execute);
            SearchCommand = new DelegateCommand(SearchCommand_Execute);
            CancelCommand = new DelegateCommand<Window>(CancelCommand_Execute);
            // Admin mode also lets templates marked Never through, beyond Always and
            // ConnectPickerOnly.
            Filter = new TemplateFilter(_repository, true, tagNamesFilter) { AllowToSearchTemplateGroup = true, AllowedWindowsClientVisibilities = _repository.TemplateAdminMode ? new[] { WindowsClientVisibility.Never, WindowsClientVisibility.Always, WindowsClientVisibility.ConnectPickerOnly } : new[] { WindowsClientVisibility.Always, WindowsClientVisibility.ConnectPickerOnly } };
            ConnectAnalysis = new ConnectAnalysis();
            UpdateProfiles();
            UpdateLanguages();
            UpdateResults();
        }

        void CancelCommand_Execute(Window window)
        {
            // Reports a cancelled outcome through Callback, with the selected profile id or null
            // when no profile is selected. Callback must be assigned before this command runs.
            var handle = WindowHandleHelper.GetWpfWindowHandle(window);
            this.WriteResult(this.Callback(ExecutionResult<TemplateIds>.Cancelled(), SelectedProfile?.Id, handle));

            window.Close();
        }

        private void WriteResult(ConnectCommandContext connectCommandContext)
        {
            // A result file is written when either the context or this view model asks for one
            // unconditionally. It is also written when either asks for one on error and the
            // overall result is Error. For example, with both CreateConnectorResult flags false,
            // CreateConnectorResultOnError true here and an Error outcome, a file is written; with
            // an OK outcome, none is.
            var createConnectorResultOnSuccessOrCancel = this.CreateConnectorResultOnError || connectCommandContext.CreateConnectorResultOnError;

            if (connectCommandContext.CreateConnectorResult || this.CreateConnectorResult || (createConnectorResultOnSuccessOrCancel && connectCommandContext.OverallResult == ExecutionResultType.Error))
            {
                var connectExecuter = new ClientSideConnectExecuter(this._repository, IntPtr.Zero);
                var connectResult = connectExecuter.CreateResult(connectCommandContext);
                // Blocks until the asynchronous write of the result file has finished.
                AsyncHelpers.RunSync(() => App.CreateResultFileAsync(connectResult, new FileSystem()));

                // Unless SilentConnectorError is set, a failed connect is traced with full
                // messages. Template admins then see the detailed messages, while other users get
                // a generic localized text.
                if (!this.SilentConnectorError && connectResult.Result == JalneTroConnectResult.ResultType.Error)
                {
                    Trace.TraceError("Connect Failed {0}", ExecutionResult.RenderMessages(connectResult.Messages, true));

                    if (_repository.TemplateAdminMode)
                    {
                        System.Windows.MessageBox.Show(ExecutionResult.RenderMessages(connectResult.Messages, false), "JalneTro", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(JalneTro.Core.Resources.MessageBoxTextConnectError, "JalneTro", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        void SearchCommand_Execute()
        {
            UpdateResults();
        }

        private void ProfileCommand_Execute(JalneTro.Ribbon.Interface.ProfileItem item)
        {
            // The setter already calls UpdateResults, so this second call returns early while that
            // search is still running.
            SelectedProfile = item;
            UpdateResults();
        }

        private void UpdateLanguages()
        {
            // Only languages marked as document languages are used, in Sort order.
            IOrderedEnumerable<Language> allAvailableLanguages = _repository.Languages
                                                                    .Where(x => x.IsDocumentLanguage)
                                                                    .OrderBy(x => x.Sort);

            var languagesOrdered = JalneTro.Controls.Helper.CultureInfoNamed.CreateCollectionAccountingForMultipleWithSameParent(allAvailableLanguages
                .Select(x => x.GetCultureInfo()));

            AvailableLanguages = languagesOrdered.ToList();
            int? defaultDocumentLanguageLcid = allAvailableLanguages.FirstOrDefault(x => x.IsDefaultDocumentLanguage)?.LCID;
            // The default is the language flagged IsDefaultDocumentLanguage, otherwise the first
            // listed one. When no languages exist the filter gets 0.
            var defaultCultureInfo = AvailableLanguages.FirstOrDefault(l => l.LCID == defaultDocumentLanguageLcid) ?? AvailableLanguages.FirstOrDefault();

            Filter.SelectedDocumentLanguage = defaultCultureInfo?.LCID ?? 0;
        }

        bool CreateCommand_CanExecute(Window window)
        {
            return SelectedTemplate != null;
        }

        void CreateCommand_Execute(Window window)
        {
            var handle = WindowHandleHelper.GetWpfWindowHandle(window);

            try
            {
                // Reports the selected template's id as published. SelectedProfile.Id is read
                // without a null check, so a profile must be selected.
                this.WriteResult(this.Callback(ExecutionResult.OK(TemplateIds.Published(SelectedTemplate.Template.TemplateId)), SelectedProfile.Id, handle));
            }
            catch (Exception ex)
            {
                // Any exception from the OK path becomes an Error result and goes through Callback
                // and WriteResult again. The window closes afterwards in either case.
                this.WriteResult(this.Callback(ExecutionResult<TemplateIds>.Error("TemplatePicker.UnexpectedError", "Unexpected Error: " + ex.Message, exception: ex), SelectedProfile.Id, handle));
            }

            window.Close();
        }

        void UpdateProfiles()
        {
            // Keeps the current user's own profiles plus foreign ones. The repository's default
            // profile is marked IsSelected.
            Profiles = _repository.Profiles.Where(t => t.UserId == _repository.CurrentUserId || t.IsForeignProfile()).Select(x => new ProfileItem()
            {
                Id = x.Id,
                Title = x.Title,
                IsForeignProfile = x.IsForeignProfile(),
                CanUseAsAuthor = x.CanUseSharedProfileAsAuthor(),
                User = x.UserName,
                OrganisationUnit = x.OrganizationUnitName,
                IsSelected = _repository.DefaultProfileId == x.Id
            }).ToList();

            // Null when the default profile is not among the filtered profiles; the setter then
            // keeps the filter's profile id.
            SelectedProfile = _profiles.FirstOrDefault(pf => pf.Id == _repository.DefaultProfileId);
        }

        void UpdatePreview()
        {
            if (_selectedTemplate == null)
            {
                PreviewImage = JalneTro.Core.Resources.EmptyDocument;
                return;
            }
            // Loads the stored preview blob for the template. When no bytes come back, the
            // empty-document image is shown instead.
            var previewBytes = _repository.GetTemplateData(_selectedTemplate.Id, BlobTypeEnum.Preview);
            PreviewImage = previewBytes != null ? new Bitmap(new MemoryStream(previewBytes)) : JalneTro.Core.Resources.EmptyDocument;
        }

        public bool HasFewOfItems
        {
            get
            {
                // A search yielding 10 or fewer templates counts as few, which makes UpdateResults
                // preselect the first one.
                return Templates.Count <= 10;
            }
        }

        public string Title
        {
            get
            {
                // The window title switches to the designer variant when the connect arguments
                // request the editor.
                if (ConnectAnalysis.Connect.Arguments.Editor)
                {
                    return Core.Resources.TemplatePickerTitle_Designer;
                }
                else
                {
                    return Core.Resources.TemplatePickerTitle;
                }
            }
        }

        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                _isSearching = value;
                RaisePropertyChanged(() => IsSearching);
            }
        }

        /// <summary>
        /// Assigned by code in the same assembly. Both Create and Cancel call it to build the
        /// context that WriteResult evaluates.
        /// </summary>
        public ConnectExecuter.CreateDocumentDelegate Callback { get; internal set; }

        public bool CreateConnectorResult { get; internal set; }

        public bool CreateConnectorResultOnError { get; internal set; }

        public bool SilentConnectorError { get; internal set; }

        public ConnectAnalysis ConnectAnalysis { get; set; }
    }
}
