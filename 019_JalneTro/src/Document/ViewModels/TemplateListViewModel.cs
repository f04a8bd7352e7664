/*
 * Backs the WPF template list. It loads the templates of the selected template group, or the
 * results of a search across groups, through a TemplateFilter. It tracks single and multiple
 * selection and drives ribbon actions against the repository proxy: reordering, deleting,
 * favourites, distribution and document creation. Navigation sets SelectedTemplateGroup and calls
 * FillList, which builds the filter from the selected document language and the view group box's
 * search text and filters, then restores the template last chosen in that group. The document
 * language is read from and saved to the user settings, and changing it reloads the list.
 * SetViewGroupBox and the ribbon group box properties must be assigned before navigation,
 * selection changes or the Can checks, because those members dereference them.
 */
namespace JalneTro.Document.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using FontAwesome.WPF;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.ServiceLocation;
    using JalneTro.Controls;
    using JalneTro.Controls.Commanding;
    using JalneTro.Controls.Helper;
    using JalneTro.Core;
    using Resources = JalneTro.Core.Resources;
    using JalneTro.Core.Classes;
    using JalneTro.Core.Extensions;
    using JalneTro.Core.Helper;
    using JalneTro.Core.Interfaces;
    using JalneTro.Core.JalneTroService;
    using JalneTro.Core.Repository;
    using JalneTro.Core.Settings;
    using JalneTro.Core.WaitDialog;
    using JalneTro.Document.Views;
    using JalneTro.DocumentEngine.Pipeline;
    using JalneTro.DocumentEngine.Pipeline.Infrastructure;
    using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
    using JalneTro.Ribbon;
    using JalneTro.Shared.Connect;
    using JalneTro.Shared.Document.Pipeline;
    using JalneTro.Shared.DocumentFunction;
    using JalneTro.Shared.Enum;
    using JalneTro.Shared.Events;
    using JalneTro.Shared.Helper;
    using JalneTro.Shared.NetStandard.Infrastructure;
    using JalneTro.Shared.Repository;
    using JalneTro.UI.Components.Shared.MessageBox;

    using Clipboard = System.Windows.Clipboard;
    using MessageBox = System.Windows.MessageBox;
    using Trace = System.Diagnostics.Trace;

    /// <summary>
    ///     ViewModel for the TemplateList
    /// </summary>
    [Export]
    public class TemplateListViewModel : BaseModel, IConfirmNavigationRequest, INavigationAware
    {
        /// <summary>
        ///     The repository
        /// </summary>
        private readonly IRepositoryProxy repository;

        /// <summary>
        /// Resolved through the ServiceLocator in the constructor rather than imported, and used
        /// for TemplateUpdateEvent and OpenEditorEvent.
        /// </summary>
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Used by DeleteTemplate to ask the user for confirmation before anything is removed.
        /// </summary>
        [Import]
        private IMessageService messageService;

        [Import]
        private IDocumentFunctionModuleRegister moduleLoader;

        /// <summary>
        /// Holds the bitmap shown for the current selection; the SelectedTemplate setter disposes
        /// it before assigning a new one.
        /// </summary>
        private Image previewImage;

        /// <summary>
        /// May stay null when no document language could be resolved; the SelectedDocumentLanguage
        /// getter retries the lookup on each read while it is null.
        /// </summary>
        private CultureInfoNamed _selectedDocumentLanguage;
        /// <summary>
        /// Created lazily on first access and then reused by every TemplateViewModel built in
        /// FillList.
        /// </summary>
        private CultureInfoNamed.LcidsToOrderedDisplayNamesConverter _documentLanguageLcidsToOrderedDisplayNamesConverter;
        private string selectedTemplateGroupName;
        private List<TemplateViewModel> templates;
        private Visibility isAddToFavoriteFunctionHidden;
        private Visibility isRemoveFromFavoriteFunctionHidden;
        private TemplateViewModel selectedTemplate;
        private int selectedIndex;
        private ObservableCollection<TemplateViewModel> selectedTemplates;

        /// <summary>
        /// Remembers, per template group id, the id of the template last selected in that group, so
        /// SelectTemplate can restore it when the group's list is refilled.
        /// </summary>
        private Dictionary<Guid, Guid> SelectedTemplateIdByTemplateGroupIdList = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Invoked by NewDocument instead of creating a document when the template can only be
        /// opened in design mode or is a sub-document; it must be assigned before that happens.
        /// </summary>
        public Action EditTemplate;

        /// <summary>
        /// The import constructor
        /// </summary>
        [ImportingConstructor]
        public TemplateListViewModel(IRepositoryProxy repository)
        {
            // MEF supplies the repository proxy; every data operation in this class goes through
            // it.
            this.repository = repository;
            // Recent-list changes only matter while the recent group is shown; the handler checks
            // that before reloading.
            this.repository.RecentListUpdatedEvent += this.RepositoryOnRecentListUpdatedEvent;

            // Assigning through the property attaches the CollectionChanged handler, so ribbon
            // labels and favourite buttons follow the selection from the start.
            SelectedTemplates = new ObservableCollection<TemplateViewModel>();

            this.NewEditDialogCommand = new DelegateCommand(this.OpenNewEditDialog);

            (var documentLanguages, var selectedDocumentLanguage) = InitializeLanguages();
            this.DocumentLanguages = documentLanguages;
            this._selectedDocumentLanguage = selectedDocumentLanguage;

            this.eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

            // Any template update reloads the whole list on the UI thread; the published template
            // id is ignored.
            this.eventAggregator.GetEvent<TemplateUpdateEvent>().Subscribe(
                tID => { this.FillList(); },
                ThreadOption.UIThread);
        }

        /// <summary>
        /// Assigned from outside; value_CollectionChanged relabels its delete and copy/move
        /// buttons.
        /// </summary>
        public RibbonTemplatesGroupBox RibbonTemplateGroupBox { get; set; }

        /// <summary>
        /// Must be set before SelectedTemplates changes, because the collection handler writes to
        /// its buttons without a null check.
        /// </summary>
        public RibbonAdministrationGroupBox RibbonAdministrationGroupBox { get; set; }

        public DelegateCommand NewEditDialogCommand { get; }

        /// <summary>
        /// Does nothing when no template is selected; otherwise publishes the editor request with
        /// the selected id and the main window.
        /// </summary>
        private void OpenNewEditDialog()
        {
            if (SelectedTemplate != null)
            {
                this.eventAggregator.GetEvent<OpenEditorEvent>()
                    .Publish(new OpenEditorEventArgs(this.SelectedTemplate.Id, Application.Current.MainWindow));
            }
        }

        private void RepositoryOnRecentListUpdatedEvent(object sender, EventArgs eventArgs)
        {
            // The list is reloaded only when the currently shown group is the recent group,
            // because other groups are unaffected by recent-list changes.
            if (this.SelectedTemplateGroup != null && this.SelectedTemplateGroup.IsRecentGroup)
            {
                this.FillList();
            }
        }

        public void DistributeTemplates()
                 {
            // Builds a modal dialog that runs the distribution as a background task while the
            // progress text is shown, then shows the completion title and message with one OK
            // button and a minimum width of 350.
            GenericMessageBox.ShowDialog<bool>(
                    MainView.Instance,
                    Resources.RibbonButtonDistribute_CompletionMessage_Title,
                    Resources.RibbonButtonDistribute_CompletionMessage_Completed,
                    FontAwesomeIcon.CheckCircleOutline).ConfigureBackgroundTask(
                    asyncProcessModel => this.DistributeTemplatesAndUpdateSignaturesAndThemes(),
                    Resources.RibbonButtonDistribute_CompletionMessage_Progress,
                    false).
                WithButton(Resources.ButtonOK, true, true, false, FontAwesomeIcon.None, null, null, true, null).
                WithMinWidth(350).Show();
        }

        /// <summary>
        /// Calls distribute template, mail signatures and themes at once.
        /// </summary>
        private void DistributeTemplatesAndUpdateSignaturesAndThemes()
        {
            // synchronize templates
            this.repository.DistributeTemplates();

            // Update mail signature if needed
            this.repository.UpdateMailSignature();

            // Update themes if needed
            this.repository.UpdateThemes();
        }

        /// <summary>
        /// Picks the document languages from the repository, ordered by Sort, and chooses the
        /// selected one. The LCID stored in the settings wins when it is present. Otherwise the
        /// language flagged as default is used. Example: languages 1031 and 1033 with the setting
        /// at 1036 fall back to whichever of the two is the default. With no default, the LCID is
        /// null, nothing matches, and null is returned.
        /// </summary>
        private (List<CultureInfoNamed> documentLanguages, CultureInfoNamed selectedDocumentLanguage) InitializeLanguages()
        {
            // The ordered query is enumerated twice, once for the collection and once for the
            // default lookup.
            IOrderedEnumerable<Language> orderedDocumentLanguages =
                    this.repository.Languages.Where(x => x.IsDocumentLanguage).OrderBy(x => x.Sort);

            // Create collection of languages, account for multiple languages with the same parent culture
            List<CultureInfoNamed> documentLanguages = CultureInfoNamed.CreateCollectionAccountingForMultipleWithSameParent(
                        orderedDocumentLanguages.Select(x => x.GetCultureInfo())).ToList();

            // Initialize document language from settings.
            int currentDocumentLanguageLcidSetting = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId;
            // FirstOrDefault returns null when the stored LCID is not among the loaded document
            // languages, which triggers the fallback below.
            CultureInfoNamed selectedDocumentLanguage = documentLanguages.FirstOrDefault(x => x.LCID == currentDocumentLanguageLcidSetting);

            // No language present with the LCID from the settings
            if (selectedDocumentLanguage == null)
            {
                // Get the LCID of the default document language if is defined and loaded.
                int? defaultDocumentLanguageLcid = orderedDocumentLanguages
                        .Where(x => x.IsDocumentLanguage && x.IsDefaultDocumentLanguage).FirstOrDefault
                        ()?.LCID;
                // Comparing an int LCID with a null int? is always false, so a missing default
                // yields null here.
                selectedDocumentLanguage = documentLanguages.FirstOrDefault(x => x.LCID == defaultDocumentLanguageLcid);
            }

            // Both values are returned together so callers replace DocumentLanguages and the
            // selection in one step.
            return (documentLanguages, selectedDocumentLanguage);
        }

        /// <summary>
        /// Must be called before FillList, the Can checks, IsInDetailView, ResetSearchText or
        /// navigation, since all of them dereference viewGroupBox.
        /// </summary>
        public void SetViewGroupBox(RibbonViewGroupBox newViewGroupBox)
        {
            this.viewGroupBox = newViewGroupBox;
        }

        /// <summary>
        ///     Gets or sets the preview image.
        /// </summary>
        /// <value>
        ///     The preview image.
        /// </value>
        public Image PreviewImage
        {
            // Bound by the view; the SelectedTemplate setter replaces it on every selection
            // change.
            get { return this.previewImage; }
            set
            {
                this.previewImage = value;
                this.RaisePropertyChanged(() => this.PreviewImage);
            }
        }

        /// <summary>
        /// Replaced whenever InitializeLanguages runs again, from the constructor or from the
        /// SelectedDocumentLanguage getter.
        /// </summary>
        public List<CultureInfoNamed> DocumentLanguages { get; private set; }

        /// <summary>
        /// Reading this property can reinitialize the language list. It throws only when no
        /// language is found although the last repository sync succeeded; before a successful sync
        /// it returns null, which FillList treats as nothing to load.
        /// </summary>
        public CultureInfoNamed SelectedDocumentLanguage
        {
            get
            {
                // A null field means no language was resolved yet, typically because the
                // repository had not synchronized its languages.
                if (this._selectedDocumentLanguage == null)
                {
                    // Retry language initialization
                    (var documentLanguages, var selectedDocumentLanguage) = InitializeLanguages();
                    this.DocumentLanguages = documentLanguages;
                    this._selectedDocumentLanguage = selectedDocumentLanguage;

                    // Without a successful sync, a missing language is expected and null is
                    // returned instead of throwing.
                    if (this._selectedDocumentLanguage == null && this.repository.HasLastSyncSucceeded)
                    {
                        throw new ArgumentException(
                            "SelectedDocumentLanguage is null and couldn't be initialized via InitializeLanguages");
                    }
                }
                return this._selectedDocumentLanguage;
            }

            set
            {
                // Reference equality short-circuits, so re-selecting the same instance neither
                // saves settings nor reloads the list.
                if (this._selectedDocumentLanguage == value)
                {
                    return;
                }
                this._selectedDocumentLanguage = value;
                // The choice is persisted immediately, so InitializeLanguages picks it up the next
                // time this view model is created.
                JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentDocumentLanguageId = this._selectedDocumentLanguage.LCID;
                JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
                this.RaisePropertyChanged(() => this.SelectedDocumentLanguage);
                // The reload only happens when a group is shown, since FillList would return early
                // otherwise.
                if (this.SelectedTemplateGroup != null)
                {
                    this.FillList();
                }
            }
        }

        /// <summary>
        /// The converter is built once from the DocumentLanguages list current at first access and
        /// is then returned unchanged.
        /// </summary>
        public CultureInfoNamed.LcidsToOrderedDisplayNamesConverter DocumentLanguageLcidsToOrderedDisplayNamesConverter
        {
            get
            {
                if (this._documentLanguageLcidsToOrderedDisplayNamesConverter != null) { return this._documentLanguageLcidsToOrderedDisplayNamesConverter; }
                this._documentLanguageLcidsToOrderedDisplayNamesConverter = new CultureInfoNamed.LcidsToOrderedDisplayNamesConverter(this.DocumentLanguages);
                return this._documentLanguageLcidsToOrderedDisplayNamesConverter;
            }
        }

        public CultureInfo SelectedCultureInfo
        {
            // A new CultureInfo is created from the selected language's LCID on every read.
            get { return new CultureInfo(this.SelectedDocumentLanguage.LCID); }
        }

        /// <summary>
        /// Set by OnNavigatedTo; the SelectedTemplate setter and SelectTemplate use its Id as the
        /// dictionary key.
        /// </summary>
        public TemplateGroup SelectedTemplateGroup { get; set; }

        /// <summary>
        ///     Gets or sets the TemplateGroupName.
        /// </summary>
        /// <value>
        ///     The name of the selected TemplateGroup.
        /// </value>
        public string SelectedTemplateGroupName
        {
            // In search mode FillList replaces the group name with a search-results caption.
            get { return this.selectedTemplateGroupName; }
            set
            {
                this.selectedTemplateGroupName = value;
                this.RaisePropertyChanged(() => this.SelectedTemplateGroupName);
            }
        }

        /// <summary>
        ///     The IWrapper collection for the ListView - Bound
        /// </summary>
        /// <value>
        ///     The templates.
        /// </value>
        public List<TemplateViewModel> Templates
        {
            get { return this.templates; }
            set
            {
                // A new list instance is needed to raise the change notification; mutating the
                // existing list in place does not notify.
                if (value == this.templates)
                {
                    return;
                }
                this.templates = value;
                this.RaisePropertyChanged(() => this.Templates);
            }
        }

        /// <summary>
        ///     Gets or sets if the AddToFavoriteFunction is hidden
        /// </summary>
        /// <value>
        ///     Is AddToFavoriteFunction count greater 0
        /// </value>
        public Visibility IsAddToFavoriteFunctionHidden
        {
            // Visible while the current selection contains no favourite.
            get { return this.isAddToFavoriteFunctionHidden; }
            set
            {
                // Equal values are ignored, so no redundant change notification reaches the
                // ribbon.
                if (value == this.isAddToFavoriteFunctionHidden)
                {
                    return;
                }
                this.isAddToFavoriteFunctionHidden = value;
                this.RaisePropertyChanged(() => this.IsAddToFavoriteFunctionHidden);
            }
        }

        /// <summary>
        ///     Gets or sets if the IsRemoveFromFavoriteFunctionHidden is hidden
        /// </summary>
        /// <value>
        ///     Is IsRemoveFromFavoriteFunctionHidden count greater 0
        /// </value>
        public Visibility IsRemoveFromFavoriteFunctionHidden
        {
            // Visible while at least one selected template is a favourite.
            get { return this.isRemoveFromFavoriteFunctionHidden; }
            set
            {
                if (value != this.isRemoveFromFavoriteFunctionHidden)
                {
                    this.isRemoveFromFavoriteFunctionHidden = value;
                    this.RaisePropertyChanged(() => this.IsRemoveFromFavoriteFunctionHidden);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the selected template.
        /// </summary>
        /// <value>
        ///     The selected template.
        /// </value>
        public TemplateViewModel SelectedTemplate
        {
            // The setter refreshes the preview, the favourite buttons and the per-group memory,
            // and always raises SelectedTemplateIndexChanged, even when the value did not change.
            get { return this.selectedTemplate; }
            set
            {
                if (value != this.selectedTemplate)
                {
                    // The old preview bitmap is disposed before it is replaced.
                    if (this.PreviewImage != null)
                    {
                        this.PreviewImage.Dispose();
                    }

                    this.selectedTemplate = value;

                    if (this.selectedTemplate == null)
                    {
                        // A null selection shows the empty-document image and leaves the favourite
                        // buttons and the per-group memory untouched.
                        this.PreviewImage = Resources.EmptyDocument;
                    }
                    else
                    {
                        // The preview is loaded as a blob from the repository; a null result also
                        // falls back to the empty-document image.
                        byte[] thumbnail = this.repository.GetTemplateData(this.selectedTemplate.Id, BlobTypeEnum.Preview);
                        this.PreviewImage = thumbnail != null ? new Bitmap(new MemoryStream(thumbnail)) : Resources.EmptyDocument;

                        // Single-template favourite state; value_CollectionChanged recomputes
                        // these flags over the whole multi-selection.
                        if (this.repository.IsFavorite(this.selectedTemplate.Template))
                        {
                            this.IsAddToFavoriteFunctionHidden = Visibility.Collapsed;
                            this.IsRemoveFromFavoriteFunctionHidden = Visibility.Visible;
                        }
                        else
                        {
                            this.IsAddToFavoriteFunctionHidden = Visibility.Visible;
                            this.IsRemoveFromFavoriteFunctionHidden = Visibility.Collapsed;
                        }

                        // SelectedTemplateGroup must be non-null whenever a non-null template is
                        // selected, because its Id is the key here.
                        if (this.SelectedTemplateIdByTemplateGroupIdList.ContainsKey(this.SelectedTemplateGroup.Id))
                        {
                            this.SelectedTemplateIdByTemplateGroupIdList[this.SelectedTemplateGroup.Id] = this.selectedTemplate.Id;
                        }
                        else
                        {
                            this.SelectedTemplateIdByTemplateGroupIdList.Add(this.SelectedTemplateGroup.Id, this.selectedTemplate.Id);
                        }
                    }

                    // Raised only for a real change, whereas the index event below fires on every
                    // assignment.
                    this.RaisePropertyChanged(() => this.SelectedTemplate);
                }

                // Fires for every assignment, including re-assigning the same template, so
                // listeners run even when nothing changed.
                this.SelectedTemplateIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     A handler that is invoked each time the selected template index changes.
        /// </summary>
        public event EventHandler SelectedTemplateIndexChanged;

        /// <summary>
        ///     Gets or sets the index of the selected.
        /// </summary>
        /// <value>
        ///     The index of the selected.
        /// </value>
        public int SelectedIndex
        {
            // A value of -1 means no selection; the Can checks and DeleteTemplate rely on that.
            get { return this.selectedIndex; }
            set
            {
                this.selectedIndex = value;
                this.RaisePropertyChanged(() => this.SelectedIndex);
            }
        }

        /// <summary>
        ///     ObservableCollection for Templates
        /// </summary>
        public ObservableCollection<TemplateViewModel> SelectedTemplates
        {
            // Bound to the view's multi-selection; its change handler relabels ribbon buttons.
            get { return this.selectedTemplates; }
            set
            {
                // The handler is detached from the old collection so it stops driving the ribbon
                // after replacement.
                if (this.selectedTemplates != null)
                {
                    this.selectedTemplates.CollectionChanged -= this.value_CollectionChanged;
                }

                this.selectedTemplates = value;
                value.CollectionChanged += this.value_CollectionChanged;

                this.RaisePropertyChanged(() => this.SelectedTemplates);
            }
        }

        /// <summary>
        /// Runs on every selection change. It switches the delete and copy/move buttons between
        /// single and multi-select labels, then recomputes both favourite visibilities. An empty
        /// selection counts as multi-select, shows Add to favourites and hides Remove.
        /// </summary>
        private void value_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (this.IsSingleSelect)
            {
                this.RibbonAdministrationGroupBox.DeleteTemplateButton.Name = Resources.RibbonButtonTitleDeleteTemplate;
                this.RibbonAdministrationGroupBox.DeleteTemplateButton.Tooltip = Resources.RibbonButtonTitleDeleteTemplateToolTip;
                this.RibbonAdministrationGroupBox.CopyMoveTemplateButton.Name = Resources.RibbonButtonTitleCopyMoveTemplate;
                this.RibbonAdministrationGroupBox.CopyMoveTemplateButton.Tooltip = Resources.RibbonButtonTitleCopyMoveTemplateToolTip;
            }
            else
            {
                this.RibbonAdministrationGroupBox.DeleteTemplateButton.Name = Resources.RibbonButtonTitleDeleteTemplateMultiSelect;
                this.RibbonAdministrationGroupBox.DeleteTemplateButton.Tooltip = Resources.RibbonButtonTitleDeleteTemplateToolTipMultiSelect;
                this.RibbonAdministrationGroupBox.CopyMoveTemplateButton.Name = Resources.RibbonButtonTitleCopyMoveTemplateMultiSelect;
                this.RibbonAdministrationGroupBox.CopyMoveTemplateButton.Tooltip = Resources.RibbonButtonTitleCopyMoveTemplateToolTipMultiSelect;
            }
            // With a mixed selection, for example one favourite and one non-favourite, only the
            // remove button is visible, because HasNoFavoriteSelected is then false.
            this.IsAddToFavoriteFunctionHidden = this.HasNoFavoriteSelected ? Visibility.Visible : Visibility.Collapsed;
            this.IsRemoveFromFavoriteFunctionHidden = this.HasFavoriteSelected ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        ///     Checks if one or more selected templates are in the current User Favorite List.
        /// </summary>
        /// <value>
        ///     If one or more selected items are favorites.
        /// </value>
        public bool HasFavoriteSelected
        {
            get
            {
                // Each selected template is checked against the repository, stopping at the first
                // favourite found.
                return
                    this.SelectedTemplates.Any(
                        templateWrapper => this.repository.IsFavorite(templateWrapper.Template));
            }
        }

        /// <summary>
        ///     Checks if no selected templates are in the current User Favorite List.
        /// </summary>
        /// <value>
        ///     If no selected item is a favorite.
        /// </value>
        public bool HasNoFavoriteSelected
        {
            get
            {
                // Exact negation of HasFavoriteSelected, so an empty selection yields true.
                return
                    !this.SelectedTemplates.Any(
                        templateWrapper => this.repository.IsFavorite(templateWrapper.Template));
            }
        }

        /// <summary>
        ///     Checks if only one template is selected / single select is active.
        /// </summary>
        /// <value>
        ///     If only one template is selected / single select is active.
        /// </value>
        public bool IsSingleSelect
        {
            // Reads the field directly; a selection of zero templates is not single select.
            get { return this.selectedTemplates.Count == 1; }
        }

        /// <summary>
        ///     Moves the selected Template up.
        /// </summary>
        public void TemplateUp()
        {
            // Requires CanTemplateUp to hold, which guarantees index is at least 1 so index - 1 is
            // valid.
            int index = this.SelectedIndex;
            // Example: with SelectedIndex 2, Templates[1] and Templates[2] are swapped.
            TemplateViewModel template1 = this.Templates[index - 1];
            TemplateViewModel template2 = this.Templates[index];

            this.SwapOrderAndHandleChanges(template1, template2);
        }

        /// <summary>
        /// Reordering needs administration rights, no active view filter, a real group that is
        /// neither recent nor favourites, a loaded list, and exactly one selected template that is
        /// not already first.
        /// </summary>
        public bool CanTemplateUp()
        {
            // CurrentUser must be available on the repository, since it is dereferenced without a
            // check.
            bool hasWriteAccessToTemplates = this.repository.CurrentUser.CanAdministrateTemplates();
            bool noFilterSet = this.viewGroupBox.NoFilterSet;

            return hasWriteAccessToTemplates
                && noFilterSet
                && this.SelectedTemplateGroup != null
                && !this.SelectedTemplateGroup.IsRecentGroup
                && !this.SelectedTemplateGroup.IsFavouritesGroup
                && this.Templates != null
                && this.SelectedIndex != -1
                && this.SelectedIndex > 0
                && this.IsSingleSelect;
        }

        /// <summary>
        ///     Moves the selected Template down.
        /// </summary>
        public void TemplateDown()
        {
            // Requires CanTemplateDown, which keeps index + 1 inside the list.
            int index = this.SelectedIndex;
            TemplateViewModel template1 = this.Templates[index];
            TemplateViewModel template2 = this.Templates[index + 1];

            this.SwapOrderAndHandleChanges(template1, template2);
        }

        /// <summary>
        /// Mirror of CanTemplateUp, except the selected template must not be the last one.
        /// </summary>
        public bool CanTemplateDown()
        {
            // As in CanTemplateUp, viewGroupBox must already be set for the filter check below.
            bool hasWriteAccessToTemplates = this.repository.CurrentUser.CanAdministrateTemplates();
            bool noFilterSet = this.viewGroupBox.NoFilterSet;

            return hasWriteAccessToTemplates
                && noFilterSet
                && this.SelectedTemplateGroup != null
                && !this.SelectedTemplateGroup.IsRecentGroup
                && !this.SelectedTemplateGroup.IsFavouritesGroup
                && this.Templates != null
                && this.SelectedIndex != -1
                && this.SelectedIndex < this.Templates.Count - 1
                && this.IsSingleSelect;
        }

        /// <summary>
        ///     Changes the order of two templates and handles the changes back.
        /// </summary>
        /// <param name="template1">TemplateWrapper that should be changed</param>
        /// <param name="template2">TemplateWrapper that should be changed</param>
        private void SwapOrderAndHandleChanges(TemplateViewModel template1, TemplateViewModel template2)
        {
            // The repository persists the swap within the selected group. On success only the two
            // sort values are exchanged locally, for example 10 and 20 become 20 and 10, avoiding
            // a reload. On failure the list is refilled so it matches the stored order again.
            if (this.repository.ChangeTemplateSortOrder(this.SelectedTemplateGroup.Id, template1.Id, template2.Id))
            {
                (template1.TemplateGroupSort, template2.TemplateGroupSort) = (template2.TemplateGroupSort, template1.TemplateGroupSort);
            }
            else
            {
                // A full reload also re-runs SelectTemplate, restoring the remembered selection
                // for this group.
                this.FillList();
            }
        }

        /// <summary>
        ///     Deletes the selected template.
        /// </summary>
        public void DeleteTemplate()
        {
            // The confirmation text switches to the multi-select wording when more than one
            // template, or none, is selected.
            string question = Resources.TemplateDetailViewModelTemplateDelete;

            if (this.IsSingleSelect == false)
            {
                question = Resources.RibbonButtonTitleDeleteTemplateMultiSelect;
            }

            // Declining the question leaves everything unchanged.
            if (!this.messageService.Question(question, Resources.TemplateDetailViewModelQuestionTemplateDelete))
            {
                return;
            }

            // delete template(s)
            foreach (TemplateViewModel selectedTemplate in this.SelectedTemplates)
            {
                // Each selected template is deleted by its template id, one repository call per
                // template.
                this.repository.DeleteTemplate(selectedTemplate.Template.TemplateId);
            }

            // Clearing the index disables the actions whose Can checks require a selection.
            this.SelectedIndex = -1;
        }

        /// <summary>
        /// Unlike CanNewDocument, this accepts multi-selection and does not check user rights.
        /// </summary>
        public bool CanDeleteTemplate()
        {
            return this.Templates != null
                   && !(this.SelectedIndex == -1);
        }

        /// <summary>
        /// Creates a document from the single selected template in the selected document language
        /// while a wait dialog is shown. Design-mode-only templates and sub-documents go to
        /// EditTemplate instead. Any failure is traced and reported in a message box, and the
        /// finally block always stops the wait dialog and flushes memory.
        /// </summary>
        public void NewDocument()
        {
            // The wait dialog is started before the null check, so the early return still reaches
            // the finally block that stops it.
            WaitDialogController.Start(Resources.WaitDialogMessageComposingDocument, WindowHandleHelper.GetActiveWpfWindow(), true);
            try
            {
                if (this.SelectedTemplate == null)
                {
                    return;
                }

                // An empty invoke at Render priority lets queued rendering, such as the
                // just-started wait dialog, be processed before document creation blocks the
                // thread.
                Dispatcher.CurrentDispatcher.Invoke(() => { }, DispatcherPriority.Render);

                // Reading SelectedDocumentLanguage may throw when no language resolves after a
                // successful sync; the catch below then reports it.
                int languageLcid = this.SelectedDocumentLanguage.LCID;
                var templateWrapper = this.SelectedTemplate;

                // Such templates cannot produce a document directly, so the editor delegate is
                // used instead.
                if(templateWrapper.MetaData.CanOnlyBeOpenedInDesignMode || this.SelectedTemplate.IsSubDocument)
                {
                    this.EditTemplate();
                }
                else
                {
                    var commands = CommonCommands.UiDefaultCommands();
                    // Documents are always created with the repository's default profile.
                    var profile = new Shared.DocumentFunction.Profile(this.repository.DefaultProfileId, null);

                    var executionResult = templateWrapper.Template.CreateDocument(
                        languageLcid,
                        MainView.HWnd,
                        new JalneTroConnect { Commands = commands },
                        profile: profile
                    );

                    // A cancelled execution is not treated as an error; only a completed one is
                    // checked and rethrown on error.
                    if (!executionResult.IsCancelled)
                    {
                        executionResult.ThrowOnError();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is traced with its message stack and full stack trace before the
                // user is told.
                Trace.TraceError("NewDocument {0}\n{1}", ex.ToMessageStack(), ex.ToFullStackTrace());

                // Language not supported
                var languageNotSupportedException =
                    (ex as ExecutionResultException)?.ExecutionResult?.GetMessages(LogMessageType.Error)?.Where(l => l.Exception is TemplatePipeline.LanguageNotSupportedException)?.FirstOrDefault
                        ()?.Exception as TemplatePipeline.LanguageNotSupportedException;

                // Stopped here so the wait dialog is closed before a message box appears; the
                // finally block calls Stop again.
                WaitDialogController.Stop(forceStop: false);

                // Searches the error messages of an ExecutionResultException for a
                // LanguageNotSupportedException; any other failure shows the generic connect
                // error.
                if (languageNotSupportedException != null)
                {
                    // The message names the requested language and the supported ones joined by ",
                    // ", using display names from DocumentLanguages, so supported LCIDs not in
                    // that list are left out.
                    var requestedLanguage = this.DocumentLanguages.SingleOrDefault(x => x.LCID == languageNotSupportedException.DocumentLanguageLcid).DisplayNameExtended;
                    IEnumerable<string> supportedLanguages = this.DocumentLanguages.Where(x => languageNotSupportedException.SupportedLanguageLcids.Contains(x.LCID)).
                            Select(x => x.DisplayNameExtended);

                    var message = string.Format(Resources.MessageBoxTextLanguageNotSupported, requestedLanguage, string.Join(", ", supportedLanguages));
                    MessageBox.Show(Application.Current.MainWindow, message, "JalneTro");
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, Resources.MessageBoxTextConnectError, "JalneTro");
                }
            }
            finally
            {
                WaitDialogController.Stop(forceStop: false);
                MemoryManagement.FlushMemory();
            }
        }

        public bool CanNewDocument()
        {
            // Document creation needs exactly one selected template in a loaded list.
            return this.Templates != null
                   && this.SelectedIndex != -1
                   && this.IsSingleSelect;
        }

        #region INavigationAware, IConfirmNavigationRequest

        /// <summary>
        /// Returning true lets the region reuse this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        ///     Resets the Search text
        /// </summary>
        public void ResetSearchText()
        {
            // Reset text
            this.viewGroupBox.SearchText = string.Empty;
        }

        /// <summary>
        /// Nothing is saved when leaving; the per-group selection memory is kept in the dictionary.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Loads the group passed as navigation context. A missing context clears the list, the
        /// selection and the group name. Afterwards the details button may be restored from
        /// settings. Any exception is shown in a message box instead of being propagated.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // Only a NavigationUri typed for this view and TemplateGroup carries a context;
                // any other URI type is treated as an empty navigation.
                var navigationUri = navigationContext.Uri as NavigationUri<TemplateListView, TemplateGroup>;

                if (navigationUri?.Context == null)
                {
                    this.Templates = new List<TemplateViewModel>();
                    // Setting null after replacing Templates resets the preview to the
                    // empty-document image.
                    this.SelectedTemplate = null;
                    this.SelectedTemplateGroup = null;
                    this.SelectedTemplateGroupName = "";
                }
                else
                {
                    this.SelectedTemplateGroup = navigationUri.Context;
                    this.SelectedTemplateGroupName = this.SelectedTemplateGroup.GetName();

                    // SelectedTemplateGroup is set first because FillList and SelectTemplate both
                    // depend on it.
                    this.FillList();
                }

                // This runs after every navigation, but the static flag lets it take effect only
                // once.
                this.SetTemplateDetailsButtonStateFromCache();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public bool IsInDetailView
        {
            // Reflects the current toggle state of the details button on the ribbon.
            get { return this.viewGroupBox.TemplateDetailsButton.IsChecked; }
        }

        /// <summary>
        /// Static, so it is shared by all instances; once the details view has been restored from
        /// settings, later instances do not restore it again.
        /// </summary>
        private static bool initialized = false;
        /// <summary>
        /// Assigned only through SetViewGroupBox; many members dereference it without a null check.
        /// </summary>
        private RibbonViewGroupBox viewGroupBox;

        /// <summary>
        ///     Sets the TemplateDetails Button state from settings cache
        /// </summary>
        private void SetTemplateDetailsButtonStateFromCache()
        {
            // Restores the details view only when the saved setting is true. The flag is set only
            // in that case, so a false setting lets later navigations check again.
            if (!initialized && JalneTroSettingsProvider<JalneTroSettings>.Settings.TemplateDetailsButtonChecked)
            {
                this.viewGroupBox.TemplateDetailsButton.IsChecked = true;
                // Executing the command performs the switch as if the user had pressed the button.
                this.viewGroupBox.TemplateDetailsButton.Command.Execute();
                initialized = true;
            }
        }

        /// <summary>
        ///     Saves the TemplateDetails Button state to settings cache
        /// </summary>
        private void SetTemplateDetailsButtonStateCache(bool isChecked)
        {
            // Settings are written only on an actual change, avoiding a save on every toggle that
            // leaves the value as it was.
            if (JalneTroSettingsProvider<JalneTroSettings>.Settings.TemplateDetailsButtonChecked == isChecked)
            {
                return;
            }
            JalneTroSettingsProvider<JalneTroSettings>.Settings.TemplateDetailsButtonChecked = isChecked;
            JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
        }

        /// <summary>
        ///     Shows the Details View
        /// </summary>
        public void ShowDetails()
        {
            // Without a subscriber nothing switches and the button state is not persisted either.
            if (this.SwitchDetailView != null)
            {
                this.SwitchDetailView(this, EventArgs.Empty);
                // The checked state read after raising the event is what gets saved for the next
                // start.
                this.SetTemplateDetailsButtonStateCache(this.viewGroupBox.TemplateDetailsButton.IsChecked);
            }
        }

        /// <summary>
        ///     Fill the original TemplateList
        /// </summary>
        public void FillList()
        {
            // Rebuilds Templates for the selected group or the current search, then restores the
            // selection.
            if (this.SelectedTemplateGroup == null)
            {
                return;
            }

            // Before languages are loaded and a sync has succeeded there is no language to filter
            // by, so the list stays as it is until a later reload.
            CultureInfoNamed documentLanguage = this.SelectedDocumentLanguage;
            if (documentLanguage == null)
            {
                return;
            }

            List<TemplateViewModel> templateViewModels;

            // The whole filter-and-map step is timed under the UI category.
            using (PerformanceStatistics.MeasureTime(category: "UI", name: "Template List: Loading and Mapping View Models"))
            {
                // Results are restricted to the selected document language and the repository's
                // default profile.
                var templateFilter = new TemplateFilter(this.repository)
                {
                    SelectedDocumentLanguage = documentLanguage.LCID,
                    SelectedProfileId = this.repository.DefaultProfileId
                };

                // Lowercased, non-empty search terms are used only for the caption; the filter
                // receives the raw SearchText. Example: if the splitting characters include a
                // space, "Letter  Draft" becomes letter and draft.
                var searchTerms =
                    (this.viewGroupBox.SearchText ?? string.Empty).Split(
                        TemplateFilterHelper.SearchTermSplittingCharacters.ToCharArray(),
                        StringSplitOptions.RemoveEmptyEntries).Select(s => s.ToLower()).ToArray();

                // Without search text the filter is limited to the selected group; with search
                // text no group is set, so the search spans all groups.
                if (string.IsNullOrEmpty(this.viewGroupBox.SearchText))
                {
                    this.SelectedTemplateGroupName = this.SelectedTemplateGroup.GetName();
                    templateFilter.TemplateGroup = this.SelectedTemplateGroup;
                }
                else
                {
                    // The caption becomes the search-results label followed by the terms in
                    // quotes, such as "letter draft".
                    this.SelectedTemplateGroupName = Resources.TemplateListSearchResults + " \"" +
                                                     string.Join(" ", searchTerms) + "\"";
                }

                // The ribbon's view filters restrict applications, template states and client
                // visibilities in both modes.
                templateFilter.AllowedApplications = this.viewGroupBox.GetAllowedApplications();
                templateFilter.AllowedTemplateStates = this.viewGroupBox.GetAllowedTemplateStates();
                templateFilter.AllowedWindowsClientVisibilities = this.viewGroupBox.GetAllowedWindowsClientVisibilities();
                templateFilter.SearchTerm = this.viewGroupBox.SearchText;

                // The out value of GetResults is discarded; each result is wrapped in a view model
                // sharing the one language converter.
                templateViewModels = templateFilter.GetResults(out _).Select(x => new TemplateViewModel(x, this.repository, this.DocumentLanguageLcidsToOrderedDisplayNamesConverter)).ToList();
            }

            // A new list instance is assigned, so the setter always notifies the view.
            this.Templates = templateViewModels;
            this.SelectTemplate();
        }

        /// <summary>
        ///     Initial template selection
        /// </summary>
        private void SelectTemplate()
        {
            // Prefers the template remembered for this group and falls back to the first one. An
            // empty list gives null and so the empty preview.
            TemplateViewModel templateViewModel = null;
            Guid selectedTemplateId;
            if (this.SelectedTemplateIdByTemplateGroupIdList.TryGetValue(this.SelectedTemplateGroup.Id, out selectedTemplateId))
            {
                // A remembered template that is no longer in the filtered list yields null here,
                // triggering the fallback.
                templateViewModel = this.Templates.SingleOrDefault(t => t.Id == selectedTemplateId);
            }
            // Assigning the selection also records it back into the dictionary for this group.
            this.SelectedTemplate = templateViewModel ?? this.Templates.FirstOrDefault();
        }

        #endregion INavigationAware, IConfirmNavigationRequest

        /// <summary>
        /// Raised by ShowDetails; subscribers perform the actual switch to the details view.
        /// </summary>
        public event EventHandler SwitchDetailView;

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Navigation away from this view is always confirmed immediately.
            continuationCallback(true);
        }

        #region Warning Header

        /// <summary>
        /// Backing field for the warning header's visibility flag.
        /// </summary>
        private bool showWarningHeader;

        public bool ShowWarningHeader
        {
            get { return this.showWarningHeader; }
            set
            {
                // Notifies on every assignment, including when the value did not change.
                this.showWarningHeader = value;
                this.RaisePropertyChanged(() => this.ShowWarningHeader);
            }
        }

        private string warningHeaderText;

        public string WarningHeaderText
        {
            get { return this.warningHeaderText; }
            set
            {
                // The header text is set from outside and only bound by the view.
                this.warningHeaderText = value;
                this.RaisePropertyChanged(() => this.WarningHeaderText);
            }
        }

        private string warningFixButtonHeaderText;

        public string WarningFixButtonHeaderText
        {
            get { return this.warningFixButtonHeaderText; }
            set
            {
                // Caption of the header's fix button; like the other header texts, it is assigned
                // from outside.
                this.warningFixButtonHeaderText = value;
                this.RaisePropertyChanged(() => this.WarningFixButtonHeaderText);
            }
        }

        private EventCommand fixWarningHeader;

        public EventCommand FixWarningHeader
        {
            // Created on first access and kept, so all bindings and subscribers share one command
            // instance.
            get { return this.fixWarningHeader ?? (this.fixWarningHeader = new EventCommand()); }
        }

        #endregion Warning Header
    }
}
