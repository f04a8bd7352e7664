/*
 * Backs a recipient dialog that keeps an ordered recipient list, a search-result list filled by
 * pluggable search providers, and detail selections (salutation, letter salutation, greeting
 * formula, shipping method) that are mirrored onto the selected contact. The constructor only
 * wires commands, lists and change handlers. Initialize must run next to supply the providers and
 * configuration, because SetDefaults, UpdateDetails and the Set* helpers use those providers.
 * Search-provider events and the background address-book load reach the UI-bound collections
 * through the dispatcher captured at construction. A PropertyChanged handler on the instance
 * itself copies each selection into the Preview contact. Distribution lists can be loaded into the
 * recipient list, saved from it, renamed or deleted, and saves with undecided contact conflicts
 * are held until a conflict dialog answers.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Controls.Prism;
using JalneTro.Core.DialogService;
using JalneTro.Core.Extensions;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;
using JalneTro.RecipientAddresses.View;
using JalneTro.Server.RecipientAddresses;
using JalneTro.Server.RecipientAddresses.ResourceProviders;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Xml.Linq;

namespace JalneTro.RecipientAddresses.ViewModel
{
    /// <summary>
    /// NonShared creation means every MEF import of this view model gets its own instance, so
    /// recipient lists, selections and provider event subscriptions are not shared between dialogs.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class RecipientDialogViewModel : NotificationObject, IDisposable, IDialogViewModel
    {
        /// <summary>
        /// Last-resort country used by SetCountryNameByCountryInformation when neither the contact
        /// nor the configured default country code matches any available country; the display name
        /// below pairs with this short code.
        /// </summary>
        private static readonly string s_countryShortCodeFallback = "CH";
        private static readonly string s_countryNameFallback = "Switzerland";

        /// <summary>
        /// Throwaway holder whose ImportMany property is filled by SatisfyImportsOnce in
        /// InitSearchProviders. With the NonShared policy, each retriever gets fresh provider
        /// instances, so every active configuration initializes its own provider object.
        /// </summary>
        protected class ProviderRetriever
        {
            [ImportMany(RequiredCreationPolicy = CreationPolicy.NonShared)]
            public IEnumerable<Lazy<IAddressSearchProvider, IAddressSearchProviderMetadata>> Providers { get; set; }
        }

        /// <summary>
        /// Captured on the thread that builds the view model, so background address-book work and
        /// search-provider events can marshal their updates back to the thread that owns the bound
        /// collections.
        /// </summary>
        private readonly Dispatcher _currentDispatcher;
        /// <summary>
        /// First local, writable address book found by the background load in
        /// InitAddresbookProvider. It stays null until that load succeeds, and both save paths
        /// report an error instead of saving while it is null.
        /// </summary>
        private IAddressbook _defaultAddressBook;
        private IRepositoryProxy _repositoryProxy;
        private SalutationsProvider _salutationsProvider;
        private LetterSalutationsProvider _letterSalutationsProvider;
        private GreetingFormulaProvider _greetingFormulaProvider;
        private ShippingMethodProvider _shippingMethodProvider;
        private IMessageService _messageService;
        /// <summary>
        /// Holds only the providers kept by InitSearchProviders after the id and whitelist checks;
        /// Dispose uses this list to unhook the four search events.
        /// </summary>
        private List<IAddressSearchProvider> _searchProviders;
        private readonly IAddressbookProvider _addressbookProvider;
        private IDialogService _dialogService;
        private ObservableCollection<IDistributionList> _distributionLists;
        private ContactItem _preview;

        private bool _internalRecipient;
        private bool _personOverCompany;
        private bool _applyLayout;
        private readonly JalneTro.Shared.Converter.AddressBlockGenerator _labelConverter = new JalneTro.Shared.Converter.AddressBlockGenerator();
        private bool _editButtonEnabled;
        private bool _isSearching;
        /// <summary>
        /// Gate for the two-way link between SelectedSalutation and SelectedLetterSalutation.
        /// UpdateLetterSalutation and UpdateSalutation return at once while it is false, and each
        /// clears it while it changes the other selection so the change does not bounce back. It
        /// starts false and becomes true after the first UpdateDetails that finds contact data, or
        /// after OpenRecipientDetailsDialog returns.
        /// </summary>
        internal bool UpdateSalutations { private get; set; }

        private bool _detailsVisible;
        public bool DetailsVisible
        {
            get => _detailsVisible;
            set
            {
                if (value != _detailsVisible)
                {
                    _detailsVisible = value;
                    RaisePropertyChanged(() => DetailsVisible);
                }
            }
        }

        public XElement RecipientDetailSimpleViewConfiguration { get; set; }

        public bool FullDetailMode { get; private set; }

        /// <summary>
        /// Static, so every instance reads and writes the same list. The constructor fills it from
        /// resources and Initialize replaces it, so the most recent instance to run either one
        /// decides the addressing types for all instances.
        /// </summary>
        public static List<string> AddressingTypes { get; private set; }
        public ObservableCollection<ContactListItem> SearchResultList { get; private set; }

        private bool _searchResultListShowMessage;
        public bool SearchResultListShowMessage
        {
            get => _searchResultListShowMessage;
            set
            {
                if (value != _searchResultListShowMessage)
                {
                    _searchResultListShowMessage = value;
                    RaisePropertyChanged(() => SearchResultListShowMessage);
                }
            }
        }
        private string _recipientListMessage = "";
        /// <summary>
        /// RecipientListShowMessage is derived from this text, so both notifications are raised to
        /// keep a binding on the flag in step with the message.
        /// </summary>
        public string RecipientListMessage
        {
            get => _recipientListMessage;
            set
            {
                if (value != _recipientListMessage)
                {
                    _recipientListMessage = value;
                    RaisePropertyChanged(() => RecipientListMessage);
                    RaisePropertyChanged(() => RecipientListShowMessage);
                }
            }
        }
        private string _recipientToLabel;
        public string RecipientToLabel
        {
            get => _recipientToLabel;
            set
            {
                if (value != _recipientToLabel)
                {
                    _recipientToLabel = value;
                    RaisePropertyChanged(() => RecipientToLabel);
                }
            }
        }
        private string _recipientCcLabel;
        public string RecipientCcLabel
        {
            get => _recipientCcLabel;
            set
            {
                if (value != _recipientCcLabel)
                {
                    _recipientCcLabel = value;
                    RaisePropertyChanged("RecipientCcLabel");
                }
            }
        }
        private string _recipientBccLabel;
        public string RecipientBccLabel
        {
            get => _recipientBccLabel;
            set
            {
                if (value != _recipientBccLabel)
                {
                    _recipientBccLabel = value;
                    RaisePropertyChanged("RecipientBccLabel");
                }
            }
        }
        public bool RecipientListShowMessage
        {
            get { return !String.IsNullOrEmpty(RecipientListMessage); }
        }
        /// <summary>
        /// Limit checked by AddRecipientsAllowed; zero turns the limit off.
        /// </summary>
        public int MaxContactItems { get; set; }

        private ObservableCollection<ContactListItem> _recipientList;
        /// <summary>
        /// Sorting assigns a new collection here instead of changing the old one. The command
        /// can-execute refresh is needed because the sort and remove predicates read this list.
        /// </summary>
        public ObservableCollection<ContactListItem> RecipientList
        {
            get
            {
                return _recipientList;
            }
            set
            {
                if (value != _recipientList)
                {
                    _recipientList = value;
                    RaisePropertyChanged(() => RecipientList);
                    RecipientCommandExecuteChanged();
                }
            }
        }
        private ContactListItem _recipientSelectedItem;
        /// <summary>
        /// Setting this also runs UpdateDetails through the instance's own PropertyChanged handler,
        /// which loads Preview and all detail selections from the chosen item, or resets them when
        /// the value is null.
        /// </summary>
        public ContactListItem RecipientSelectedItem
        {
            get
            {
                return _recipientSelectedItem;
            }
            set
            {
                if (value != _recipientSelectedItem)
                {
                    _recipientSelectedItem = value;
                    RaisePropertyChanged(() => RecipientSelectedItem);
                    RecipientCommandExecuteChanged();
                }
            }
        }
        public bool RecipientIsSelected
        {
            get
            {
                return RecipientSelectedItem != null;
            }
        }

        /// <summary>
        /// Stored in the global settings rather than on this instance, and each change is saved at
        /// once, so the choice carries over to later dialogs. OutlookContactSaveEnabled forces it
        /// off when saving is disabled.
        /// </summary>
        public bool SaveRecipientsInOutlook
        {
            get
            {
                return JalneTroSettingsProvider<JalneTroSettings>.Settings.SaveRecipientsInOutlook;
            }
            set
            {
                if (value != JalneTroSettingsProvider<JalneTroSettings>.Settings.SaveRecipientsInOutlook)
                {
                    JalneTroSettingsProvider<JalneTroSettings>.Settings.SaveRecipientsInOutlook = value;
                    JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
                    RaisePropertyChanged(() => SaveRecipientsInOutlook);
                }
            }
        }

        /// <summary>
        /// Replaced on every save attempt that finds conflicts needing a decision.
        /// SaveContactListResolved and SaveAddressbookResolved read the user's resolutions from it
        /// after the dialog closes, and SaveRecipientContactList skips work when its
        /// ConflictsResolved is true.
        /// </summary>
        private ContactConflictResolveViewModel _contactConflictsViewModel;
        public ContactConflictResolveViewModel ContactConflictsViewModel
        {
            get { return _contactConflictsViewModel; }
            set
            {
                _contactConflictsViewModel = value;
                RaisePropertyChanged(() => ContactConflictsViewModel);
            }
        }
        private bool _showContactConflictsDialog;
        public bool ShowContactConflictsDialog
        {
            get { return _showContactConflictsDialog; }
            set
            {
                if (_showContactConflictsDialog != value)
                {
                    _showContactConflictsDialog = value;
                    RaisePropertyChanged(() => ShowContactConflictsDialog);
                }
            }
        }
        private bool _showContactConflictsAddressbookDialog;
        public bool ShowContactConflictsAddressbookDialog
        {
            get { return _showContactConflictsAddressbookDialog; }
            set
            {
                if (_showContactConflictsAddressbookDialog != value)
                {
                    _showContactConflictsAddressbookDialog = value;
                    RaisePropertyChanged(() => ShowContactConflictsAddressbookDialog);
                }
            }
        }

        /// <summary>
        /// A new command is built on every read. Its parameter is the dialog result, which the
        /// Resolved methods treat as confirmed only when it is true.
        /// </summary>
        public DelegateCommand<bool?> ContactConflictsCloseCommand => new DelegateCommand<bool?>(SaveContactListResolved, (result) => true);
        public DelegateCommand<bool?> ContactConflictsAddressbookCloseCommand => new DelegateCommand<bool?>(SaveAddressbookResolved, (result) => true);


        private DelegateCommand<ContactListItem> _sortUpRecipientCommand;
        public DelegateCommand<ContactListItem> SortUpRecipientCommand
        {
            get
            {
                // Enabled only when at least two recipients exist and the selected one is not
                // first. For example, with three recipients and the selection at index 0 the
                // command is disabled; at index 2 it is enabled.
                return _sortUpRecipientCommand
                       ?? (_sortUpRecipientCommand = new DelegateCommand<ContactListItem>(SortUp
                           , a => RecipientList.Any() && RecipientList.Count > 1 && RecipientSelectedItem != null && RecipientList.IndexOf(RecipientSelectedItem) != 0));
            }
        }

        private DelegateCommand<ContactListItem> _sortDownRecipientCommand;
        public DelegateCommand<ContactListItem> SortDownRecipientCommand
        {
            get
            {
                // Mirror of SortUp: disabled when the selection is the last item. For example,
                // with three recipients and the selection at index 2 it is disabled.
                return _sortDownRecipientCommand
                       ?? (_sortDownRecipientCommand = new DelegateCommand<ContactListItem>
                           (SortDown
                               , a => RecipientList.Any() && RecipientList.Count > 1 && RecipientSelectedItem != null && RecipientList.IndexOf(RecipientSelectedItem) != RecipientList.Count - 1));
            }
        }

        private DelegateCommand<ContactListItem> _removeRecipientCommand;
        public DelegateCommand<ContactListItem> RemoveRecipientCommand
        {
            get
            {
                // Enablement depends on RecipientSelectedItem, but RemoveRecipient removes
                // whatever item arrives as the command parameter.
                return _removeRecipientCommand
                       ?? (_removeRecipientCommand =
                           new DelegateCommand<ContactListItem>
                           (RemoveRecipient
                               , a => RecipientSelectedItem != null));
            }
        }

        private DelegateCommand _removeAllRecipientCommand;
        public DelegateCommand RemoveAllRecipientCommand
        {
            get
            {
                return _removeAllRecipientCommand
                       ?? (_removeAllRecipientCommand =
                           new DelegateCommand
                           (RemoveAllRecipient
                               , () => RecipientList.Any()));
            }
        }

        private string _distributionListName;
        /// <summary>
        /// Save and Rename depend on a non-empty name, so a change to the name re-evaluates both
        /// commands.
        /// </summary>
        public string DistributionListName
        {
            get => _distributionListName;
            set
            {
                if (value != _distributionListName)
                {
                    _distributionListName = value;
                    RaisePropertyChanged(() => DistributionListName);
                    SaveContactListCommand.RaiseCanExecuteChanged();
                    RenameContactListCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private bool _outlookContactSaveShowOverlayIfEnabled;
        /// <summary>
        /// The overlay shows only while contact saving is enabled and the overlay flag is set; the
        /// setters of both inputs raise this derived property.
        /// </summary>
        public bool OutlookContactSaveShowOverlay => OutlookContactSaveEnabled && OutlookContactSaveShowOverlayIfEnabled;
        public bool OutlookContactSaveShowOverlayIfEnabled
        {
            get => _outlookContactSaveShowOverlayIfEnabled;
            private set
            {
                _outlookContactSaveShowOverlayIfEnabled = value;
                RaisePropertyChanged(() => OutlookContactSaveShowOverlayIfEnabled);
                RaisePropertyChanged(() => OutlookContactSaveShowOverlay);
            }
        }

        private string _outlookContactSaveOverlayText;
        public string OutlookContactSaveOverlayText
        {
            get => _outlookContactSaveOverlayText;
            set
            {
                _outlookContactSaveOverlayText = value;
                RaisePropertyChanged(() => OutlookContactSaveOverlayText);
            }
        }

        private bool _outlookContactsSaveEnabled;
        /// <summary>
        /// Turning saving off also clears SaveRecipientsInOutlook, which writes the global settings
        /// to storage through that property's setter.
        /// </summary>
        public bool OutlookContactSaveEnabled
        {
            get => _outlookContactsSaveEnabled;
            set
            {
                _outlookContactsSaveEnabled = value;
                RaisePropertyChanged(() => OutlookContactSaveEnabled);
                RaisePropertyChanged(() => OutlookContactSaveShowOverlay);
                if (!_outlookContactsSaveEnabled)
                    SaveRecipientsInOutlook = false;
            }
        }


        private IDistributionList _prevSelectedDistributionList;
        private IDistributionList _selectedDistributionList;
        /// <summary>
        /// Every change re-evaluates all four distribution-list commands because each can-execute
        /// reads the selection. The previous value is what RenameContactList renames:
        /// CanRenameContactList requires the current selection to be null and a previous one to
        /// exist.
        /// </summary>
        public IDistributionList SelectedDistributionList
        {
            get => _selectedDistributionList;
            set
            {
                if (value != _selectedDistributionList)
                {
                    //Track so that selection can later be set back to this one
                    _prevSelectedDistributionList = _selectedDistributionList;
                    _selectedDistributionList = value;
                    RaisePropertyChanged(() => SelectedDistributionList);
                    RenameContactListCommand.RaiseCanExecuteChanged();
                    DeleteContactListCommand.RaiseCanExecuteChanged();
                    LoadContactListCommand.RaiseCanExecuteChanged();
                    SaveContactListCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<IDistributionList> DistributionLists
        {
            get => _distributionLists;
            private set
            {
                _distributionLists = value;
                RaisePropertyChanged(() => DistributionLists);
            }
        }

        public DelegateCommand DeleteContactListCommand { get; }
        public DelegateCommand LoadContactListCommand { get; }
        public DelegateCommand SaveContactListCommand { get; }
        public DelegateCommand RenameContactListCommand { get; }
        private List<TabItem> _searchMasks;
        public List<TabItem> SearchMasks
        {
            get => _searchMasks;
            set
            {
                _searchMasks = value;
                RaisePropertyChanged(() => SearchMasks);
            }
        }

        public bool AddRecipientAllowed => AddRecipientsAllowed(1);

        /// <summary>
        /// Counts the recipients that would exist after adding. For example, with MaxContactItems 5
        /// and 4 recipients, adding 1 gives 5, which is allowed, and adding 2 gives 6, which is
        /// refused; MaxContactItems 0 allows any count.
        /// </summary>
        public bool AddRecipientsAllowed(int numberOfRecipients)
        {
            if (MaxContactItems == 0)
                return true;
            return RecipientList.Count + numberOfRecipients <= MaxContactItems;
        }

        /// <summary>
        /// Only PreviewAddressBlock is raised here; UpdateDetails raises the availability
        /// properties that also depend on Preview in its finally block.
        /// </summary>
        public ContactItem Preview
        {
            get => _preview;
            set
            {
                _preview = value;
                RaisePropertyChanged(() => PreviewAddressBlock);
            }
        }

        /// <summary>
        /// Rebuilt on every read from the current Preview, with Lcid passed under the "LCID" key so
        /// the generator can use that locale.
        /// </summary>
        public string PreviewAddressBlock => _labelConverter.GenerateAddressBlock(Preview, new Dictionary<string, object> { { "LCID", Lcid } });
        public ObservableCollection<Salutation> Salutations { get; private set; }
        private Salutation _selectedSalutation;
        public Salutation SelectedSalutation
        {
            get => _selectedSalutation;
            set
            {
                if (value != _selectedSalutation)
                {
                    _selectedSalutation = value;
                    RaisePropertyChanged(() => SelectedSalutation);
                }
            }
        }
        public ObservableCollection<Transmission> ShippingMethods { get; private set; }
        private Transmission _selectedShippingMethod;
        public Transmission SelectedShippingMethod
        {
            get => _selectedShippingMethod;
            set
            {
                if (value != _selectedShippingMethod)
                {
                    _selectedShippingMethod = value;
                    RaisePropertyChanged(() => SelectedShippingMethod);
                }
            }
        }

        /// <summary>
        /// Read from the provider on every access. SetLetterSalutation adds unknown entries
        /// straight into the collection this returns.
        /// </summary>
        public ObservableCollection<Salutation> LetterSalutations => _letterSalutationsProvider.Get();

        private Salutation _selectedLetterSalutation;
        public Salutation SelectedLetterSalutation
        {
            get => _selectedLetterSalutation;
            set
            {
                if (value != _selectedLetterSalutation)
                {
                    _selectedLetterSalutation = value;
                    RaisePropertyChanged(() => SelectedLetterSalutation);
                }
            }
        }
        public ObservableCollection<GreetingFormula> GreetingFormulas { get; private set; }
        private GreetingFormula _selectedGreetingFormula;
        public GreetingFormula SelectedGreetingFormula
        {
            get => _selectedGreetingFormula;
            set
            {
                if (value != _selectedGreetingFormula)
                {
                    _selectedGreetingFormula = value;
                    RaisePropertyChanged(() => SelectedGreetingFormula);
                }
            }
        }
        public bool InternalRecipient
        {
            get => _internalRecipient;
            set
            {
                if (value != _internalRecipient)
                {
                    _internalRecipient = value;
                    RaisePropertyChanged(() => InternalRecipient);
                }
            }
        }
        public bool PersonOverCompany
        {
            get => _personOverCompany;
            set
            {
                if (value != _personOverCompany)
                {
                    _personOverCompany = value;
                    RaisePropertyChanged(() => PersonOverCompany);
                }
            }
        }
        /// <summary>
        /// Requires a person with a last name, a company with a non-empty name line, and provider
        /// layout turned off; only then is the person-or-company ordering a real choice.
        /// </summary>
        public bool PersonOverCompanyAvailable => CustomLayoutAvailable && ContactAvailable
                                                  && CompanyAvailable;

        public bool ApplyLayout
        {
            get => _applyLayout;
            set
            {
                if (value != _applyLayout)
                {
                    _applyLayout = value;
                    RaisePropertyChanged(() => ApplyLayout);
                    RaisePropertyChanged(() => LayoutAvailable);
                    RaisePropertyChanged(() => CustomLayoutAvailable);
                    RaisePropertyChanged(() => PersonOverCompanyAvailable);
                }
            }
        }
        /// <summary>
        /// A custom layout is offered only when the provider layout is off and the preview has at
        /// least a person with a last name or a company name.
        /// </summary>
        public bool CustomLayoutAvailable => !ApplyLayout && (ContactAvailable || CompanyAvailable);

        public bool ContactAvailable => Preview != null && Preview.Person != null &&
                                        !string.IsNullOrEmpty(Preview.Person.LastName);

        public bool CompanyAvailable
        {
            get
            {
                // True only when at least one company-name line is non-empty; a company whose name
                // lines are all empty counts as missing.
                return Preview != null && Preview.Company != null && Preview.Company.CompanyName != null &&
                       Preview.Company.CompanyName.Lines != null &&
                       Preview.Company.CompanyName.Lines.Any(x => !string.IsNullOrEmpty(x));
            }
        }

        public bool LayoutAvailable
        {
            get
            {
                // Uses the first provider data entry that has a Label and returns true only when
                // its formatted string is non-empty; with no provider data, or no labelled entry,
                // the result is false.
                if (Preview != null)
                {
                    if (Preview.AddressProviderData.Any())
                    {
                        AddressProviderData label =
                            Preview.AddressProviderData.FirstOrDefault(x => x.Label != null);
                        if (label != null)
                        {
                            return label.Label != null && !string.IsNullOrEmpty(label.Label.FormattedString);
                        }
                    }
                }

                return false;
            }
        }
        public bool EditButtonEnabled
        {
            get => _editButtonEnabled;
            set
            {
                if (value != _editButtonEnabled)
                {
                    _editButtonEnabled = value;
                    RaisePropertyChanged(() => EditButtonEnabled);
                }
            }
        }
        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                if (value != _isSearching)
                {
                    _isSearching = value;
                    RaisePropertyChanged(() => IsSearching);
                }
            }
        }

        private string _searchErrorText = Resources.SearchErrorTextNoResult;
        public string SearchErrorText
        {
            get => _searchErrorText;
            set
            {
                if (value != _searchErrorText)
                {
                    _searchErrorText = value;
                    RaisePropertyChanged(() => SearchErrorText);
                }
            }
        }
        /// <summary>
        /// Locale id given to Initialize; it selects localized country names, is passed to the
        /// address-block generator and is handed on to the details dialog.
        /// </summary>
        public int Lcid { get; private set; }

        public bool IsMultiLetter { get; set; }

        private bool UseEnglishCountryNames { get; set; }

        /// <summary>
        /// Null means search results keep their own city capitalization; a value overrides it on
        /// every result in ProceedSearchResultEvent. SalutationOnSeparateLineDefault below works
        /// the same way.
        /// </summary>
        private bool? CapitalizedCitiesDefault { get; set; }

        private bool? SalutationOnSeparateLineDefault { get; set; }


        /// <summary>
        /// The address-book provider is imported with AllowDefault, so it can be null; every
        /// distribution-list command and InitAddresbookProvider check it before use.
        /// </summary>
        [ImportingConstructor]
        public RecipientDialogViewModel(IMessageService messageService,
            [Import(AllowDefault = true)] IAddressbookProvider addressbookProvider,
            IDialogService dialogService, IRepositoryProxy repositoryProxy)
        {
            _dialogService = dialogService;

            _messageService = messageService;

            _addressbookProvider = addressbookProvider;

            //Remember dispatcher for UI access outside UI thread

            _currentDispatcher = Dispatcher.CurrentDispatcher;

            _repositoryProxy = repositoryProxy;

            // Maps the RecipientDialog view to this view-model type in the dialog service.
            dialogService.RegisterView<RecipientDialog, RecipientDialogViewModel>();

            //Setup DistributionList CAL commands

            LoadContactListCommand = new DelegateCommand(LoadContactList, CanLoadContactList);
            // Each command pairs an action with a can-execute check. The checks read the
            // selection, name and list, so their setters and the list's CollectionChanged handler
            // raise RaiseCanExecuteChanged.
            SaveContactListCommand = new DelegateCommand(SaveContactList, CanSaveContactList);
            DeleteContactListCommand = new DelegateCommand(DeleteContactList, CanDeleteContactList);
            RenameContactListCommand = new DelegateCommand(RenameContactList, CanRenameContactList);

            //Init Lists

            SearchResultList = new ObservableCollection<ContactListItem>();
            RecipientList = new ObservableCollection<ContactListItem>();

            // Temporary addressing types from a semicolon-separated resource; Initialize
            // overwrites them with the caller's list.
            AddressingTypes = Resources.AddressingTypes.Split(';').ToList();
            RecipientList.CollectionChanged += RecipientListCollectionChanged;

            // Self-subscription that turns selection changes into Preview updates; Dispose removes
            // it.
            this.PropertyChanged += RecipientDialogViewModelPropertyChanged;
        }

        /// <summary>
        /// Must run before the dialog is used. Providers are stored first because the Set* calls
        /// below read them, and the address-book load starts before the search providers are built.
        /// Labels come from addressingTypes positions 0, 1 and 2; a list with only two entries
        /// leaves the Bcc label null.
        /// </summary>
        public void Initialize(bool fullDetailMode,
            SalutationsProvider newSalutationsProvider, LetterSalutationsProvider newLetterSalutationsProvider,
            GreetingFormulaProvider newGreetingFormulaProvider,
            ShippingMethodProvider newShippingMethodProvider,
            IEnumerable<XElement> searchProviderConfigurations, List<string> addressingTypes,
            int lcid, bool useEnglishCountryNames, bool? salutationOnSeparateLineDefault, bool? capitalizedCitiesDefault,
            List<CountryField> customCountries, string defaultLanguageCode, string defaultCountryCode)
        {
            _salutationsProvider = newSalutationsProvider;
            _letterSalutationsProvider = newLetterSalutationsProvider;
            _greetingFormulaProvider = newGreetingFormulaProvider;
            _shippingMethodProvider = newShippingMethodProvider;
            Lcid = lcid;
            UseEnglishCountryNames = useEnglishCountryNames;
            CapitalizedCitiesDefault = capitalizedCitiesDefault;
            SalutationOnSeparateLineDefault = salutationOnSeparateLineDefault;
            CustomCountries = customCountries;
            DefaultLanguageCode = defaultLanguageCode;
            DefaultCountryCode = defaultCountryCode;

            AddressingTypes = addressingTypes;
            DetailsVisible = true;
            FullDetailMode = fullDetailMode;

            // Passing null makes each Set* refresh its list from the provider and select the
            // provider's default, or the preselected entry for shipping.
            SetSalutation(null);
            SetLetterSalutation(null);
            SetGreetingFormula(null);
            SetShippingMethod(null);

            RecipientToLabel = addressingTypes.ElementAtOrDefault(0);
            RecipientCcLabel = addressingTypes.ElementAtOrDefault(1);
            RecipientBccLabel = addressingTypes.ElementAtOrDefault(2);

            if (IsOutlookAddressbookFeatureEnabled(searchProviderConfigurations))
                InitAddresbookProvider();
            InitSearchProviders(searchProviderConfigurations);
        }

        public string DefaultCountryCode { get; private set; }
        public string DefaultLanguageCode { get; private set; }
        public List<CountryField> CustomCountries { get; private set; }

        private bool IsOutlookAddressbookFeatureEnabled(IEnumerable<XElement> providerConfigurations)
        {
            // Uses the configuration whose id matches a fixed identifier, ignoring case, so each
            // configuration is expected to carry an id attribute. The result is true only when
            // "active" parses as true and no DisableContactIntegration child parses as true. For
            // example, active="True" with no such child gives TryParse(null) false and therefore
            // true; a missing configuration gives false.
            var config = providerConfigurations.FirstOrDefault(t => string.Equals(t.Attribute("id").Value, "A244D5EF-93F6-4A2C-9B62-F6DA64590B8C", StringComparison.OrdinalIgnoreCase));
            var active = bool.TryParse(config?.Attribute("active")?.Value, out var activeResult) && activeResult;
            var disableContactIntegration = bool.TryParse(config?.Elements("DisableContactIntegration")?.FirstOrDefault()?.Value, out var comResult) && comResult;
            return active && !disableContactIntegration;
        }

        private void InitAddresbookProvider()
        {
            // The overlay with the retrieving text is shown and saving is enabled before any
            // background work starts, so the user sees a waiting state at once.
            OutlookContactSaveOverlayText = Core.Resources.OutlookAddressbooksRetrieving;
            OutlookContactSaveShowOverlayIfEnabled = true;
            OutlookContactSaveEnabled = true;
            // Address books are read on a pool thread, and every result is kept in locals. Bound
            // properties are changed only inside the single dispatcher Invoke at the end, on the
            // thread that owns them.
            Task.Run(() =>
           {
                // Without a provider the task ends here, and the overlay keeps the retrieving text
                // because no dispatcher update follows.
                if (_addressbookProvider == null)
                    return;
               _addressbookProvider.AllowPublicAddressBooks = false;

                bool initializeSucceeded = false, prepareSucceeded = false;
                Trace.WriteLine("RecipientDialog: Start initializing Outlook address books");
                _addressbookProvider.InitializeAddressbooks();
                // Initialization counts as successful only when at least one address book exists
                // afterwards.
                initializeSucceeded = _addressbookProvider.Addressbooks?.Any() == true;
                Trace.WriteLine($"RecipientDialog: Finished initializing Outlook address books – success: {initializeSucceeded}");

                Trace.WriteLine("RecipientDialog: Start preparing Outlook address books");
                var resultDistributionLists = new ObservableCollection<IDistributionList>();

                Trace.WriteLine("Setting default addressbook");
                // The default target for new lists and for saving recipients is the first address
                // book that is both local and writable; none gives null.
                var resultDefaultAddressBook = _addressbookProvider.Addressbooks.FirstOrDefault(x =>
                    x.IsLocal && x.IsWritable);

                Trace.WriteLine("Adding Outlook distribution lists");
                // Distribution lists from every address book are merged into one list sorted by
                // name, and the first of them becomes the initial selection.
                _addressbookProvider.Addressbooks.SelectMany(x => x.GetDistributionList()).OrderBy(x => x.Name).ToList().ForEach(resultDistributionLists.Add);

                Trace.WriteLine("Selecting distribution list (use first occurring)");
                var resultSelectedDistributionList = resultDistributionLists.FirstOrDefault();

                prepareSucceeded = _addressbookProvider.Addressbooks?.Any() == true;
                Trace.WriteLine($"RecipientDialog: Finished preparing Outlook address books – success: {prepareSucceeded}");

                _currentDispatcher.Invoke(() =>
                {
                    // On success the lists, selection and default address book are published and
                    // the overlay is hidden; on failure the overlay stays and only its text
                    // changes.
                    if (initializeSucceeded && prepareSucceeded)
                    {
                        DistributionLists = resultDistributionLists;
                        SelectedDistributionList = resultSelectedDistributionList;
                        _defaultAddressBook = resultDefaultAddressBook;
                        OutlookContactSaveShowOverlayIfEnabled = false;
                    }
                    else
                    {
                        OutlookContactSaveOverlayText = Core.Resources.OutlookAddressbooksRetrievedNone;
                    }
                    Trace.WriteLine("RecipientDialog: Updated UI with address books}");
                });
            });
        }

        [Import]
        private ICompositionService CompositionService { get; set; }
        /// <summary>
        /// For each configuration whose "active" attribute parses as true (bool.Parse needs a valid
        /// value), a freshly composed retriever supplies the provider whose metadata id matches the
        /// configuration id, ignoring case. That provider is initialized with its configuration,
        /// then kept only if it passes the visibility whitelist. Configurations without a matching
        /// provider are skipped.
        /// </summary>
        private void InitSearchProviders(IEnumerable<XElement> configurations)
        {
            var config = configurations.ToList();
            var searchProviders = new List<IAddressSearchProvider>();
            foreach (var configuration in config.Where(x => bool.Parse((string)x.Attribute("active"))).ToList())
            {
                var retriever = new ProviderRetriever();
                // Composing a new retriever for each configuration gives every configuration its
                // own NonShared provider instances, even when two configurations name the same
                // provider id.
                AttributedModelServices.SatisfyImportsOnce(CompositionService, retriever);

                ProviderRetriever providerRetriever = retriever;
                Lazy<IAddressSearchProvider, IAddressSearchProviderMetadata> module =
                    providerRetriever.Providers
                        .FirstOrDefault(p => p.Metadata.Id.Equals((string)configuration.Attribute("id"), StringComparison.InvariantCultureIgnoreCase));
                if (module != null)
                {
                    var searchProvider = module.Value;
                    searchProvider.Init(configuration);

                    // An empty whitelist lets everyone see the provider. Otherwise the current
                    // user's SID or one of their group SIDs must be listed. For example, a
                    // whitelist {S1} admits a user whose own SID is S2 when S1 is among that
                    // user's group SIDs.
                    if (searchProvider.VisibilityWhiteList.Any())
                    {
                        if (!searchProvider.VisibilityWhiteList.Contains(_repositoryProxy.CurrentUser.SID)
                            && !searchProvider.VisibilityWhiteList.Any(sid => _repositoryProxy.CurrentUser.GroupSids.Contains(sid)))
                        {
                            continue;
                        }
                    }
                    searchProviders.Add(searchProvider);
                }
            }

            // Only kept providers are subscribed. Dispose unsubscribes the same four handlers
            // through _searchProviders.
            searchProviders.ForEach(x => x.SearchResultEvent += OnSearchResultEvent);
            searchProviders.ForEach(x => x.ErrorResultEvent += OnErrorResultEvent);
            searchProviders.ForEach(x => x.BeginSearchEvent += OnBeginSearchEvent);
            searchProviders.ForEach(x => x.EndSearchEvent += OnEndSearchResultEvent);

            _searchProviders = searchProviders;
            // Tabs are built only for providers whose IsActive is true, in ascending Order; the
            // full configuration list is passed again to look up each provider's
            // hiddenIfNotAvailable flag.
            SearchMasks = _searchProviders.Where(x => x.IsActive).OrderBy(x => x.Order).Select(x => CreateTabItem(x, HiddenIfNotAvailable(x.Id, config))).ToList();
        }

        /// <summary>
        /// The provider Guid is formatted with ToString and compared to the configuration id
        /// attributes, ignoring case. The first matching element whose hiddenIfNotAvailable parses
        /// as a boolean decides the result; with no such element the result is false.
        /// </summary>
        private bool HiddenIfNotAvailable(Guid providerId, IEnumerable<XElement> config)
        {
            var idAsString = providerId.ToString();
            foreach (var xElement in config.Where(xElement => string.Equals((string)xElement.Attribute("id"), idAsString, StringComparison.InvariantCultureIgnoreCase)))
            {
                if (bool.TryParse((string)xElement.Attribute("hiddenIfNotAvailable"), out bool result))
                    return result;
            }
            return false;
        }

        /// <summary>
        /// Each tab starts disabled with a dimmed icon (opacity 0.3) and is collapsed when
        /// hiddenIfNotAvailable is set. It is enabled, shown and brightened only after
        /// provider.IsAvailable, read on a pool thread, reports true.
        /// </summary>
        private TabItem CreateTabItem(IAddressSearchProvider provider, bool hiddenIfNotAvailable)
        {
            TabItem item = new TabItem
            {
                ToolTip = provider.DisplayName,
                IsEnabled = false,
                Content = new ScrollViewer
                {
                    Content = provider.SearchMask,
                    VerticalScrollBarVisibility =
                        ScrollBarVisibility.Auto,
                    HorizontalScrollBarVisibility =
                        ScrollBarVisibility.Disabled
                },
                Header = new HeaderedContentControl() { Content = new Image() { Source = provider.Icon, ToolTip = provider.DisplayName, Width = 16, Height = 16, Opacity = 0.3 } }
            };
            item.SetValue(AutomationProperties.NameProperty, provider.DisplayName);
            if (hiddenIfNotAvailable)
                item.Visibility = Visibility.Collapsed;

            // IsAvailable is read off the dispatcher thread, and the result is applied with
            // BeginInvoke because tab and image properties may only be changed on the thread that
            // owns them.
            ThreadPool.QueueUserWorkItem(a =>
            {
                var value = provider.IsAvailable;
                _currentDispatcher.BeginInvoke(() =>
                {
                    item.IsEnabled = value;
                    if (value)
                    { if (!item.Visibility.Equals(Visibility.Visible))
                            item.Visibility = Visibility.Visible; }
                    ((Image)((HeaderedContentControl)item.Header).Content).Opacity = value ? 1 : 0.3;
                });
            });

            // A weak handler keeps the provider from holding the tab alive; later changes to
            // DisplayName or Icon update the tab tooltip, the image tooltip and the image source.
            if (provider is INotifyPropertyChanged p)
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(p, nameof(p.PropertyChanged),
                    (sender, e) =>
                    {
                        switch (e.PropertyName)
                        {
                            case nameof(provider.DisplayName):
                                item.ToolTip = provider.DisplayName;
                                ((Image)((HeaderedContentControl)item.Header).Content).ToolTip = provider.DisplayName;
                                break;
                            case nameof(provider.Icon):
                                ((Image)((HeaderedContentControl)item.Header).Content).Source = provider.Icon;
                                break;
                        }
                    });
            return item;
        }

        /// <summary>
        /// Any add, remove or clear can change Save's "list not empty" check and the sort and
        /// remove predicates, so all of them are re-evaluated.
        /// </summary>
        private void RecipientListCollectionChanged(object sender,
                                                        NotifyCollectionChangedEventArgs e)
        {
            SaveContactListCommand.RaiseCanExecuteChanged();
            RecipientCommandExecuteChanged();
        }

        private bool CanRenameContactList()
        {
            // Rename is possible only when no list is selected but one was selected before, and a
            // new name has been typed; the previously selected list is the one renamed.
            return _addressbookProvider != null
                   && SelectedDistributionList == null
                   && _prevSelectedDistributionList != null
                   && !string.IsNullOrEmpty(_distributionListName);
        }

        /// <summary>
        /// Renames the previously selected list, reloads every list from all address books in name
        /// order, reselects the renamed list and reports the old and new names.
        /// </summary>
        private void RenameContactList()
        {
            if (_addressbookProvider == null)
                return;
            //Rename selected DistributionList

            var oldName = _prevSelectedDistributionList.Name;
            var newName = _distributionListName;

            Trace.WriteLine($"Renaming Outlook distribution list '{oldName}' to '{newName}'");
            _prevSelectedDistributionList.Rename(newName);

            //Simplest approach: clear and re-add DistributionLists
            DistributionLists.Clear();

            Trace.WriteLine("Reloading all Outlook distribution lists");
            _addressbookProvider.Addressbooks.SelectMany(x => x.GetDistributionList()).OrderBy(x => x.Name).ToList().ForEach(DistributionLists.Add);
            //Select previously selected item
            Trace.WriteLine("Selecting previously selected distribution list");
            SelectedDistributionList = _prevSelectedDistributionList;

            _messageService.Information(Core.Resources.DistributionListMessageTitle, string.Format(Core.Resources.DistributionListMessageInfoRenamed, oldName, newName));
        }

        private void DeleteContactList()
        {
            if (_addressbookProvider == null)
                return;
            // The warning result is nullable; null or false counts as cancel, and only true goes
            // on to delete.
            bool? result = _messageService.Warning(Core.Resources.DistributionListMessageTitle,
                string.Format(Core.Resources.DistributionListMessageWarningDelete, SelectedDistributionList.Name));
            if (!result.GetValueOrDefault()) return;

            Trace.WriteLine($"Deleting Outlook distribution list '{SelectedDistributionList.Name}'");
            SelectedDistributionList.Delete();

            // After deleting, the lists are rebuilt in name order from every address book and the
            // first list, or null when none are left, becomes the selection.
            DistributionLists.Clear();

            Trace.WriteLine("Reloading all Outlook distribution lists");
            _addressbookProvider.Addressbooks.SelectMany(x => x.GetDistributionList()).OrderBy(x => x.Name).ToList().ForEach(DistributionLists.Add);

            Trace.WriteLine("Selecting distribution list (use first occurring)");
            SelectedDistributionList = DistributionLists.FirstOrDefault();
        }

        private bool CanDeleteContactList()
        {
            return _addressbookProvider != null && SelectedDistributionList != null;
        }

        private bool CanSaveContactList()
        {
            // Needs a name and at least one recipient. It does not check the address-book
            // provider; SaveContactList returns early without one.
            return !string.IsNullOrEmpty(DistributionListName) && RecipientList.Count > 0;
        }

        private bool CanLoadContactList()
        {
            return _addressbookProvider != null && SelectedDistributionList != null;
        }

        /// <summary>
        /// Replaces the recipient list with the members of the selected distribution list. A
        /// non-empty list is replaced only after the user confirms.
        /// </summary>
        private void LoadContactList()
        {
            if (_selectedDistributionList == null)
                return;

            //Check whether clear-dialog should be shown

            if (RecipientList.Count > 0)
            {
                bool? result = _messageService.Warning(Core.Resources.DistributionListMessageTitle,
                    string.Format(Core.Resources.DistributionListMessageWarningLoad, SelectedDistributionList.Name));
                if (!result.GetValueOrDefault()) return;
            }

            //Clear current recipient list

            RecipientSelectedItem = null;
            RecipientList.Clear();

            //Add distribution list to recipientlist

            _selectedDistributionList.GetContactList().ToList().ForEach(
                x => RecipientList.Add(
                    PrepareNewItemToAdd(new ContactListItem(x, AddressingTypes, null), _letterSalutationsProvider,
                        Salutations, GreetingFormulas, LetterSalutations, CustomCountries, UseEnglishCountryNames, DefaultCountryCode, Lcid)));
            if (RecipientList.Any())
                RecipientSelectedItem = RecipientList.FirstOrDefault();
        }

        /// <summary>
        /// Saves the recipients into the list named by DistributionListName, matched by exact,
        /// case-sensitive name among the loaded lists. An existing list is validated and
        /// overwritten only after the user agrees. Otherwise a new list is created in the default
        /// address book, added and selected, so the code below always works on
        /// SelectedDistributionList.
        /// </summary>
        public void SaveContactList()
        {
            if (_addressbookProvider == null)
                return;

            if (string.IsNullOrEmpty(DistributionListName))
            {
                _messageService.Error(Core.Resources.DistributionListMessageTitle, Core.Resources.DistributionListMessageWarningName);
                return;
            }

            var existingDistributionList = DistributionLists.FirstOrDefault(x => x.Name == DistributionListName);
            if (existingDistributionList != null)
            {
                existingDistributionList.Validate();

                if (!_messageService.Question(Core.Resources.DistributionListMessageTitle, Core.Resources.DistributionListMessageWarningOverride))
                    return;
            }
            else
            {
                if (_defaultAddressBook == null)
                {
                    _messageService.Error(Core.Resources.DistributionListMessageTitle, Core.Resources.DistributionListMessageErrorDefaultAddressbookNotFound);
                    return;
                }

                var newDistributionList = _defaultAddressBook.CreateDistributionList(DistributionListName);
                DistributionLists.Add(newDistributionList);
                SelectedDistributionList = newDistributionList;
            }

            var recipients = RecipientList.Select(x => x.Item).ToList();
            // Each recipient is checked against the target list, and every conflict carries a
            // proposed resolution that decides whether the dialog is needed.
            var conflicts = SelectedDistributionList.ResolveContacts(recipients).ToList();

            // Only NeedsDecision or None proposals need the user's decision. Any other outcome is
            // saved right away.
            if (conflicts.Any(t =>
                t.Proposal == ConflictResolutionEnum.NeedsDecision ||
                t.Proposal == ConflictResolutionEnum.None))
            {
                // The save is deferred: the dialog's close command calls SaveContactListResolved,
                // which reads the user's choices back from this view model.
                ContactConflictsViewModel = new ContactConflictResolveViewModel(conflicts);
                ShowContactConflictsDialog = true;
            }
            else
            {
                try
                {
                    // Save errors are traced and shown as a generic error message; no exception
                    // leaves this method.
                    SelectedDistributionList.Save(recipients, conflicts);
                    _messageService.Information(Core.Resources.DistributionListMessageTitle, string.Format(Core.Resources.DistributionListMessageInfoSaved, DistributionListName));
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error saving distribution list: {0}", e.ToString());
                    _messageService.Error(Core.Resources.DistributionListMessageTitle, Core.Resources.DistributionListErrorMessage);
                }
            }
        }

        public void SaveContactListResolved(bool? result)
        {
            ShowContactConflictsDialog = false;
            // The save continues only when the dialog was confirmed and no conflict was left as
            // NeedsDecision or None. Otherwise nothing is saved and no message is shown.
            if (result.HasValue && result.Value && !ContactConflictsViewModel.ContactConflicts.Any(
                    t => t.Resolution == ConflictResolutionEnum.NeedsDecision ||
                         t.Resolution == ConflictResolutionEnum.None))
            {
                // The recipient list is read again at confirmation time, so changes made while the
                // dialog was open are what get saved.
                var recipients = RecipientList.Select(x => x.Item);
                try
                {
                    SelectedDistributionList.Save(recipients, ContactConflictsViewModel.ContactConflicts);
                    _messageService.Information(Core.Resources.DistributionListMessageTitle, string.Format(Core.Resources.DistributionListMessageInfoSaved, DistributionListName));
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error saving distribution list: {0}", e.ToString());
                    _messageService.Error(Core.Resources.DistributionListMessageTitle, Core.Resources.DistributionListErrorMessage);
                }
            }
        }

        public void SaveRecipientContactList()
        {
            // Does nothing when saving recipients is turned off, or when the latest conflict view
            // model already reports its conflicts resolved.
            if (!SaveRecipientsInOutlook || ContactConflictsViewModel?.ConflictsResolved == true)
                return;
            if (_defaultAddressBook == null)
            {
                _messageService.Error(Core.Resources.RecipientListMessageTitle, Core.Resources.DistributionListMessageErrorDefaultAddressbookNotFound);
                return;
            }
            // Same conflict flow as SaveContactList, but the target is the default address book,
            // and the deferred save goes through SaveAddressbookResolved.
            var recipients = RecipientList.Select(x => x.Item).ToList();
            var conflicts = _defaultAddressBook.ResolveContacts(recipients).ToList();

            if (conflicts.Any(t =>
                    t.Proposal == ConflictResolutionEnum.NeedsDecision ||
                    t.Proposal == ConflictResolutionEnum.None))
            {
                ContactConflictsViewModel = new ContactConflictResolveViewModel(conflicts);
                ShowContactConflictsAddressbookDialog = true;
            }
            else
            {
                _defaultAddressBook.Save(recipients, conflicts);

            }
        }

        public void SaveAddressbookResolved(bool? result)
        {
            ShowContactConflictsAddressbookDialog = false;
            // Saves into the default address book only when the dialog returned true and every
            // conflict has a resolution other than NeedsDecision or None.
            if (result.HasValue && result.Value && !ContactConflictsViewModel.ContactConflicts.Any(
                    t => t.Resolution == ConflictResolutionEnum.NeedsDecision ||
                         t.Resolution == ConflictResolutionEnum.None))
            {
                var recipients = RecipientList.Select(x => x.Item);
                _defaultAddressBook.Save(recipients, ContactConflictsViewModel.ContactConflicts);
            }
        }

        #region Search events

        private void OnBeginSearchEvent(object sender, EventArgs e)
        {
            // Results from the previous search are removed on the dispatcher thread; results
            // accumulate across later result events until the next search begins.
            _currentDispatcher.Invoke(() => SearchResultList.Clear());
            IsSearching = true;
            SearchErrorText = "";
        }

        private void OnSearchResultEvent(object sender, SearchResultArgs args)
        {
            _currentDispatcher.Invoke(() => ProceedSearchResultEvent(args));
        }

        private void OnErrorResultEvent(object sender, ErrorResultArgs args)
        {
            _currentDispatcher.Invoke(() => ProceedErrorResultEvent(args));
        }

        private void OnEndSearchResultEvent(object sender, EventArgs eventArgs)
        {
            // The message shows when the search found nothing or an error text was set. For
            // example, 0 results with an empty error text gives true, and 3 results with error
            // text "" gives false.
            SearchResultListShowMessage = SearchResultList.Count == 0 || SearchErrorText.Length > 0;
            IsSearching = false;
        }

        #endregion

        private void ProceedSearchResultEvent(SearchResultArgs args)
        {
            // The optional defaults overwrite the view options on every returned contact before it
            // is wrapped, so a contact added later carries these settings.
            if (args.Items == null) return;
            if (CapitalizedCitiesDefault is bool capitalizedCitiesAsBool)
                args.Items.ForEach(x => x.ContactViewOptions.CapitalizedCity = capitalizedCitiesAsBool);
            if (SalutationOnSeparateLineDefault is bool salutationOnSeparateLineAsBool)
                args.Items.ForEach(x => x.ContactViewOptions.SalutationSeparatetLine = salutationOnSeparateLineAsBool);
            SearchResultList.AddRange(args.Items.Select(x => new ContactListItem(x, AddressingTypes, args.DetailsColumnMapping)));
            // An empty batch sets the no-result text, which also makes OnEndSearchResultEvent show
            // the message.
            if (args.Items.Count == 0)
                SearchErrorText = Resources.SearchErrorTextNoResult;
        }

        private void ProceedErrorResultEvent(ErrorResultArgs args)
        {
            SearchErrorText = args.Text;
        }

        #region RecipientList Methods

        /// <summary>
        /// Appends contacts without PrepareNewItemToAdd. A DetailsColumnMapping extended field,
        /// when present, is handed to the list item, and an item the list already Contains is
        /// skipped.
        /// </summary>
        public void AddRecipientListContactItem(IEnumerable<ContactItem> contactItems)
        {
            foreach (ContactItem item in contactItems)
            {
                var contactItemToAdd = new ContactListItem(item, AddressingTypes, item.ExtendentFields.Any(x => x.Key == "DetailsColumnMapping") ? item.ExtendentFields.First(x => x.Key == "DetailsColumnMapping").Value : null);
                if (!RecipientList.Contains(contactItemToAdd))
                    RecipientList.Add(contactItemToAdd);
            }
        }

        public ContactListItem AddRecipient(ContactListItem item,
                                                AddressingTypeEnum type)
        {
            // Two duplicate checks run: first the same underlying ContactItem, then, after the
            // addressing type is set, the display fields plus addressing type. Either match
            // returns null and adds nothing.
            if (RecipientList.Any(x => x.Item == item.Item)) return null;

            item.AddressingType = (int)type;
            //Prevent doubles, add if not contained
            if (FilterListContains(RecipientList, item))
                return null;

            // The added entry is the prepared copy, not the passed item; callers must use the
            // returned item to refer to what is in the list.
            var newitem = PrepareNewItemToAdd(item, _letterSalutationsProvider, Salutations, GreetingFormulas, LetterSalutations, CustomCountries, UseEnglishCountryNames, DefaultCountryCode, Lcid);

            // A provider-wide preselected shipping method is copied onto each new recipient as a
            // fresh Transmission, so recipients never share one instance.
            var preselectedShippingMethod = _shippingMethodProvider.GetPreselected;
            if (preselectedShippingMethod != null)
                newitem.Item.Transmission = preselectedShippingMethod.CreateNewWithSameTypeAndAddressText();

            RecipientList.Add(newitem);
            RecipientSelectedItem = newitem;
            // AddRecipientAllowed is computed on demand, so a change notification has to be raised
            // after each addition.
            RaisePropertyChanged(() => AddRecipientAllowed);

            return newitem;
        }

        /// <summary>
        /// Builds the item to add with ValueInjecter's InjectFrom, then updates names for the
        /// contact's country, applies default titles and greeting when short salutation, salutation
        /// or greeting is empty, and sets a missing address type. All of these run on the source
        /// item's ContactItem; the country step runs on the new item's ContactItem.
        /// </summary>
        internal static ContactListItem PrepareNewItemToAdd(ContactListItem item, LetterSalutationsProvider letterSalutationsProvider,
            ObservableCollection<Salutation> salutations, ObservableCollection<GreetingFormula> greetingFormulas, ObservableCollection<Salutation> letterSalutations,
            List<CountryField> customCountries, bool useEnglishCountryNames, string defaultCountryCode, int lcid)
        {
            var itemToAdd = new ContactListItem();
            itemToAdd.InjectFrom(item);

            if (!string.IsNullOrWhiteSpace(item.DetailsColumnMapping))
                RecipientAddressesModule.UpdateDetailsColumnMapping(itemToAdd.Item, item.DetailsColumnMapping);

            letterSalutationsProvider.UpdateNames(item.Item.Person, RecipientAddressesModule.GetCountryCode(item.Item));

            var person = item?.Item?.Person;
            if (string.IsNullOrEmpty(person?.SalutationShort) || string.IsNullOrEmpty(person?.Salutation) || string.IsNullOrEmpty(person?.Greeting))
                RecipientAddressesModule.SetDefaultTitleAndGreeting(item.Item, salutations, greetingFormulas, letterSalutations);

            RecipientAddressesModule.SetAddressTypeInContactViewOptionsIfNotAvailable(item.Item);

            SetCountryNameByCountryInformation(itemToAdd?.Item, customCountries, useEnglishCountryNames, defaultCountryCode, lcid);

            return itemToAdd;
        }

        /// <summary>
        /// Resolves a country for the person and company addresses against the English or the
        /// lcid-localized country list, trying the short code first and the name only when no short
        /// code is given. If either side resolves, each side gets its own country or else the other
        /// side's. Otherwise both get the default country, then the fallback short code, then a
        /// built fallback entry. Person.Address and Company.Address must not be null.
        /// </summary>
        private static void SetCountryNameByCountryInformation(ContactItem contactItem, List<CountryField> customCountries,
            bool useEnglishCountryNames, string defaultCountryCode, int lcid)
        {
            var availableCountries = useEnglishCountryNames
                ? CountryProvider.Get(customCountries)
                : CountryProvider.Get(lcid, customCountries);

            Country countryByPerson = null, countryByCompany = null;

            var countryShortCodePerson = contactItem?.Person?.Address?.Country?.ShortCode;
            var countryNamePerson = contactItem?.Person?.Address?.Country?.Name;

            var countryShortCodeCompany = contactItem?.Company?.Address?.Country?.ShortCode;
            var countryNameCompany = contactItem?.Company?.Address?.Country?.Name;

            if (!string.IsNullOrWhiteSpace(countryShortCodePerson))
                countryByPerson = CountryProvider.GetCountry(countryShortCodePerson, availableCountries)?.CreateCountry();
            else if (!string.IsNullOrWhiteSpace(countryNamePerson))
                countryByPerson = CountryProvider.GetCountryByName(countryNamePerson, availableCountries)?.CreateCountry();

            if (!string.IsNullOrWhiteSpace(countryShortCodeCompany))
                countryByCompany = CountryProvider.GetCountry(countryShortCodeCompany, availableCountries)?.CreateCountry();
            else if (!string.IsNullOrWhiteSpace(countryNameCompany))
                countryByCompany = CountryProvider.GetCountryByName(countryNameCompany, availableCountries)?.CreateCountry();

            // For example, a person with no country and a company whose short code resolves to X
            // both end up with X; when both resolve, each keeps its own.
            if (countryByPerson != null || countryByCompany != null)
            {
                contactItem.Person.Address.Country = countryByPerson ?? countryByCompany;
                contactItem.Company.Address.Country = countryByCompany ?? countryByPerson;
                return;
            }

            CountryField countryFromSettings = null;

            if (defaultCountryCode != null)
                countryFromSettings = CountryProvider.GetCountry(defaultCountryCode, availableCountries);

            if (countryFromSettings == null)
                countryFromSettings = CountryProvider.GetCountry(s_countryShortCodeFallback, availableCountries);

            if (countryFromSettings == null)
                countryFromSettings = new CountryField() { DisplayName = s_countryNameFallback, Name = s_countryShortCodeFallback };

            // CreateCountry is called once for each side, so the person and the company get
            // separate country objects.
            contactItem.Person.Address.Country = countryFromSettings.CreateCountry();
            contactItem.Company.Address.Country = countryFromSettings.CreateCountry();
        }

        /// <summary>
        /// Removing the last recipient goes through RemoveAllRecipient, so the details and
        /// selection are cleared too; otherwise only the given item is removed.
        /// </summary>
        private void RemoveRecipient(ContactListItem item)
        {
            if (RecipientList.Count == 1)
            {
                RemoveAllRecipient();
            }
            else
            {
                RecipientList.Remove(item);
                RaisePropertyChanged(() => AddRecipientAllowed);
            }
        }

        /// <summary>
        /// Copies the list, swaps the item with its predecessor and assigns the copy, so the
        /// RecipientList setter raises its change notification and refreshes the commands. The item
        /// is then reselected. For example, [A,B,C] with B gives [B,A,C] with B selected.
        /// </summary>
        private void SortUp(ContactListItem item)
        {
            if (item == null)
                return;

            var oldIndex = RecipientList.IndexOf(item);
            if (oldIndex <= 0)
                return;
            var recipientList = new ObservableCollection<ContactListItem>(RecipientList);
            MoveItemInList(recipientList, oldIndex, --oldIndex);
            RecipientList = recipientList;
            RecipientSelectedItem = item;
        }

        private void SortDown(ContactListItem item)
        {
            if (item == null)
                return;

            // For example, [A,B,C] with B gives [A,C,B]; the last item returns unchanged.
            var oldIndex = RecipientList.IndexOf(item);
            if (oldIndex == RecipientList.Count - 1)
                return;
            var recipientList = new ObservableCollection<ContactListItem>(RecipientList);
            MoveItemInList(recipientList, oldIndex, ++oldIndex);
            RecipientList = recipientList;
            RecipientSelectedItem = item;
        }

        private void RemoveAllRecipient()
        {
            RecipientList.Clear();
            // ClearDetails resets every selection to its provider default and empties Preview.
            ClearDetails(false);
        }

        /// <summary>
        /// Called whenever the list or the selection changes, because all four command predicates
        /// read both.
        /// </summary>
        private void RecipientCommandExecuteChanged()
        {
            SortUpRecipientCommand.RaiseCanExecuteChanged();
            SortDownRecipientCommand.RaiseCanExecuteChanged();
            RemoveRecipientCommand.RaiseCanExecuteChanged();
            RemoveAllRecipientCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Swaps the two positions. This equals a move only for neighbouring indices, which is all
        /// that SortUp and SortDown pass.
        /// </summary>
        private static void MoveItemInList<T>(IList<T> list,
                                                      int oldIndex,
                                                      int newIndex)
        {
            T orgItem = list[newIndex];
            list[newIndex] = list[oldIndex];
            list[oldIndex] = orgItem;
        }

        #endregion

        #region Details

        /// <summary>
        /// Copies each detail selection into the Preview contact. Every branch stops when Preview
        /// is null, so selections made with no recipient selected change nothing. Only changes that
        /// affect the address text raise PreviewAddressBlock.
        /// </summary>
        private void RecipientDialogViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(PersonOverCompany):
                    if (Preview == null) return;
                    Preview.ContactViewOptions.PersonOverFirm = PersonOverCompany;
                    RaisePropertyChanged(() => PreviewAddressBlock);
                    break;
                case nameof(ApplyLayout):
                    if (Preview == null) return;
                    Preview.ContactViewOptions.ShowProviderLayout = ApplyLayout;
                    RaisePropertyChanged(() => PreviewAddressBlock);
                    break;
                case nameof(InternalRecipient):
                    if (Preview == null) return;
                    Preview.ContactViewOptions.InterneAddress = InternalRecipient;
                    break;
                case nameof(SelectedSalutation):
                    if (Preview == null || SelectedSalutation == null) return;

                    // Picking the provider's default salutation clears the contact's short
                    // salutation; any other pick first syncs the letter salutation with the same
                    // qualification, then stores the display name.
                    if (_salutationsProvider.FilterDefault(SelectedSalutation))
                    {
                        Preview.Person.SalutationShort = null;
                    }
                    else
                    {
                        UpdateLetterSalutation();
                        Preview.Person.SalutationShort = SelectedSalutation.DisplayName;
                        RaisePropertyChanged(() => PreviewAddressBlock);
                    }
                    break;

                case nameof(SelectedLetterSalutation):
                    if (Preview == null || SelectedLetterSalutation == null) return;
                    // The reverse sync runs first, so picking a letter salutation can change
                    // SelectedSalutation, which in turn runs the branch above.
                    UpdateSalutation();
                    Preview.Person.Salutation = SelectedLetterSalutation.ParsedDisplayName;
                    break;

                case nameof(SelectedGreetingFormula):
                    if (Preview == null || SelectedGreetingFormula == null) return;
                    Preview.Person.Greeting = SelectedGreetingFormula.DisplayName;
                    break;
                case nameof(SelectedShippingMethod):
                    if (Preview == null || SelectedShippingMethod == null) return;

                    // The provider's default shipping entry means "none", so both distribution
                    // fields are cleared instead of copied.
                    if (_shippingMethodProvider.FilterDefault(SelectedShippingMethod))
                    {
                        Preview.Transmission.TypeOfDistribution = null;
                        Preview.Transmission.TypeOfDistributionAddressText = null;
                    }
                    else
                    {
                        Preview.Transmission.TypeOfDistribution = SelectedShippingMethod.TypeOfDistribution;
                        Preview.Transmission.TypeOfDistributionAddressText =
                            SelectedShippingMethod.TypeOfDistributionAddressText;
                    }
                    break;
                // Selection changes reload the details, and RecipientIsSelected is raised by hand
                // because it is derived from the selection.
                case nameof(RecipientSelectedItem):
                    UpdateDetails();
                    RaisePropertyChanged(() => RecipientIsSelected);
                    break;
            }
        }

        /// <summary>
        /// Finds the letter salutation whose qualification id matches the selected salutation.
        /// Entries with a default qualification sort first, so they win a tie. The gate is closed
        /// during the assignment so the resulting handler call to UpdateSalutation returns at once.
        /// A null result leaves Preview untouched because the handler ignores null.
        /// </summary>
        private void UpdateLetterSalutation()
        {
            if (!UpdateSalutations || SelectedSalutation == null || SelectedSalutation.Qualification == null)
                return;

            UpdateSalutations = false;

            SelectedLetterSalutation = LetterSalutations
                .OrderBy(e => e.Qualification != null && e.Qualification.IsDefault ? 0 : 1).FirstOrDefault(
                    e => e.Qualification != null && e.Qualification.Id == SelectedSalutation.Qualification.Id);

            UpdateSalutations = true;
        }

        /// <summary>
        /// Mirror of UpdateLetterSalutation: picks the salutation whose qualification id matches
        /// the selected letter salutation, preferring default-qualified entries, with the same gate
        /// preventing the change from echoing back.
        /// </summary>
        private void UpdateSalutation()
        {
            if (!UpdateSalutations || SelectedLetterSalutation == null || SelectedLetterSalutation.Qualification == null)
                return;

            UpdateSalutations = false;

            SelectedSalutation = Salutations
                .OrderBy(x => x.Qualification != null && x.Qualification.IsDefault ? 0 : 1).FirstOrDefault(
                    e => e.Qualification != null && e.Qualification.Id == SelectedLetterSalutation.Qualification.Id);

            UpdateSalutations = true;
        }

        /// <summary>
        /// Clearing RecipientSelectedItem triggers UpdateDetails with null, which resets the
        /// letter-salutation names. Preview is then emptied, so the flag and selection resets below
        /// do not write into any contact.
        /// </summary>
        public void ClearDetails(bool useProviderLayout = false)
        {
            EditButtonEnabled = false;
            RecipientSelectedItem = null;
            Preview = null;
            PersonOverCompany = false;
            ApplyLayout = false;
            InternalRecipient = false;
            SetShippingMethod(null);
            SetSalutation(null);
            SetLetterSalutation(null);
            SetGreetingFormula(null);
        }

        public bool FilterListContains(IEnumerable<ContactListItem> contactList,
                                               ContactListItem item)
        {
            if (contactList == null || item == null)
                return false;
            // Two entries count as equal when Detail, Name, City, Street and AddressingType all
            // match, so the same address can appear once per addressing type.
            return contactList.Contains(item, new EqualityComparator<ContactListItem>((x, y) =>
                                              x.Detail == y.Detail
                                              && x.Name == y.Name
                                              && x.City == y.City
                                              && x.Street == y.Street
                                              && x.AddressingType == y.AddressingType));
        }

        /// <summary>
        /// Each list's selection goes to its provider default, and the handler writes the defaults
        /// into Preview when a recipient is selected.
        /// </summary>
        public void SetDefaults()
        {
            SetSalutation(_salutationsProvider.GetDefault);

            SetLetterSalutation(_letterSalutationsProvider.GetDefault);

            SetGreetingFormula(_greetingFormulaProvider.GetDefault);

            SetShippingMethod(_shippingMethodProvider.GetDefault);
        }

        /// <summary>
        /// Set a contact item to the view model
        /// </summary>
        public void SetContactListItem(ContactItem contactItem)
        {
            if (contactItem == null) return;


            // An existing selection is updated in place; with no selection the contact is appended
            // as a new selected item, which also runs UpdateDetails through the handler.
            if (RecipientSelectedItem != null)
            {
                RecipientSelectedItem.Update(contactItem);
            }
            else
            {
                var item = new ContactListItem(contactItem, AddressingTypes, null) { Selected = contactItem.Selected };
                RecipientList.Add(item);
                RecipientSelectedItem = item;
            }

            // UpdateDetails runs again so Preview and the selections reflect the updated contact;
            // the explicit letter salutation afterwards keeps the contact's own salutation text as
            // the display name.
            UpdateDetails();

            SetLetterSalutation(
                 new Salutation
                 {
                     DisplayName = contactItem.Person.Salutation,
                     ParsedDisplayName = Preview.Person.Salutation,
                     Id = (LetterSalutations.Max(i => i.Id) + 1).ToString()
                 });

            RecipientCommandExecuteChanged();
        }

        /// <summary>
        /// Loads the selected recipient into Preview and syncs every detail selection with it. A
        /// contact with no shipping type, salutations, greeting or new e-mail gets the provider
        /// defaults; otherwise each list is matched or extended with the contact's own values. The
        /// finally block raises the availability properties on every path, including the early
        /// return.
        /// </summary>
        private void UpdateDetails()
        {
            try
            {
                if (RecipientSelectedItem == null)
                {
                    _letterSalutationsProvider.UpdateNames(null, null);
                    return;
                }

                Preview = RecipientSelectedItem.Item;

                EditButtonEnabled = true;
                // Setting these flags fires the handler, which writes the same values back into
                // Preview's view options, so nothing changes there.
                PersonOverCompany = Preview.ContactViewOptions.PersonOverFirm;
                ApplyLayout = Preview.ContactViewOptions.ShowProviderLayout;
                InternalRecipient = Preview.ContactViewOptions.InterneAddress;

                // The new-e-mail value comes from the person or the company, depending on the
                // contact's address type, and is one of the signals that the contact already
                // carries data.
                var commEmailNew = (Preview.AddressType == AddressTypEnum.PersonData) ? Preview.Person.Communication.FirstOrNew(x => x.Type == PersonCommunicationTypeEnum.EmailNew).Value : Preview.Company.Communication.FirstOrNew(x => x.Type == CompanyCommunicationTypeEnum.EmailNew).Value;

                if (String.IsNullOrEmpty(Preview.Transmission.TypeOfDistribution)
                    && String.IsNullOrEmpty(Preview.Person.SalutationShort)
                    && String.IsNullOrEmpty(Preview.Person.Salutation)
                    && String.IsNullOrEmpty(Preview.Person.Greeting)
                    && String.IsNullOrEmpty(commEmailNew))
                {
                    SetDefaults();
                }
                else
                {
                    _letterSalutationsProvider.UpdateNames(_recipientSelectedItem?.Item.Person, RecipientAddressesModule.GetCountryCode(_recipientSelectedItem?.Item));

                    SetShippingMethod(Preview.Transmission?.CreateNewWithSameTypeAndAddressText());

                    // The gate is closed while both salutations are set from the contact, so
                    // neither overwrites the other through its qualification match; it is opened
                    // again afterwards.
                    UpdateSalutations = false;

                    // The new entry is used only when no existing salutation has this display
                    // name; its id is derived from the current maximum so it does not repeat an
                    // existing id.
                    SetSalutation(
                        new Salutation
                        {
                            DisplayName = Preview.Person.SalutationShort,
                            Id = (Salutations.Max(i => i.Id) + 1).ToString()
                        });

                    SetLetterSalutation(
                        new Salutation
                        {
                            DisplayName = Preview.Person.Salutation,
                            ParsedDisplayName = Preview.Person.Salutation,
                            Id = (LetterSalutations.Max(i => i.Id) + 1).ToString()
                        });

                    UpdateSalutations = true;

                    SetGreetingFormula(
                        new GreetingFormula
                        {
                            DisplayName = Preview.Person.Greeting,
                            Id = (GreetingFormulas.Max(i => i.Id) + 1).ToString()
                        });
                }
            }
            finally
            {
                RaisePropertyChanged(() => ContactAvailable);
                RaisePropertyChanged(() => LayoutAvailable);
                RaisePropertyChanged(() => CustomLayoutAvailable);
                RaisePropertyChanged(() => PersonOverCompanyAvailable);
            }
        }

        /// <summary>
        /// The list is refreshed from the provider on every call. Null selects the preselected
        /// entry, and an empty distribution type selects the default. Otherwise the entry with the
        /// same type, compared ignoring case, is chosen, and an unknown type is added to the
        /// provider and selected.
        /// </summary>
        private void SetShippingMethod(Transmission shippingMethod)
        {
            ShippingMethods = _shippingMethodProvider.Get();

            if (shippingMethod == null)
            {
                SelectedShippingMethod = _shippingMethodProvider.GetPreselected;
                return;
            }

            if (String.IsNullOrEmpty(shippingMethod.TypeOfDistribution))
            {
                SelectedShippingMethod = _shippingMethodProvider.GetDefault;
                return;
            }

            var newValue = ShippingMethods.FirstOrDefault(e => e.TypeOfDistribution.Equals(shippingMethod.TypeOfDistribution, StringComparison.OrdinalIgnoreCase));
            if (newValue == null)
            {
                _shippingMethodProvider.Add(shippingMethod);
                newValue = shippingMethod;
            }

            SelectedShippingMethod = newValue;
        }

        /// <summary>
        /// Entries are matched by exact display name. A missing display name, like null, falls back
        /// to the provider default, and an unknown name is added to the provider so it can be
        /// selected.
        /// </summary>
        private void SetSalutation(Salutation salutation)
        {
            Salutations = _salutationsProvider.Get();

            if (salutation == null || salutation.DisplayName == null)
            {
                SelectedSalutation = _salutationsProvider.GetDefault;
                return;
            }

            var newValue = Salutations.FirstOrDefault(e => e.DisplayName == salutation.DisplayName);
            if (newValue == null)
            {
                _salutationsProvider.Add(salutation);
                newValue = salutation;
            }

            SelectedSalutation = newValue;
        }

        /// <summary>
        /// Matched by parsed display name rather than display name. Unknown entries are added to
        /// the collection returned by LetterSalutations instead of through a provider Add call.
        /// </summary>
        private void SetLetterSalutation(Salutation salutation)
        {
            if (salutation == null || salutation.ParsedDisplayName == null)
            {
                SelectedLetterSalutation = _letterSalutationsProvider.GetDefault;
                return;
            }

            var newValue = LetterSalutations.FirstOrDefault(e => e.ParsedDisplayName == salutation.ParsedDisplayName);
            if (newValue == null)
            {
                LetterSalutations.Add(salutation);
                newValue = salutation;
            }

            SelectedLetterSalutation = newValue;
        }

        /// <summary>
        /// Matched by exact display name; unknown formulas are added to the provider and selected,
        /// and null or a missing name selects the default.
        /// </summary>
        private void SetGreetingFormula(GreetingFormula greetingFormula)
        {
            GreetingFormulas = _greetingFormulaProvider.Get();

            if (greetingFormula == null || greetingFormula.DisplayName == null)
            {
                SelectedGreetingFormula = _greetingFormulaProvider.GetDefault;
                return;
            }

            var newValue = GreetingFormulas.FirstOrDefault(e => e.DisplayName == greetingFormula.DisplayName);
            if (newValue == null)
            {
                _greetingFormulaProvider.Add(greetingFormula);
                newValue = greetingFormula;
            }

            SelectedGreetingFormula = newValue;

            // The setter raises nothing when the same instance is selected again, so this extra
            // notification makes the handler write the greeting into the current Preview anyway.
            if (SelectedGreetingFormula == newValue)
                RaisePropertyChanged(() => SelectedGreetingFormula);
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Unhooks the four search events from every kept provider and the instance's own change
        /// handler, then drops the provider list.
        /// </summary>
        public void Dispose()
        {
            _searchProviders.ToList().ForEach(x => x.SearchResultEvent -= OnSearchResultEvent);
            _searchProviders.ToList().ForEach(x => x.BeginSearchEvent -= OnBeginSearchEvent);
            _searchProviders.ToList().ForEach(x => x.ErrorResultEvent -= OnErrorResultEvent);
            _searchProviders.ToList().ForEach(x => x.EndSearchEvent -= OnEndSearchResultEvent);
            this.PropertyChanged -= RecipientDialogViewModelPropertyChanged;
            _searchProviders = null;
        }

        #endregion

        /// <summary>
        /// The dialog service can always close this dialog.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        /// <summary>
        /// Opens the details dialog with this view model and all providers and settings. The
        /// salutation link is off while it is open, so edits there do not cross-update salutations
        /// here. After ShowDialog returns, the letter-salutation names are refreshed for the
        /// selected contact's person and country and the link is turned back on.
        /// </summary>
        public void OpenRecipientDetailsDialog(RecipientDialog recipientDialog, bool fromClipboard)
        {
            UpdateSalutations = false;

            var recipientDetailsViewModel = new RecipientDetailsViewModel(this, FullDetailMode, _dialogService,
                _salutationsProvider, _letterSalutationsProvider, _greetingFormulaProvider, _shippingMethodProvider, AddressingTypes,
                Lcid, UseEnglishCountryNames, fromClipboard, CustomCountries, DefaultLanguageCode, DefaultCountryCode, SalutationOnSeparateLineDefault, CapitalizedCitiesDefault);

            _dialogService.ShowDialog(recipientDetailsViewModel, recipientDialog);

            _letterSalutationsProvider.UpdateNames(_recipientSelectedItem?.Item.Person, RecipientAddressesModule.GetCountryCode(_recipientSelectedItem?.Item));

            UpdateSalutations = true;
        }
    }
}
