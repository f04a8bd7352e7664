/*
 * Backs the recipient details dialog: it turns a ContactItem into editable view-model state and
 * writes each edit straight back into that same contact. The constructor builds a contact, either
 * blank, parsed from clipboard text, or cloned from the dialog's selected recipient. It then
 * copies the contact's company, addresses, persons and transmission into the person and company
 * objects. One PropertyChanged handler on the object itself maps each changed property onto
 * ContactViewOptions or the address fields, regenerates the address block, and re-raises the
 * computed availability properties that depend on it. Those notifications drive a rule table,
 * looked up by property name, which switches options on or off; the rules run only after the
 * constructor marks the object initialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using JalneTro.Controls;
using JalneTro.Core.DialogService;
using JalneTro.Core.Extensions;
using JalneTro.RecipientAddresses.View;
using JalneTro.Server.RecipientAddresses;
using JalneTro.Server.RecipientAddresses.AddressParser;
using JalneTro.Server.RecipientAddresses.AddressParser.ML;
using JalneTro.Server.RecipientAddresses.ResourceProviders;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

using TextDataFormat = System.Windows.TextDataFormat;

namespace JalneTro.RecipientAddresses.ViewModel
{

    /// <summary>
    /// Keeps two address sets side by side. The business set is CompanyContactBusiness with
    /// SelectedCountry and SelectedLanguage, and the private set is CompanyContactPrivate with
    /// SelectedCountryPrivate and SelectedLanguagePrivate. SelectedPreviewAddressType is written to
    /// ContactViewOptions.AddressType before the block is regenerated, and the "...Available"
    /// properties are computed on each read, so they only reach the view when something raises them
    /// by name.
    /// </summary>
    public class RecipientDetailsViewModel : BaseModel, IDisposable, IDialogViewModel
    {
        /// <summary>
        /// One entry of the rule table. PropertyName is the key the rule is grouped under, and Name
        /// tells apart rules that share a key; EnforceRules skips one rule by its Name. Action
        /// reads the current state and changes at most one property, which can in turn raise
        /// further change notifications.
        /// </summary>
        internal class Rule
        {
            public string PropertyName { get; set; }
            public string Name { get; set; }
            public Action Action { get; set; }
        }



        /// <summary>
        /// Built once by InitializeRules and null before that. EnforceRules never reads it that
        /// early, because it returns while IsInitialized is false.
        /// </summary>
        private ILookup<string, Rule> _rulesByPropertyName;

        /// <summary>
        /// Every address block generated in this class comes from this one generator, called with
        /// the current ContactItem and a dictionary that holds only the "LCID" entry.
        /// </summary>
        private readonly AddressBlockGenerator _labelConverter = new AddressBlockGenerator();

        private bool _fullDetailMode;
        private string _addressBlock;
        private CountryField _selectedCountry;
        /// <summary>
        /// Private-address counterparts of the business selections above, so each address keeps its
        /// own country and language.
        /// </summary>
        private CountryField _selectedCountryPrivate;
        private Language _selectedLanguage;
        private Language _selectedLanguagePrivate;
        private Transmission _selectedShippingMethod;
        private AddressTypeEnum _selectedPreviewAddressType;
        private bool _internalRecipient;
        private bool _personOverCompany;
        private bool _showCountry;
        private bool _salutationOnSeparateLine;
        private bool _showCountryShortcut;
        private bool _showCompany;
        private bool _capitalizedCity;
        private bool _showSalutation;
        private bool _showSecondName;
        private bool _showFunction;
        private int _addressTabSelectedIndex;

        /// <summary>
        /// Display labels for the two preview address types, read from Resources and keyed by the
        /// enum value.
        /// </summary>
        public Dictionary<AddressTypeEnum, string> PreviewAddressTypes { get; } = new Dictionary<AddressTypeEnum, string>
        {
            {AddressTypeEnum.Business, Resources.LabelHeaderBusiness},
            {AddressTypeEnum.Private, Resources.LabelHeaderPrivate},
        };



        public RecipientDetailsViewModel(RecipientDialogViewModel recipientDialogViewModel,
                                         bool fullDetailMode,
                                         IDialogService dialogService,
                                         SalutationsProvider salutationsProvider,
                                         LetterSalutationsProvider letterSalutationsProvider,
                                         GreetingFormulaProvider greetingFormulaProvider,
                                         ShippingMethodProvider shippingMethodProvider,
                                         List<string> addressingTypes,
                                         int lcid,
                                         bool useEnglishCountryNames,
                                         bool newContactFromClipboard,
                                         List<CountryField> customCountries,
                                         string defaultLanguageCode,
                                         string defaultCountryCode,
                                         bool? salutationOnSeparateLineDefault,
                                         bool? capitalizedCitiesDefault)
        {
            // Registers RecipientDetailsDialog as the view for this view model type with the given
            // dialog service, once per constructed instance.
            dialogService.RegisterView<RecipientDetailsDialog, RecipientDetailsViewModel>();

            this.PersonMain = new RecipientDetailsViewModelPerson(this, PersonType.MainPerson);
            this.PersonAdditional = new RecipientDetailsViewModelPerson(this, PersonType.AdditionalPerson);
            // Each person gets its own provider made from the shared one, so their name data stays
            // apart. With no selected recipient, the null-conditional chain hands UpdateNames a
            // null person.
            var personMainLetterSalutationsProvider = letterSalutationsProvider.CreateNewWithSameConfiguration();
            personMainLetterSalutationsProvider.UpdateNames(recipientDialogViewModel.RecipientSelectedItem?.Item?.Person);
            var personAdditionalLetterSalutationsProvider = letterSalutationsProvider.CreateNewWithSameConfiguration();
            personAdditionalLetterSalutationsProvider.UpdateNames(recipientDialogViewModel.RecipientSelectedItem?.Item?.AdditionalPerson);

            this.SalutationsProvider = salutationsProvider;
            this.PersonMain.LetterSalutationsProvider = personMainLetterSalutationsProvider;
            this.PersonAdditional.LetterSalutationsProvider = personAdditionalLetterSalutationsProvider;
            this.GreetingFormulaProvider = greetingFormulaProvider;
            this.ShippingMethodProvider = shippingMethodProvider;
            this.Lcid = lcid;
            // NewContactFromClipboard and ShippingMethodProvider must be set before CreateContact
            // runs below, because it reads both.
            this.NewContactFromClipboard = newContactFromClipboard;

            // The handler is hooked before any property is set, but it returns early until
            // RecipientDialogViewModel is assigned. As a result, the default country, language and
            // shipping choices made next are not written into a contact, which does not exist yet
            // at this point.
            this.PropertyChanged += this.OnPropertyChanged;

            // Countries must be filled before SetCountryAndLanguage looks codes up in it.
            // SelectedCountry must also be set before CreateContact, which uses its Id as the new
            // contact's country code.
            this.InitCountries(useEnglishCountryNames, customCountries);
            this.SetCountryAndLanguage(defaultCountryCode, defaultLanguageCode);
            this.SetCountryAndLanguagePrivate(defaultCountryCode, defaultLanguageCode);

            // SetShippingMethod(null) selects the provider's default entry. The person setters are
            // given null the same way, before InitializeByContactItem applies any values stored in
            // the contact.
            this.PersonMain.SetSalutation(null);
            this.PersonMain.SetLetterSalutation(null);
            this.PersonMain.SetGreetingFormula(null);
            this.PersonAdditional.SetSalutation(null);
            this.PersonAdditional.SetLetterSalutation(null);
            this.PersonAdditional.SetGreetingFormula(null);
            this.SetShippingMethod(null);

            // These objects must exist before InitializeByContactItem fills them.
            // CompanyContactDefault receives the company name and department,
            // CompanyContactBusiness the company address and communication, and
            // CompanyContactPrivate the main person's address and communication.
            this.CompanyContactBusiness = new CompanyContact(this);
            this.CompanyContactDefault = new CompanyContact(this);
            this.CompanyContactPrivate = new CompanyContactPrivate(this);

            this.FullDetailMode = fullDetailMode;
            this.AddressingTypes = addressingTypes;
            this.SalutationOnSeparateLineDefault = salutationOnSeparateLineDefault;
            this.CapitalizedCitiesDefault = capitalizedCitiesDefault;

            // From this assignment on, the PropertyChanged handler is active and mirrors changes
            // into ContactItem.
            this.RecipientDialogViewModel = recipientDialogViewModel;

            // With no selected recipient a new contact is created. Otherwise the selected item's
            // Clone() becomes ContactItem, and every write in this class goes to that returned
            // object.
            if (this.RecipientDialogViewModel.RecipientSelectedItem == null)
            {
                this.ContactItem = this.CreateContact();
            }
            else
            {
                this.ContactItem = this.RecipientDialogViewModel.RecipientSelectedItem.Item.Clone();
            }

            // Each setter called while loading raises PropertyChanged, so the handler already
            // writes the same values back into ContactViewOptions and regenerates the block.
            // EnforceRules still returns early here because IsInitialized is false.
            InitializeByContactItem();
            this.UpdateSalutations = true;
            // Set only after loading, so rules and the provider-layout regeneration in
            // ApplyProviderLayout stay off while the contact is copied in. It is also set before
            // the full rule pass below, which would otherwise be skipped.
            this.IsInitialized = true;

            // InitializeRules must run before EnforceAllRules, which reads the lookup it builds.
            // The full pass then brings every option in line with the loaded data.
            this.InitializeRules();
            this.EnforceAllRules();
        }

        /// <summary>
        /// Copies the contact in a fixed order: view options, company, main person, additional
        /// person, transmission, and last the letter salutations and the tab index. Parts that are
        /// null are skipped and leave the defaults in place, so a contact without Company keeps an
        /// empty business address.
        /// </summary>
        private void InitializeByContactItem()
        {
            var contactItem = this.ContactItem;
            if (contactItem.ContactViewOptions != null)
            {
                // These setters compare against the backing fields, so only values that differ
                // from the current state raise PropertyChanged and cause a regeneration through
                // the handler.
                this.PersonOverCompany = contactItem.ContactViewOptions.PersonOverFirm;
                this.ShowCountry = contactItem.ContactViewOptions.CountryView;
                this.ShowCountryShortcut = contactItem.ContactViewOptions.CountryCodeView;
                this.ShowCompany = contactItem.ContactViewOptions.CompanyView;
                this.CapitalizedCity = contactItem.ContactViewOptions.CapitalizedCity;
                this.ShowSalutation = contactItem.ContactViewOptions.SalutationView;
                this.ShowSecondName = contactItem.ContactViewOptions.SecondNameView;
                this.InternalRecipient = contactItem.ContactViewOptions.InterneAddress;
                this.ShowFunction = contactItem.ContactViewOptions.PositionView;
                this.SelectedPreviewAddressType = contactItem.ContactViewOptions.AddressType;
                this.SalutationOnSeparateLine = contactItem.ContactViewOptions.SalutationSeparatetLine;
            }

            if (contactItem.Company != null)
            {
                this.CompanyContactDefault.Department = contactItem.Company.Department;
                // Name lines are joined with Environment.NewLine; for example, lines "Line1" and
                // "Line2" become "Line1" + NewLine + "Line2". A null or empty line list gives
                // null, and CompanyAvailable then reads false.
                this.CompanyContactDefault.Company = contactItem.Company.CompanyName?.Lines?.Any() == true
                    ? contactItem.Company.CompanyName.Lines.Aggregate((i, j) => i + Environment.NewLine + j)
                    : null;

                // Each field takes the Value of the entry that FirstOrNew returns for one company
                // communication type, with Prefered passed as the second selector.
                this.CompanyContactBusiness.TelDirect = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Phone_direct, a => a.Prefered).Value;
                this.CompanyContactBusiness.TelMain = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Phone_central, a => a.Prefered).Value;
                this.CompanyContactBusiness.Mobile = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Mobile, a => a.Prefered).Value;
                this.CompanyContactBusiness.FaxDirect = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Fax_direct, a => a.Prefered).Value;
                this.CompanyContactBusiness.FaxMain = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Fax_central, a => a.Prefered).Value;
                this.CompanyContactBusiness.EmailDirect = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Email_direct, a => a.Prefered).Value;
                this.CompanyContactBusiness.EmailMain = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Email_central, a => a.Prefered).Value;
                this.CompanyContactBusiness.Homepage = contactItem.Company.Communication.FirstOrNew(a => a.Type == CompanyCommunicationTypeEnum.Homepage, a => a.Prefered).Value;

                if (contactItem.Company.Address != null)
                {
                    this.CompanyContactBusiness.Street = contactItem.Company.Address.Street;
                    this.CompanyContactBusiness.Co = contactItem.Company.Address.CareOf;
                    this.CompanyContactBusiness.Apartment = contactItem.Company.Address.Apartment;
                    this.CompanyContactBusiness.Floorname = contactItem.Company.Address.Floor;
                    // When the address has no City object, Zip and City keep whatever they held
                    // before. The post office box city below follows the same rule for PZip and
                    // PCity.
                    if (contactItem.Company.Address.City != null)
                    {
                        this.CompanyContactBusiness.Zip = contactItem.Company.Address.City.ZipCode;
                        this.CompanyContactBusiness.City = contactItem.Company.Address.City.Name;
                    }

                    this.CompanyContactBusiness.Postbox = contactItem.Company.Address.PostOfficeBox;
                    if (contactItem.Company.Address.PostOfficeBoxCity != null)
                    {
                        this.CompanyContactBusiness.PZip = contactItem.Company.Address.PostOfficeBoxCity.ZipCode;
                        this.CompanyContactBusiness.PCity = contactItem.Company.Address.PostOfficeBoxCity.Name;
                    }

                    // A country is taken only when it has a non-blank short code. SetCountry then
                    // changes SelectedCountry, and the handler rewrites the company address
                    // country from the entry found: Name from DisplayName and ShortCode from Name.
                    if (contactItem.Company.Address.Country != null &&
                        !string.IsNullOrWhiteSpace(contactItem.Company.Address.Country.ShortCode))
                    {
                        this.CompanyContactBusiness.CountryShortCode = contactItem.Company.Address.Country.ShortCode;
                        this.CompanyContactBusiness.SelectedCountry = CountryProvider.GetCountryByCode(
                            contactItem.Company.Address.Country.ShortCode, this.Countries);
                        this.SetCountry(contactItem.Company.Address.Country.ShortCode);
                    }
                }
            }

            if (contactItem.Person != null)
            {
                // Refreshes the main person's letter-salutation names with the country code that
                // RecipientAddressesModule derives from the whole contact.
                this.PersonMain.LetterSalutationsProvider.UpdateNames(contactItem.Person, RecipientAddressesModule.GetCountryCode(contactItem));

                this.PersonMain.PersonContact.Title = contactItem.Person.Title;
                this.PersonMain.PersonContact.FirstName = contactItem.Person.FirstName;
                this.PersonMain.PersonContact.LastName = contactItem.Person.LastName;
                this.PersonMain.PersonContact.SecondName = contactItem.Person.SecondName;
                this.PersonMain.PersonContact.Initials = contactItem.Person.Initials;
                this.PersonMain.PersonContact.Job = contactItem.Person.Profession;
                this.PersonMain.PersonContact.Function = contactItem.Person.Position;

                // The private address fields come from the main person's own address, not from the
                // company, and feed SelectedCountryPrivate the same way the company address feeds
                // SelectedCountry.
                if (contactItem.Person.Address != null)
                {
                    this.CompanyContactPrivate.Street = contactItem.Person.Address.Street;
                    this.CompanyContactPrivate.Co = contactItem.Person.Address.CareOf;
                    this.CompanyContactPrivate.Apartment = contactItem.Person.Address.Apartment;
                    this.CompanyContactPrivate.Floorname = contactItem.Person.Address.Floor;

                    if (contactItem.Person.Address.City != null)
                    {
                        this.CompanyContactPrivate.Zip = contactItem.Person.Address.City.ZipCode;
                        this.CompanyContactPrivate.City = contactItem.Person.Address.City.Name;
                    }

                    this.CompanyContactPrivate.Postbox = contactItem.Person.Address.PostOfficeBox;
                    if (contactItem.Person.Address.PostOfficeBoxCity != null)
                    {
                        this.CompanyContactPrivate.PZip = contactItem.Person.Address.PostOfficeBoxCity.ZipCode;
                        this.CompanyContactPrivate.PCity = contactItem.Person.Address.PostOfficeBoxCity.Name;
                    }

                    if (contactItem.Person.Address.Country != null &&
                        !string.IsNullOrWhiteSpace(contactItem.Person.Address.Country.ShortCode))
                    {
                        this.CompanyContactPrivate.CountryShortCode = contactItem.Person.Address.Country.ShortCode;
                        this.CompanyContactPrivate.SelectedCountry = CountryProvider.GetCountryByCode(
                            contactItem.Person.Address.Country.ShortCode, this.Countries);
                        this.SetCountryPrivate(contactItem.Person.Address.Country.ShortCode);
                    }
                }

                // Private communication uses the person communication types; there is no central
                // phone, fax or email here, unlike the company block above.
                this.CompanyContactPrivate.TelDirect = contactItem.Person.Communication.FirstOrNew(a => a.Type == PersonCommunicationTypeEnum.Phone_direct, a => a.Prefered).Value;
                this.CompanyContactPrivate.Mobile = contactItem.Person.Communication.FirstOrNew(a => a.Type == PersonCommunicationTypeEnum.Mobile, a => a.Prefered).Value;
                this.CompanyContactPrivate.FaxDirect = contactItem.Person.Communication.FirstOrNew(a => a.Type == PersonCommunicationTypeEnum.Fax_direct, a => a.Prefered).Value;
                this.CompanyContactPrivate.EmailDirect = contactItem.Person.Communication.FirstOrNew(a => a.Type == PersonCommunicationTypeEnum.Email_direct, a => a.Prefered).Value;
                this.CompanyContactPrivate.Homepage = contactItem.Person.Communication.FirstOrNew(a => a.Type == PersonCommunicationTypeEnum.Homepage, a => a.Prefered).Value;

                // Stored salutation text is wrapped in a new Salutation whose Id is the highest Id
                // in the person's Salutations list with one added, turned into a string. Max needs
                // that list to be non-empty. The long salutation goes into ParsedDisplayName,
                // while the short one below goes into DisplayName.
                if (contactItem.Person.Salutation != null)
                {
                    this.PersonMain.SetLetterSalutation(new Salutation
                    {
                        ParsedDisplayName = contactItem.Person.Salutation,
                        Id = (this.PersonMain.Salutations.Max(i => i.Id) + 1).ToString()
                    });
                }

                if (contactItem.Person.SalutationShort != null)
                {
                    this.PersonMain.SetSalutation(new Salutation
                    {
                        DisplayName = contactItem.Person.SalutationShort,
                        Id = (this.PersonMain.Salutations.Max(i => i.Id) + 1).ToString()
                    });
                }

                if (contactItem.Person.Greeting != null)
                {
                    this.PersonMain.SetGreetingFormula(new GreetingFormula
                    {
                        DisplayName = contactItem.Person.Greeting,
                        Id = (this.PersonMain.GreetingFormulas.Max(i => i.Id) + 1).ToString()
                    });
                }

                // For a contact in provider layout, the block is generated once here and stored as
                // the fixed full address. The AddressBlock setter accepts it because
                // ShowProviderLayout is true. This happens only inside the main-person branch, so
                // a contact without Person gets no block at this point.
                if (contactItem.ContactViewOptions.ShowProviderLayout)
                {
                    var addressBlock = this._labelConverter.GenerateAddressBlock(
                        this.ContactItem, new Dictionary<string, object>
                        {
                            {"LCID", this.Lcid}
                        });

                    this.ContactItem.SetFixedFullAddress(addressBlock);

                    this.AddressBlock = addressBlock;
                }
            }

            // Same copy as for the main person, but limited to names and salutations. The
            // additional person contributes no address or communication fields.
            if (contactItem.AdditionalPerson != null)
            {
                this.PersonAdditional.LetterSalutationsProvider.UpdateNames(contactItem.AdditionalPerson, RecipientAddressesModule.GetCountryCode(contactItem));

                this.PersonAdditional.PersonContact.Title = contactItem.AdditionalPerson.Title;
                this.PersonAdditional.PersonContact.FirstName = contactItem.AdditionalPerson.FirstName;
                this.PersonAdditional.PersonContact.LastName = contactItem.AdditionalPerson.LastName;
                this.PersonAdditional.PersonContact.SecondName = contactItem.AdditionalPerson.SecondName;
                this.PersonAdditional.PersonContact.Initials = contactItem.AdditionalPerson.Initials;
                this.PersonAdditional.PersonContact.Job = contactItem.AdditionalPerson.Profession;
                this.PersonAdditional.PersonContact.Function = contactItem.AdditionalPerson.Position;

                if (contactItem.AdditionalPerson.Salutation != null)
                {
                    this.PersonAdditional.SetLetterSalutation(new Salutation
                    {
                        ParsedDisplayName = contactItem.AdditionalPerson.Salutation,
                        Id = (this.PersonAdditional.Salutations.Max(i => i.Id) + 1).ToString()
                    });
                }

                if (contactItem.AdditionalPerson.SalutationShort != null)
                {
                    this.PersonAdditional.SetSalutation(new Salutation
                    {
                        DisplayName = contactItem.AdditionalPerson.SalutationShort,
                        Id = (this.PersonAdditional.Salutations.Max(i => i.Id) + 1).ToString()
                    });
                }

                if (contactItem.AdditionalPerson.Greeting != null)
                {
                    this.PersonAdditional.SetGreetingFormula(new GreetingFormula
                    {
                        DisplayName = contactItem.AdditionalPerson.Greeting,
                        Id = (this.PersonAdditional.GreetingFormulas.Max(i => i.Id) + 1).ToString()
                    });
                }
            }

            if (contactItem.Transmission != null)
            {
                // The transmission passes through CreateNewWithSameTypeAndAddressText, and
                // SetShippingMethod then matches it by its type against the provider's list.
                this.SetShippingMethod(contactItem.Transmission.CreateNewWithSameTypeAndAddressText());
            }

            // Letter-salutation updates on change are switched on only after all names are loaded;
            // then only the main person's letter salutations are refreshed explicitly.
            this.UpdateLetterSalutationsOnChangeEnabled = true;
            this.PersonMain.PersonContact.UpdateLetterSalutations();

            // Tab 1 shows the private address and is chosen for PersonData contacts. Every
            // other address type opens on tab 0.
            this.AddressTabSelectedIndex = contactItem.AddressType == AddressTypEnum.PersonData ? 1 : 0;
        }

        internal SalutationsProvider SalutationsProvider { get; }
        internal GreetingFormulaProvider GreetingFormulaProvider { get; }
        internal ShippingMethodProvider ShippingMethodProvider { get; }

        public int Lcid { get; }

        /// <summary>
        /// Exposes the enum in ContactViewOptions as an int for the view. It reads 0 when the
        /// contact or its options are missing, and in that case a set is ignored.
        /// </summary>
        public int AddressingType
        {
            get
            {
                if (this.ContactItem?.ContactViewOptions == null)
                {
                    return 0;
                }

                return (int)this.ContactItem.ContactViewOptions.AddressingType;
            }
            set
            {
                if (this.ContactItem?.ContactViewOptions == null)
                {
                    return;
                }

                if (value == (int)this.ContactItem.ContactViewOptions.AddressingType)
                {
                    return;
                }

                // The int is cast straight to AddressingTypeEnum, so an index from the view must
                // match the enum's numeric values.
                this.ContactItem.ContactViewOptions.AddressingType = (AddressingTypeEnum)value;
                this.RaisePropertyChanged(() => AddressingType);
            }
        }

        public List<string> AddressingTypes { get; }

        public bool FullDetailMode
        {
            get { return this._fullDetailMode; }
            set
            {
                if (value != this._fullDetailMode)
                {
                    this._fullDetailMode = value;
                    this.RaisePropertyChanged(() => FullDetailMode);
                }
            }
        }

        public RecipientDetailsViewModelPerson PersonMain { get; }
        public RecipientDetailsViewModelPerson PersonAdditional { get; }

        internal bool IsInitialized { get; }

        public bool UpdateSalutations { get; set; }

        /// <summary>
        /// Manual edits are kept only in provider layout: with ApplyProviderLayout false the setter
        /// does nothing. An accepted value is stored as the contact's fixed full address before the
        /// change is raised.
        /// </summary>
        public string AddressBlock
        {
            get { return this._addressBlock; }
            set
            {
                if (this.ApplyProviderLayout == false)
                {
                    return;
                }

                if (value != this._addressBlock)
                {
                    this._addressBlock = value;
                    this.ContactItem.SetFixedFullAddress(this._addressBlock);
                    this.RaisePropertyChanged(() => AddressBlock);
                }
            }
        }

        /// <summary>
        /// The counterpart of the AddressBlock setter. It regenerates only outside provider layout,
        /// so a block typed in provider layout is never overwritten by option changes. It writes
        /// _addressBlock directly because the setter would reject the value in this mode.
        /// </summary>
        public void UpdateAddressBlockWithGenerated()
        {
            if (ApplyProviderLayout)
            {
                return;
            }

            var newAddressBlock = this._labelConverter.GenerateAddressBlock(
                this.ContactItem, new Dictionary<string, object>
                {
                    {"LCID", this.Lcid}
                });

            this.ContactItem.SetFixedFullAddress(newAddressBlock);

            this._addressBlock = newAddressBlock;
            this.RaisePropertyChanged(() => AddressBlock);
        }

        public RecipientDialogViewModel RecipientDialogViewModel { get; }

        public CompanyContact CompanyContactBusiness { get; }
        public CompanyContact CompanyContactPrivate { get; }
        public CompanyContact CompanyContactDefault { get; }

        public ContactItem ContactItem { get; }

        public ObservableCollection<CountryField> CountryCodes { get; private set; }
        public ObservableCollection<CountryField> Countries { get; private set; }
        public ObservableCollection<Language> Languages { get; private set; }
        public ObservableCollection<Transmission> ShippingMethods { get; private set; }
        /// <summary>
        /// Change detection compares references, so selecting a different instance with equal data
        /// still raises SelectedCountry, and setting the same instance again does not.
        /// </summary>
        public CountryField SelectedCountry
        {
            get { return this._selectedCountry; }
            set
            {
                if (!ReferenceEquals(value, this._selectedCountry))
                {
                    this._selectedCountry = value;
                    this.RaisePropertyChanged(() => SelectedCountry);
                }
            }
        }
        public CountryField SelectedCountryPrivate
        {
            get { return this._selectedCountryPrivate; }
            set
            {
                if (!ReferenceEquals(value, this._selectedCountryPrivate))
                {
                    this._selectedCountryPrivate = value;
                    this.RaisePropertyChanged(() => SelectedCountryPrivate);
                }
            }
        }
        public Language SelectedLanguage
        {
            get { return this._selectedLanguage; }
            set
            {
                if (!ReferenceEquals(value, this._selectedLanguage))
                {
                    this._selectedLanguage = value;
                    this.RaisePropertyChanged(() => SelectedLanguage);
                }
            }
        }
        public Language SelectedLanguagePrivate
        {
            get { return this._selectedLanguagePrivate; }
            set
            {
                if (!ReferenceEquals(value, this._selectedLanguagePrivate))
                {
                    this._selectedLanguagePrivate = value;
                    this.RaisePropertyChanged(() => SelectedLanguagePrivate);
                }
            }
        }
        public Transmission SelectedShippingMethod
        {
            get { return this._selectedShippingMethod; }
            set
            {
                if (!ReferenceEquals(value, this._selectedShippingMethod))
                {
                    this._selectedShippingMethod = value;
                    this.RaisePropertyChanged(() => SelectedShippingMethod);
                }
            }
        }
        public AddressTypeEnum SelectedPreviewAddressType
        {
            get { return this._selectedPreviewAddressType; }
            set
            {
                if (value != this._selectedPreviewAddressType)
                {
                    this._selectedPreviewAddressType = value;
                    this.RaisePropertyChanged(() => SelectedPreviewAddressType);
                }
            }
        }
        public bool InternalRecipient
        {
            get
            {
                return this._internalRecipient;
            }
            set
            {
                if (value != this._internalRecipient)
                {
                    this._internalRecipient = value;
                    this.RaisePropertyChanged(() => InternalRecipient);
                }
            }
        }

        public bool PersonOverCompany
        {
            get { return this._personOverCompany; }
            set
            {
                if (value != this._personOverCompany)
                {
                    this._personOverCompany = value;
                    this.RaisePropertyChanged(() => PersonOverCompany);
                }
            }
        }
        /// <summary>
        /// Example: with a company name, a main last name, Business preview and provider layout
        /// off, the result is true. Switching to Private preview makes it false, and the rule keyed
        /// on this property then clears PersonOverCompany.
        /// </summary>
        public bool PersonOverCompanyAvailable => ApplyProviderLayout == false
            && CompanyAvailable
            && PersonAvailable
            && SelectedPreviewAddressType == AddressTypeEnum.Business;

        /// <summary>
        /// Availability depends only on the main person's last name; a first name alone does not
        /// count.
        /// </summary>
        public bool PersonAvailable => !string.IsNullOrEmpty(this.PersonMain.PersonContact.LastName);
        public bool CompanyAvailable => !string.IsNullOrEmpty(this.CompanyContactDefault.Company);
        public bool CustomLayoutAvailable => ApplyProviderLayout == false
            && (PersonAvailable || CompanyAvailable);

        /// <summary>
        /// Reads and writes ContactViewOptions directly and has no backing field, so ContactItem
        /// and its ContactViewOptions must exist whenever it is used.
        /// </summary>
        public bool ApplyProviderLayout
        {
            get { return this.ContactItem.ContactViewOptions.ShowProviderLayout; }
            set
            {
                if (value == this.ContactItem.ContactViewOptions.ShowProviderLayout)
                {
                    return;
                }

                this.ContactItem.ContactViewOptions.ShowProviderLayout = value;

                // Turning provider layout off after initialization replaces any manually edited
                // block with a generated one. The value is written to _addressBlock, because the
                // AddressBlock setter rejects values once ShowProviderLayout is false.
                if (this.IsInitialized && value == false)
                {
                    var generatedAddressBlock = this._labelConverter.GenerateAddressBlock(
                        this.ContactItem, new Dictionary<string, object>
                        {
                            {"LCID", this.Lcid}
                        });

                    this.ContactItem.SetFixedFullAddress(generatedAddressBlock);

                    this._addressBlock = generatedAddressBlock;
                    this.RaisePropertyChanged(() => AddressBlock);
                }

                // Each company object is asked to Refresh after the mode changes. The handler then
                // re-raises the dependent availability properties when ApplyProviderLayout is
                // raised below.
                this.CompanyContactBusiness.Refresh();
                this.CompanyContactPrivate.Refresh();
                this.CompanyContactDefault.Refresh();

                this.RaisePropertyChanged(() => ApplyProviderLayout);
            }
        }

        /// <summary>
        /// Reads the position from ContactItem.Person rather than from
        /// PersonMain.PersonContact.Function, and is false whenever any additional person name is
        /// filled.
        /// </summary>
        public bool FunctionAvailable => CustomLayoutAvailable &&
                                         !this.AddressBlockContainsAdditionalPerson &&
                                         !string.IsNullOrWhiteSpace(this.ContactItem.Person?.Position);

        public bool SecondNameAvailable => CustomLayoutAvailable
            && (!string.IsNullOrEmpty(this.ContactItem.Person?.SecondName)
                || !string.IsNullOrEmpty(this.ContactItem.AdditionalPerson?.SecondName));

        /// <summary>
        /// Postbox itself is not checked, so a box number without any other field, PZip or PCity
        /// still counts as no private address. The company check below uses the same fields.
        /// </summary>
        public bool PrivateAddressAvailable => !string.IsNullOrEmpty(CompanyContactPrivate.Street)
            || !string.IsNullOrEmpty(CompanyContactPrivate.Co)
            || !string.IsNullOrEmpty(CompanyContactPrivate.Apartment)
            || !string.IsNullOrEmpty(CompanyContactPrivate.Floorname)
            || !string.IsNullOrEmpty(CompanyContactPrivate.Zip)
            || !string.IsNullOrEmpty(CompanyContactPrivate.City)
            || !string.IsNullOrEmpty(CompanyContactPrivate.PZip)
            || !string.IsNullOrEmpty(CompanyContactPrivate.PCity);
        public bool CompanyAddressAvailable => !string.IsNullOrEmpty(CompanyContactBusiness.Street)
            || !string.IsNullOrEmpty(CompanyContactBusiness.Co)
            || !string.IsNullOrEmpty(CompanyContactBusiness.Apartment)
            || !string.IsNullOrEmpty(CompanyContactBusiness.Floorname)
            || !string.IsNullOrEmpty(CompanyContactBusiness.Zip)
            || !string.IsNullOrEmpty(CompanyContactBusiness.City)
            || !string.IsNullOrEmpty(CompanyContactBusiness.PZip)
            || !string.IsNullOrEmpty(CompanyContactBusiness.PCity);

        /// <summary>
        /// A person counts as free when FilterDefault returns false for that person's selected
        /// salutation. One free person out of the two is enough, as long as provider layout is off.
        /// </summary>
        public bool SalutationAvailable
        {
            get
            {
                var mainSalutationFree = !this.SalutationsProvider.FilterDefault(this.PersonMain.SelectedSalutation);
                var additionalSalutationFree = !this.SalutationsProvider.FilterDefault(this.PersonAdditional.SelectedSalutation);

                return this.ApplyProviderLayout == false
                       && (mainSalutationFree || additionalSalutationFree);
            }
        }

        /// <summary>
        /// The preview type can only be chosen when both addresses have data. Otherwise the address
        /// rules pick the one that exists.
        /// </summary>
        public bool PreviewAddressSelectionAvailable => PrivateAddressAvailable && CompanyAddressAvailable;

        public bool ShowCountry
        {
            get { return _showCountry; }
            set
            {
                if (value != _showCountry)
                {
                    _showCountry = value;
                    RaisePropertyChanged(() => ShowCountry);
                }
            }
        }
        public bool SalutationOnSeparateLine
        {
            get { return _salutationOnSeparateLine; }
            set
            {
                if (value != _salutationOnSeparateLine)
                {
                    _salutationOnSeparateLine = value;
                    RaisePropertyChanged(() => SalutationOnSeparateLine);
                }
            }
        }
        /// <summary>
        /// Example: with a free salutation, ShowSalutation on, Business preview, a company name
        /// filled and no additional person, the company makes this false. The second separate-line
        /// rule then clears SalutationOnSeparateLine.
        /// </summary>
        public bool SalutationOnSeparateLineAvailable => SalutationAvailable && ShowSalutation && !AddressBlockContainsCompany && !AddressBlockContainsAdditionalPerson;
        public bool ShowCountryShortcut
        {
            get { return _showCountryShortcut; }
            set
            {
                if (value != _showCountryShortcut)
                {
                    _showCountryShortcut = value;
                    RaisePropertyChanged(() => ShowCountryShortcut);
                }
            }
        }
        public bool ShowCompany
        {
            get { return _showCompany; }
            set
            {
                if (value != _showCompany)
                {
                    _showCompany = value;
                    RaisePropertyChanged(() => ShowCompany);
                }
            }
        }
        /// <summary>
        /// Offered only for the Private preview; in Business preview the second preview-type rule
        /// already forces ShowCompany on.
        /// </summary>
        public bool ShowCompanyAvailable => CustomLayoutAvailable && CompanyAvailable && SelectedPreviewAddressType == AddressTypeEnum.Private;
        public bool CapitalizedCity
        {
            get { return _capitalizedCity; }
            set
            {
                if (value != _capitalizedCity)
                {
                    _capitalizedCity = value;
                    RaisePropertyChanged(() => CapitalizedCity);
                }
            }
        }
        /// <summary>
        /// Any city or post office box city, in either address, makes capitalization available
        /// outside provider layout.
        /// </summary>
        public bool CapitalizeCityAvailable => ApplyProviderLayout == false &&
                                               (!string.IsNullOrEmpty(CompanyContactBusiness.City) ||
                                               !string.IsNullOrEmpty(CompanyContactPrivate.City) ||
                                               !string.IsNullOrEmpty(CompanyContactBusiness.PCity) ||
                                               !string.IsNullOrEmpty(CompanyContactPrivate.PCity));
        public bool ShowSalutation
        {
            get { return _showSalutation; }
            set
            {
                if (value != _showSalutation)
                {
                    _showSalutation = value;
                    RaisePropertyChanged(() => ShowSalutation);
                }
            }
        }
        public bool ShowSecondName
        {
            get { return _showSecondName; }
            set
            {
                if (value != _showSecondName)
                {
                    _showSecondName = value;
                    RaisePropertyChanged(() => ShowSecondName);
                }
            }
        }
        public bool ShowFunction
        {
            get { return _showFunction; }
            set
            {
                if (value != _showFunction)
                {
                    _showFunction = value;
                    RaisePropertyChanged(() => ShowFunction);
                }
            }
        }

        public int AddressTabSelectedIndex
        {
            get { return _addressTabSelectedIndex; }
            set
            {
                if (value != _addressTabSelectedIndex)
                {
                    _addressTabSelectedIndex = value;
                    RaisePropertyChanged(() => AddressTabSelectedIndex);
                }
            }
        }

        /// <summary>
        /// Only title and the three name parts are checked. Initials, job or function alone do not
        /// put the additional person into the block.
        /// </summary>
        public bool AddressBlockContainsAdditionalPerson => !string.IsNullOrWhiteSpace(PersonAdditional.PersonContact.Title) ||
            !string.IsNullOrWhiteSpace(PersonAdditional.PersonContact.FirstName) ||
            !string.IsNullOrWhiteSpace(PersonAdditional.PersonContact.LastName) ||
            !string.IsNullOrWhiteSpace(PersonAdditional.PersonContact.SecondName);

        /// <summary>
        /// In Business preview a non-blank company name is enough. In Private preview ShowCompany
        /// must also be on; for example, a name with ShowCompany off gives false.
        /// </summary>
        public bool AddressBlockContainsCompany
        {
            get
            {
                var addressAvailable = !string.IsNullOrWhiteSpace(CompanyContactDefault.Company);
                if (SelectedPreviewAddressType == AddressTypeEnum.Private)
                    addressAvailable = addressAvailable && ShowCompany;
                return addressAvailable;
            }
        }

        /// <summary>
        /// Read only by CreateContact during construction; it decides whether clipboard text is
        /// parsed into the new contact.
        /// </summary>
        private bool NewContactFromClipboard { get; }

        /// <summary>
        /// A null default keeps the value that the new ContactItem brings; a set value overrides
        /// it. The same holds for CapitalizedCitiesDefault.
        /// </summary>
        private bool? SalutationOnSeparateLineDefault { get; }

        private bool? CapitalizedCitiesDefault { get; }

        /// <summary>
        /// Stays false during loading and becomes true at the end of InitializeByContactItem; only
        /// this class can set it.
        /// </summary>
        public bool UpdateLetterSalutationsOnChangeEnabled { get; private set; }


        /// <summary>
        /// Unhooks the handler only; after disposal, property changes no longer reach ContactItem
        /// or regenerate the block.
        /// </summary>
        public void Dispose()
        {
            this.PropertyChanged -= this.OnPropertyChanged;
        }

        /// <summary>
        /// Takes the private address country for CompanyAndPersonData and PersonData, and the company
        /// country for CompanyData. If no code is found, the region of the current UI culture is
        /// used, for example "CH" for de-CH.
        /// </summary>
        public string GetCountryCode()
        {
            var countryCode = string.Empty;
            // Address types outside the three cases leave the code empty, so they fall back to the
            // culture region. Each of the cases reads the address chain without null checks.
            switch (this.ContactItem.AddressType)
            {
                case AddressTypEnum.CompanyAndPersonData:
                case AddressTypEnum.PersonData:
                    countryCode = this.ContactItem.Person.Address.Country.ShortCode;
                    break;
                case AddressTypEnum.CompanyData:
                    countryCode = this.ContactItem.Company.Address.Country.ShortCode;
                    break;
            }

            if (string.IsNullOrEmpty(countryCode))
            {
                countryCode = new RegionInfo(Thread.CurrentThread.CurrentUICulture.LCID).TwoLetterISORegionName;
            }

            return countryCode;
        }


        /// <summary>
        /// Runs in the constructor before ContactItem is assigned, so it takes its settings from
        /// properties set earlier rather than from the contact.
        /// </summary>
        private ContactItem CreateContact()
        {
            var countryCode = string.Empty;
            if (this.SelectedCountry != null)
            {
                countryCode = this.SelectedCountry.Id;
            }

            string text = null;
            // Clipboard access can raise COMException; it is logged as a warning and text stays
            // null, which leads to a blank contact instead of a failed dialog.
            if (this.NewContactFromClipboard)
            {
                try
                {
                    if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
                    {
                        text = Clipboard.GetText();
                    }
                }
                catch (COMException e)
                {
                    Trace.TraceWarning($"Getting text from clipboard failed with {e.Message} (HRESULT: {e.HResult})");
                }
            }

            ContactItem contactItem;
            if (string.IsNullOrEmpty(text))
            {
                contactItem = new ContactItem(countryCode);
            }
            else
            {
                Trace.TraceInformation("Create new contact from clipboard: {0}", text);
                // Each parse trains a new decision tree from the resource file before the parser
                // reads the text with the selected country code.
                var decisionTreeTrainer = DecisionTreeTrainer.TrainFromResourceFile();
                var addressParser = new Parser(decisionTreeTrainer);
                contactItem = addressParser.ParseContactItem(text, countryCode);
            }

            // A preselected shipping method is copied into the contact, so later changes to the
            // contact's transmission do not go through the provider's object.
            var preselectedTransmission = this.ShippingMethodProvider.GetPreselected;
            if (preselectedTransmission != null)
            {
                contactItem.Transmission = preselectedTransmission.CreateNewWithSameTypeAndAddressText();
            }

            if (this.SalutationOnSeparateLineDefault != null)
            {
                // The null check above ensures GetValueOrDefault returns the configured value;
                // false is applied just like true.
                var enabled = this.SalutationOnSeparateLineDefault.GetValueOrDefault();
                contactItem.ContactViewOptions.SalutationSeparatetLine = enabled;
            }

            if (this.CapitalizedCitiesDefault != null)
            {
                var enabled = this.CapitalizedCitiesDefault.GetValueOrDefault();
                contactItem.ContactViewOptions.CapitalizedCity = enabled;
            }

            return contactItem;
        }

        /// <summary>
        /// The same country list is sorted twice: Countries by display name for name selection, and
        /// CountryCodes by Id for code selection. The choice of overload decides whether names
        /// follow the LCID or stay in English.
        /// </summary>
        private void InitCountries(bool useEnglishNames,
                                   List<CountryField> customCountries)
        {
            var countries = useEnglishNames
                ? CountryProvider.Get(customCountries)
                : CountryProvider.Get(this.Lcid, customCountries);

            this.Countries = new ObservableCollection<CountryField>(
                countries
                .OrderBy(t => t.DisplayName).ToList());

            this.CountryCodes = new ObservableCollection<CountryField>(
                countries
                .OrderBy(t => t.Id).ToList());
        }

        /// <summary>
        /// Reloads Languages from LanguageProvider on every call, then returns the first language
        /// whose Name starts with the code, ignoring case; for example, "DE" matches a Name that
        /// begins with "de". It returns null when nothing matches.
        /// </summary>
        private Language IsoLanguageCodeToLanguage(string twoLetterIsoLanguageCode)
        {
            this.Languages = LanguageProvider.Get();

            return this.Languages.FirstOrDefault(
                e => e.Name.StartsWith(twoLetterIsoLanguageCode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The business and private variants run the same lookups but set separate properties, so
        /// the two addresses can later diverge.
        /// </summary>
        private void SetCountryAndLanguage(string selectedCountryCode,
                                           string selectedLanguageCode)
        {
            this.SetCountry(selectedCountryCode);

            this.SelectedLanguage = this.IsoLanguageCodeToLanguage(selectedLanguageCode);
        }

        private void SetCountry(string selectedCountryCode)
        {
            this.SelectedCountry = CountryProvider.GetCountryByCode(selectedCountryCode, this.Countries);
        }

        private void SetCountryAndLanguagePrivate(string selectedCountryCode,
                                                   string selectedLanguageCode)
        {
            this.SetCountryPrivate(selectedCountryCode);

            this.SelectedLanguagePrivate = this.IsoLanguageCodeToLanguage(selectedLanguageCode);
        }

        private void SetCountryPrivate(string selectedCountryCode)
        {
            this.SelectedCountryPrivate = CountryProvider.GetCountryByCode(selectedCountryCode, this.Countries);
        }

        /// <summary>
        /// Reloads ShippingMethods each time. A null method or an empty type selects the provider's
        /// default entry.
        /// </summary>
        private void SetShippingMethod(Transmission shippingMethod)
        {
            this.ShippingMethods = this.ShippingMethodProvider.Get();

            if (shippingMethod == null || string.IsNullOrEmpty(shippingMethod.TypeOfDistribution))
            {
                this.SelectedShippingMethod = this.ShippingMethodProvider.GetDefault;
            }
            else
            {
                // Matching ignores case, so a stored type "post" selects a list entry of type
                // "POST", and the list's instance is selected rather than the one passed in.
                var existingTransmission = this.ShippingMethods.FirstOrDefault(
                e => e.TypeOfDistribution.Equals(shippingMethod.TypeOfDistribution, StringComparison.OrdinalIgnoreCase));

                // An unknown type is added to the provider, and the passed object itself becomes
                // the selection.
                if (existingTransmission == null)
                {
                    this.ShippingMethodProvider.Add(shippingMethod);
                    existingTransmission = shippingMethod;
                }

                this.SelectedShippingMethod = existingTransmission;
            }
        }

        /// <summary>
        /// Both a person name and company data give CompanyAndPersonData, a name alone gives
        /// PersonData, and company data alone gives CompanyData. With neither, the current
        /// type stays. Company data means a non-empty name line or a department.
        /// </summary>
        internal void SetAddressType()
        {
            // A last name or a first name alone is enough for person data; title, initials or
            // second name are not checked.
            var isPersonNameFilled = !string.IsNullOrEmpty(this.ContactItem.Person?.LastName) ||
                                     !string.IsNullOrEmpty(this.ContactItem.Person?.FirstName);
            // Only non-empty name lines count, so a name consisting of a single empty line and no
            // department still gives no company data.
            var isCompanyDataFilled = this.ContactItem.Company?.CompanyName?.Lines?.Any(x => string.IsNullOrEmpty(x) == false) == true ||
                                      !string.IsNullOrEmpty(this.ContactItem.Company?.Department);


            if (isPersonNameFilled && isCompanyDataFilled)
            {
                this.ContactItem.AddressType = AddressTypEnum.CompanyAndPersonData;
            }
            else if (isPersonNameFilled)
            {
                this.ContactItem.AddressType = AddressTypEnum.PersonData;
            }
            else if (isCompanyDataFilled)
            {
                this.ContactItem.AddressType = AddressTypEnum.CompanyData;
            }
        }

        /// <summary>
        /// Lets other code raise change notifications on this object; the handler above reacts to
        /// them by name like any other change.
        /// </summary>
        public void RaisePropertyChangedPublic<T>(Expression<Func<T>> propertyExpression)
        {
            this.RaisePropertyChanged(propertyExpression);
        }

        /// <summary>
        /// Dispatches on the changed property's name. Stored options are written into
        /// ContactViewOptions and followed by a block regeneration, and computed properties are
        /// re-raised so the view and the rules see their new values. Several cases raise further
        /// properties, so one change can run through several cases in a chain.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Until the constructor assigns RecipientDialogViewModel, no change touches
            // ContactItem, which is not created before then.
            if (this.RecipientDialogViewModel == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                // A null selection leaves the contact's country as it is. Otherwise the country
                // Name gets the DisplayName and the ShortCode gets the entry's Name.
                case nameof(SelectedCountryPrivate):
                    if (this.SelectedCountryPrivate != null)
                    {
                        this.ContactItem.Person.Address.Country.Name = this.SelectedCountryPrivate.DisplayName;
                        this.ContactItem.Person.Address.Country.ShortCode = this.SelectedCountryPrivate.Name;
                        this.UpdateAddressBlockWithGenerated();
                    }
                    break;

                case nameof(SelectedCountry):
                    if (this.SelectedCountry != null)
                    {
                        this.ContactItem.Company.Address.Country.Name = this.SelectedCountry.DisplayName;
                        this.ContactItem.Company.Address.Country.ShortCode = this.SelectedCountry.Name;
                        this.UpdateAddressBlockWithGenerated();
                    }
                    break;

                // The computed properties that read ApplyProviderLayout are raised here, and their
                // own cases continue the chain; SalutationAvailable, for example, leads on to the
                // separate-line rules.
                case nameof(ApplyProviderLayout):
                    this.RaisePropertyChanged(() => SalutationAvailable);
                    this.RaisePropertyChanged(() => CustomLayoutAvailable);
                    this.RaisePropertyChanged(() => CapitalizeCityAvailable);
                    this.RaisePropertyChanged(() => PersonOverCompanyAvailable);
                    break;

                case nameof(PersonOverCompany):
                    this.ContactItem.ContactViewOptions.PersonOverFirm = this.PersonOverCompany;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                // These cases run only when something raises the computed property by name, for
                // example through RaisePropertyChangedPublic.
                case nameof(PersonAvailable):
                    this.RaisePropertyChanged(() => CustomLayoutAvailable);
                    this.RaisePropertyChanged(() => PersonOverCompanyAvailable);
                    break;

                case nameof(CompanyAvailable):
                    this.RaisePropertyChanged(() => CustomLayoutAvailable);
                    this.RaisePropertyChanged(() => ShowCompanyAvailable);
                    this.RaisePropertyChanged(() => PersonOverCompanyAvailable);
                    break;

                case nameof(ShowCountry):
                    this.ContactItem.ContactViewOptions.CountryView = this.ShowCountry;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(SalutationAvailable):
                    this.RaisePropertyChanged(() => SalutationOnSeparateLineAvailable);
                    break;
                case nameof(SalutationOnSeparateLine):
                    this.ContactItem.ContactViewOptions.SalutationSeparatetLine = this.SalutationOnSeparateLine;
                    this.UpdateAddressBlockWithGenerated();
                    break;
                // Runs both separate-line rules: the first switches the option on when it becomes
                // available, and the second switches it off when it does not.
                case nameof(SalutationOnSeparateLineAvailable):
                    this.EnforceRules(nameof(SalutationOnSeparateLineAvailable));
                    break;

                case nameof(ShowCountryShortcut):
                    this.ContactItem.ContactViewOptions.CountryCodeView = this.ShowCountryShortcut;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(ShowCompany):
                    this.ContactItem.ContactViewOptions.CompanyView = this.ShowCompany;
                    this.UpdateAddressBlockWithGenerated();
                    this.RaisePropertyChanged(() => AddressBlockContainsCompany);
                    break;

                case nameof(CapitalizedCity):
                    this.ContactItem.ContactViewOptions.CapitalizedCity = this.CapitalizedCity;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(ShowSalutation):
                    // Availability is raised before the option is stored, so the separate-line
                    // rules may change SalutationOnSeparateLine, with its own regeneration, before
                    // this block regenerates.
                    RaisePropertyChanged(() => SalutationOnSeparateLineAvailable);
                    this.ContactItem.ContactViewOptions.SalutationView = this.ShowSalutation;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(ShowSecondName):
                    this.ContactItem.ContactViewOptions.SecondNameView = this.ShowSecondName;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(ShowFunction):
                    this.ContactItem.ContactViewOptions.PositionView = this.ShowFunction;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(SelectedShippingMethod):
                    // When FilterDefault returns true for the selection, the contact's
                    // distribution type and address text are cleared rather than copied. Both
                    // branches expect ContactItem.Transmission to exist.
                    if (this.ShippingMethodProvider.FilterDefault(this.SelectedShippingMethod))
                    {
                        this.ContactItem.Transmission.TypeOfDistribution = null;
                        this.ContactItem.Transmission.TypeOfDistributionAddressText = null;
                        this.UpdateAddressBlockWithGenerated();
                        break;
                    }

                    this.ContactItem.Transmission.TypeOfDistribution = this.SelectedShippingMethod.TypeOfDistribution;
                    this.ContactItem.Transmission.TypeOfDistributionAddressText =
                        this.SelectedShippingMethod.TypeOfDistributionAddressText;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(InternalRecipient):
                    this.ContactItem.ContactViewOptions.InterneAddress = this.InternalRecipient;
                    this.UpdateAddressBlockWithGenerated();
                    break;

                case nameof(SelectedPreviewAddressType):
                    // Rules run before the type is stored. Rule side effects may regenerate the
                    // block with the old type, so the regeneration after storing the new type is
                    // the one that counts.
                    this.EnforceRules(nameof(SelectedPreviewAddressType));
                    this.ContactItem.ContactViewOptions.AddressType = this.SelectedPreviewAddressType;
                    this.UpdateAddressBlockWithGenerated();
                    this.RaisePropertyChanged(() => ShowCompanyAvailable);
                    this.RaisePropertyChanged(() => PersonOverCompanyAvailable);
                    this.RaisePropertyChanged(() => AddressBlockContainsCompany);
                    break;

                case nameof(CustomLayoutAvailable):
                    this.RaisePropertyChanged(() => ShowCompanyAvailable);
                    this.RaisePropertyChanged(() => FunctionAvailable);
                    this.RaisePropertyChanged(() => SecondNameAvailable);
                    break;

                case nameof(AddressBlockContainsAdditionalPerson):
                    // Rules run first, so ShowFunction is cleared before FunctionAvailable is
                    // raised.
                    this.EnforceRules(nameof(AddressBlockContainsAdditionalPerson));
                    this.RaisePropertyChanged(() => FunctionAvailable);
                    this.RaisePropertyChanged(() => SalutationOnSeparateLineAvailable);
                    break;

                case nameof(AddressBlockContainsCompany):
                    this.RaisePropertyChanged(() => SalutationOnSeparateLineAvailable);
                    break;

                case nameof(PersonOverCompanyAvailable):
                    this.EnforceRules(nameof(PersonOverCompanyAvailable));
                    break;

                case nameof(SecondNameAvailable):
                    this.EnforceRules(nameof(SecondNameAvailable));
                    break;

                case nameof(PrivateAddressAvailable):
                    // Example: the private street is cleared while the company has a zip. The
                    // first rule switches the preview to Business, and
                    // PreviewAddressSelectionAvailable becomes false.
                    this.EnforceRules(nameof(PrivateAddressAvailable));
                    this.RaisePropertyChanged(() => PreviewAddressSelectionAvailable);
                    break;

                case nameof(CompanyAddressAvailable):
                    this.EnforceRules(nameof(CompanyAddressAvailable));
                    this.RaisePropertyChanged(() => PreviewAddressSelectionAvailable);
                    break;
            }
        }

        /// <summary>
        /// Returns a new array on each call; InitializeRules stores it in the lookup, and the order
        /// of the entries is the order a full pass runs them.
        /// </summary>
        internal IEnumerable<Rule> GetRules()
        {
            return new[]
            {
                new Rule {PropertyName = nameof(SalutationOnSeparateLineAvailable), Name = nameof(SalutationOnSeparateLineAvailable) + " [1]",
                    Action = () =>
                    {
                        // Switches the separate line on whenever it becomes available. Skipping
                        // this rule in the full pass keeps a loaded or default choice.
                        if (this.SalutationOnSeparateLineAvailable)
                        {
                            this.SalutationOnSeparateLine = true;
                        }
                    }
                },
                new Rule {PropertyName = nameof(SalutationOnSeparateLineAvailable), Name = nameof(SalutationOnSeparateLineAvailable) + " [2]",
                    Action = () =>
                    {
                        if (!this.SalutationOnSeparateLineAvailable)
                        {
                            this.SalutationOnSeparateLine = false;
                        }
                    }
                },
                new Rule {PropertyName = nameof(PersonOverCompanyAvailable), Name = nameof(PersonOverCompanyAvailable),
                    Action = () =>
                    {
                        // Only ever clears PersonOverCompany; it never turns it back on when the
                        // option becomes available again.
                        if (!this.PersonOverCompanyAvailable)
                        {
                            (this.PersonOverCompany) = false;
                        }
                    }
                },
                new Rule {PropertyName = nameof(SelectedPreviewAddressType), Name = nameof(SelectedPreviewAddressType) + " [1]",
                    Action = () =>
                    {
                        // The Private preview never puts the person over the company.
                        if (this.SelectedPreviewAddressType == AddressTypeEnum.Private)
                        {
                            (this.PersonOverCompany) = false;
                        }
                    }

                },
                new Rule {PropertyName = nameof(SelectedPreviewAddressType), Name = nameof(SelectedPreviewAddressType) + " [2]",
                    Action = () =>
                    {
                        // The Business preview always shows the company, so ShowCompany is forced
                        // on whenever Business is selected.
                        if (this.SelectedPreviewAddressType == AddressTypeEnum.Business)
                        {
                            (this.ShowCompany) = true;
                        }
                    }

                },
                new Rule {PropertyName = nameof(SecondNameAvailable), Name = nameof(SecondNameAvailable),
                    Action = () =>
                    {
                        if (!this.SecondNameAvailable)
                        {
                            (this.ShowSecondName) = false;
                        }
                    }
                },
                new Rule {PropertyName = nameof(PrivateAddressAvailable), Name = nameof(PrivateAddressAvailable) + " [1]",
                    Action = () =>
                    {
                        // These two checks are repeated under CompanyAddressAvailable, so a change
                        // in either address gives the same result. If only the company address has
                        // data, the preview becomes Business; if only the private one does, it
                        // becomes Private; with both or neither, the type stays.
                        if (!PrivateAddressAvailable && CompanyAddressAvailable)
                        {
                            (SelectedPreviewAddressType) = AddressTypeEnum.Business;
                        }
                    }
                },
                new Rule {PropertyName = nameof(PrivateAddressAvailable), Name = nameof(PrivateAddressAvailable) + " [2]",
                    Action = () =>
                    {
                        if (!CompanyAddressAvailable && PrivateAddressAvailable)
                        {
                            (SelectedPreviewAddressType) = AddressTypeEnum.Private;
                        }
                    }
                },
                new Rule {PropertyName = nameof(CompanyAddressAvailable), Name = nameof(CompanyAddressAvailable) + " [1]",
                    Action = () =>
                    {
                        if (!PrivateAddressAvailable && CompanyAddressAvailable)
                        {
                            (SelectedPreviewAddressType) = AddressTypeEnum.Business;
                        }
                    }
                },
                new Rule {PropertyName = nameof(CompanyAddressAvailable), Name = nameof(CompanyAddressAvailable) + " [2]",
                    Action = () =>
                    {
                        if (!CompanyAddressAvailable && PrivateAddressAvailable)
                        {
                            (SelectedPreviewAddressType) = AddressTypeEnum.Private;
                        }
                    }
                },
                new Rule {PropertyName = nameof(AddressBlockContainsAdditionalPerson),
                    Name = nameof(AddressBlockContainsAdditionalPerson),
                    Action = () =>
                    {
                        // Clears ShowFunction as soon as any additional person name is filled; it
                        // does not restore it when the names are removed.
                        if (AddressBlockContainsAdditionalPerson)
                        {
                            (ShowFunction) = false;
                        }
                    }
                },
            };
        }

        /// <summary>
        /// ToLookup groups rules by PropertyName in order of first appearance, with each group in
        /// source order.
        /// </summary>
        private void InitializeRules()
        {
            var rules = this.GetRules();
            this._rulesByPropertyName = rules.ToLookup(x => x.PropertyName, x => x);
        }

        /// <summary>
        /// A null name means run every rule, apart from the excluded one.
        /// </summary>
        private void EnforceAllRules()
        {
            this.EnforceRules(null);
        }

        /// <summary>
        /// Returns before initialization, so neither the loading in the constructor nor a missing
        /// lookup triggers rules.
        /// </summary>
        private void EnforceRules(string propertyName)
        {
            if (this.IsInitialized == false)
            {
                return;
            }

            if (propertyName == null)
            {
                // SelectMany keeps the order of the groups and of the rules inside each group, so
                // a full pass follows the order of GetRules. The rule that turns the separate-line
                // option on is skipped here, so a loaded or default choice stays.
                var allRules = this._rulesByPropertyName.SelectMany(x => x)
                    .Where(x => x.Name != nameof(SalutationOnSeparateLineAvailable) + " [1]");
                foreach (var rule in allRules)
                {
                    rule.Action();
                }
            }
            else
            {
                // The lookup returns an empty sequence for a name with no rules, so such a name
                // does nothing.
                var rules = this._rulesByPropertyName[propertyName];
                foreach (var rule in rules)
                {
                    rule.Action();
                }
            }
        }

        /// <summary>
        /// Closing is never blocked, and Close has nothing to release; Dispose is the only cleanup,
        /// and it removes the handler.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {

        }
    }
}
