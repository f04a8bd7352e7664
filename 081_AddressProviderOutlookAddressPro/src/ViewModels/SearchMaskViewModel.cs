/*
 * Drives an Outlook contact search form: it loads the address books, filters them by the
 * provider's whitelist, picks a preselected book, and then runs searches on a background task. For
 * a MAPI folder book it builds an "@SQL=" restriction over the folder items and, when the network
 * is available, swaps EX-type e-mail addresses for SMTP ones. For any other book it scans the
 * address list entries by name and collects Exchange users. Results, errors and begin/end notices
 * all go out through the OutlookAddressProvider, whose begin/end events toggle _canSearch. Every
 * PropertyChanged on this instance re-queries the search command, so editing any field enables or
 * disables it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using JalneTro.Core;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Shared.Contact;
using Exception = System.Exception;
using DelegateCommand = JalneTro.Controls.Prism.DelegateCommand;
using Resources = JalneTro.Core.Resources;

namespace AddressProvider.OutlookAddressProvider.ViewModels
{
    /// <summary>
    /// Represents the View Model for the search of addresses.
    /// </summary>
    internal class SearchMaskViewModel : BaseModel
    {
        /// <summary>
        /// Supplies the configuration (public-book flag, whitelist, preselected name), the logger,
        /// the search mask and the Raise* methods that report the search flow.
        /// </summary>
        private readonly OutlookAddressProvider _provider;
        private readonly OutlookAddressbookProvider _addressbookProvider;
        /// <summary>
        /// Taken from the constructing thread; InitializeAddressBooks uses it to set bound
        /// properties on that thread, whichever thread calls it.
        /// </summary>
        private readonly Dispatcher _currentDispatcher;
        private bool _showOverlayMessage;
        private bool _showSpinner;
        private bool _showOverlay;
        private string _overlayMessage;
        private string company;
        private string lastName;
        private string firstName;
        private string street;
        private string zip;
        private string city;
        private string country;
        private List<IAddressbook> _addressbooks;
        private IAddressbook selectedAddressbook;
        /// <summary>
        /// Starts true, is cleared by the provider's BeginSearchEvent and set again by
        /// EndSearchEvent; CanSearch needs it, so one search blocks the next until it ends.
        /// </summary>
        private bool _canSearch = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchMaskViewModel"/> class.
        /// </summary>
        public SearchMaskViewModel(OutlookAddressProvider outlookAddressProvider, OutlookAddressbookProvider addressbookProvider)
        {
            _currentDispatcher = Dispatcher.CurrentDispatcher;

            _addressbookProvider = addressbookProvider;
            _provider = outlookAddressProvider;

            // The overlay stays up with a spinner and a "retrieving" message until
            // InitializeAddressBooks succeeds; on failure only the spinner and message change.
            ShowOverlay = true;
            ShowSpinner = true;
            OverlayMessage = Resources.OutlookAddressbooksRetrieving;
            ShowOverlayMessage = true;

            // These handlers only flip the flag; the command's can-execute state is re-raised from
            // OnPropertyChanged.
            _provider.EndSearchEvent += (o, args) => _canSearch = true;
            _provider.BeginSearchEvent += (o, args) => _canSearch = false;

            try
            {
                // Wiring OnPropertyChanged means each property setter below re-evaluates
                // CanSearch, so typing into a field updates the Search button.
                SearchCommand = new DelegateCommand(Search, CanSearch);
                PropertyChanged += OnPropertyChanged;
                ((DelegateCommandBase)SearchCommand).RaiseCanExecuteChanged();
            }
            catch (Exception e)
            {
                // Setup exceptions are logged and swallowed, so construction still completes.
                _provider.Logger.Log(e.Message, Category.Exception, Priority.High);
            }
            finally
            {
                // Runs even when command setup threw, so the search mask always starts disabled.
                _provider.SearchMask.IsEnabled = false;
            }
        }

        /// <summary>
        /// Loads, filters and selects the books off the bound properties, then publishes them in
        /// one dispatcher call. Returns true only if the provider yielded at least one book, at
        /// least one survived the whitelist, and the dispatcher call was not cancelled. Example:
        /// books "Contacts" and "Global Address List", whitelist ["Contacts"], preselected "Team"
        /// gives the list [Contacts] with Contacts selected as fallback.
        /// </summary>
        public bool InitializeAddressBooks()
        {

            // The configured flag is copied onto the address book provider before the load below.
            _addressbookProvider.AllowPublicAddressBooks = _provider.AllowPublicAddressbooks;
            var whitlistedAddressbookNames = _provider.WhitlistedAddressbookNames;
            var preselectedAddressbookName = _provider.PreselectedAddressbookName;

            var initializeSucceeded = false;
            var prepareSucceeded = false;

            Trace.WriteLine("OutlookAddressProvider: Start initializing Outlook address books");
            _addressbookProvider.InitializeAddressbooks();

            // A null or empty list from the provider both count as failure.
            initializeSucceeded = _addressbookProvider.Addressbooks?.Any() ?? false;
            Trace.WriteLine(
                $"OutlookAddressProvider: Finished initializing Outlook address books – success: {initializeSucceeded}");

            Trace.WriteLine("OutlookAddressProvider: Start preparing Outlook address books");

            // if init was successful
            List<IAddressbook> resultAddressbooksList = null;
            IAddressbook resultSelectedAddressbook = null;

            if (initializeSucceeded)
            {
                IEnumerable<IAddressbook> addressbooks;

                // filter allowed values (whitelist)
                if (whitlistedAddressbookNames != null)
                {
                    // Names must match exactly (case-sensitive Equals). A null whitelist disables
                    // filtering, but an empty one removes every book and so makes preparation
                    // fail. ToList keeps Count and Any from re-running the filter.
                    addressbooks = _addressbookProvider.Addressbooks.Where(bookCandidate =>
                        whitlistedAddressbookNames.Any(whitelistedBookName =>
                            bookCandidate.Name.Equals(whitelistedBookName))).ToList();

                    Trace.WriteLine($"Filtered addressbooks with whitelist. The new list contains {addressbooks.Count()} items.");
                }
                else
                {
                    addressbooks = _addressbookProvider.Addressbooks;
                }

                // The preselected name is compared with ==, so a null name only matches a book
                // whose Name is null.
                Trace.WriteLine("Trying to find addressbook with name '" + preselectedAddressbookName + "' and set it as selected.");

                // select first as selected or selected index from config
                if (addressbooks.Any())
                {
                    // try to find the default
                    var selectedFromProvider = addressbooks.FirstOrDefault(bookCandidate => bookCandidate.Name == preselectedAddressbookName);

                    // fallback: use first
                    if (selectedFromProvider != null)
                    {
                        resultSelectedAddressbook = selectedFromProvider;
                        Trace.WriteLine("Setting '" + preselectedAddressbookName + "' as selected worked.");
                    }
                    else
                    {
                        // Fallback when the preselected name is absent: the first book in the
                        // filtered order.
                        resultSelectedAddressbook = addressbooks.FirstOrDefault();
                        Trace.WriteLine("Couldn't find addressbook '" + preselectedAddressbookName + "'. Set first occurring addressbook as selected.");
                    }
                }
                // If the whitelist left nothing, this list is empty and no book is selected, so
                // prepareSucceeded below is false.
                resultAddressbooksList = addressbooks.ToList();
            }

            prepareSucceeded = resultAddressbooksList?.Any() ?? false;
            Trace.WriteLine($"OutlookAddressProvider: Finished preparing Outlook address books – success: {prepareSucceeded}");

            try
            {
                // Invoke blocks until the UI thread has run the delegate. It throws
                // TaskCanceledException if the dispatcher aborts the operation, for example when
                // it shuts down.
                _currentDispatcher.Invoke(() =>
                {
                    if (initializeSucceeded && prepareSucceeded)
                    {
                        // The list is assigned before the selection so a bound list control
                        // already holds the item being selected.
                        Addressbooks = resultAddressbooksList;
                        SelectedAddressbook = resultSelectedAddressbook;
                        ShowOverlay = false;
                    }
                    else
                    {
                        // On failure the overlay stays visible, now with the "none retrieved"
                        // message and no spinner, keeping the form covered.
                        ShowSpinner = false;
                        OverlayMessage = Resources.OutlookAddressbooksRetrievedNone;
                    }
                    Trace.WriteLine("OutlookAddressProvider: Updated UI with address books}");
                });
            }
            catch (TaskCanceledException)
            {
                // A cancelled UI update is reported as failure even if the books loaded.
                prepareSucceeded = false;
            }

            return initializeSucceeded && prepareSucceeded;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            ((DelegateCommandBase)SearchCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show overlay message].
        /// </summary>
        public bool ShowOverlayMessage
        {
            get => _showOverlayMessage;
            set
            {
                // Setters raise PropertyChanged even when the value is unchanged, and each raise
                // also re-queries SearchCommand through OnPropertyChanged.
                _showOverlayMessage = value;
                RaisePropertyChanged(() => ShowOverlayMessage);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show spinner].
        /// </summary>
        public bool ShowSpinner
        {
            get => _showSpinner;
            set
            {
                _showSpinner = value;
                RaisePropertyChanged(() => ShowSpinner);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show overlay].
        /// </summary>
        public bool ShowOverlay
        {
            get => _showOverlay;
            set
            {
                _showOverlay = value;
                RaisePropertyChanged(() => ShowOverlay);
            }
        }

        /// <summary>
        /// Gets or sets the overlay message.
        /// </summary>
        /// <value>The overlay message.</value>
        public string OverlayMessage
        {
            get => _overlayMessage;
            set
            {
                _overlayMessage = value;
                RaisePropertyChanged(() => OverlayMessage);
            }
        }

        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        public string Company
        {
            get => company;
            set
            {
                // Each of the seven search-field setters feeds CanSearch, and the non-empty ones
                // become clauses in BuildQuery.
                company = value;
                RaisePropertyChanged(() => Company);
            }
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        public string LastName
        {
            get => lastName;
            set
            {
                lastName = value;
                RaisePropertyChanged(() => LastName);
            }
        }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        public string FirstName
        {
            get => firstName;
            set
            {
                firstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        /// <summary>
        /// Gets or sets the street.
        /// </summary>
        public string Street
        {
            get => street;
            set
            {
                street = value;
                RaisePropertyChanged(() => Street);
            }
        }

        /// <summary>
        /// Gets or sets the zip.
        /// </summary>
        public string Zip
        {
            get => zip;
            set
            {
                zip = value;
                RaisePropertyChanged(() => Zip);
            }
        }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        public string City
        {
            get => city;
            set
            {
                city = value;
                RaisePropertyChanged(() => City);
            }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        public string Country
        {
            get => country;
            set
            {
                country = value;
                RaisePropertyChanged(() => Country);
            }
        }

        /// <summary>
        /// Gets or sets the search command.
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }

        /// <summary>
        /// Determines whether this instance can search.
        /// </summary>
        private bool CanSearch()
        {
            // Needs no search to be running and at least one field that is not null or empty.
            // Whitespace counts as a value, so Zip=" " alone enables Search.
            return _canSearch && (!string.IsNullOrEmpty(Company) ||
                                  !string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName) ||
                                  !string.IsNullOrEmpty(Street) || !string.IsNullOrEmpty(Zip) ||
                                  !string.IsNullOrEmpty(City) || !string.IsNullOrEmpty(Country));
        }

        /// <summary>
        /// Searches this instance.
        /// </summary>
        private void Search()
        {
            // Checked again because the command can be executed without its can-execute state
            // being consulted.
            if (!CanSearch())
            {
                return;
            }

            // Begin is raised on the calling thread before the task starts; SearchRequest's
            // finally raises the matching end, including on early return or error.
            _provider.RaiseBeginSearch();
            // SearchRequest runs on a pool thread and reads the field properties and
            // selectedAddressbook from there.
            Task.Factory.StartNew(SearchRequest);
        }

        public List<IAddressbook> Addressbooks
        {
            // Only InitializeAddressBooks assigns the list.
            private set
            {
                _addressbooks = value;
                RaisePropertyChanged(() => Addressbooks);
            }
            get => _addressbooks;
        }

        public IAddressbook SelectedAddressbook
        {
            get => selectedAddressbook;
            set
            {
                selectedAddressbook = value;
                RaisePropertyChanged(() => SelectedAddressbook);
                // DisableOnExchangeSearch is derived from the selection, so its change is
                // announced together with it.
                RaisePropertyChanged(() => DisableOnExchangeSearch);
            }
        }

        /// <summary>
        /// True when nothing is selected or the selection is a MAPI folder; false only for an
        /// address-list book.
        /// </summary>
        public bool DisableOnExchangeSearch => selectedAddressbook?.IsMapiFolder ?? true;

        private static string EscapeQueryValue(string value)
        {
            // Doubles single quotes so a value cannot end the quoted LIKE literal: O'Brien becomes
            // 'O''Brien%'.
            return value.Replace("'", "''");
        }

        private string BuildQuery()
        {
            var splittedQuery = new List<string>();

            if (!string.IsNullOrEmpty(Company))
            {
                splittedQuery.Add($"\"urn:schemas:contacts:o\" LIKE '{EscapeQueryValue(Company)}%'");
            }

            if (!string.IsNullOrEmpty(LastName))
            {
                splittedQuery.Add($"\"urn:schemas:contacts:sn\" LIKE '{EscapeQueryValue(LastName)}%'");
            }

            if (!string.IsNullOrEmpty(FirstName))
            {
                splittedQuery.Add($"\"urn:schemas:contacts:givenName\" LIKE '{EscapeQueryValue(FirstName)}%'");
            }

            if (!string.IsNullOrEmpty(Street))
            {
                splittedQuery.Add($"(\"urn:schemas:contacts:homeStreet\" LIKE '{EscapeQueryValue(Street)}%' OR \"urn:schemas:contacts:street\" LIKE '{EscapeQueryValue(Street)}%')");
            }

            if (!string.IsNullOrEmpty(Zip))
            {
                splittedQuery.Add($"(\"urn:schemas:contacts:homePostalCode\" LIKE '{EscapeQueryValue(Zip)}%' OR \"urn:schemas:contacts:postalcode\" Like '{EscapeQueryValue(Zip)}%')");
            }

            if (!string.IsNullOrEmpty(City))
            {
                splittedQuery.Add($"(\"urn:schemas:contacts:l\" LIKE '{EscapeQueryValue(City)}%' OR \"urn:schemas:contacts:homeCity\" LIKE '{EscapeQueryValue(City)}%')");
            }

            if (!string.IsNullOrEmpty(Country))
            {
                splittedQuery.Add($"(\"urn:schemas:contacts:co\" LIKE '{EscapeQueryValue(Country)}%' OR \"urn:schemas:contacts:homeCountry\" LIKE '{EscapeQueryValue(Country)}%')");
            }

            var query = new StringBuilder();
            var splittedQueryCount = splittedQuery.Count;
            // A single clause is returned directly; the loop would produce the same text.
            if (splittedQueryCount == 1)
            {
                return "@SQL=" + splittedQuery.First();
            }

            for (var i = 0; i < splittedQueryCount; i++)
            {
                // " AND " follows every clause except the last, so there is no trailing operator.
                query.AppendFormat(i < splittedQueryCount - 1 ? "{0} AND " : "{0}", splittedQuery[i]);
            }

            return "@SQL=" + query;
        }

        /// <summary>
        /// Reads the binary entry ID stored under the caller's property tag, converts it to a
        /// string, and resolves it to a recipient in the session. It then returns the Exchange
        /// user's primary SMTP address. Any failure returns an empty string: a null or unresolved
        /// recipient, a COM exception, or a null Exchange user dereferenced. In that case the
        /// caller writes "" into the address.
        /// </summary>
        private static string ResolveExEmailAdress(_ContactItem item, String entryIdPropertyAccessor)
        {
            try
            {
                var accessor = item.PropertyAccessor;
                var ex = accessor.GetProperty(entryIdPropertyAccessor);
                var exEntryId = accessor.BinaryToString(ex);
                var exRecipient = item.Application.Session.GetRecipientFromID(exEntryId);
                if (null == exRecipient)
                {
                    // Thrown only to reach the catch, so every failure yields the same empty
                    // result.
                    throw new InvalidOperationException();
                }
                if (!exRecipient.Resolve())
                {
                    throw new InvalidOperationException();
                }

                return exRecipient.AddressEntry.GetExchangeUser().PrimarySmtpAddress;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Search request.
        /// </summary>
        private void SearchRequest()
        {
            try
            {
                // Sampled once, so the whole search uses one online/offline decision.
                var isOnline = NetworkAdapterStatus.IsAvailable;

                if (selectedAddressbook == null)
                {
                    // Returns without any results; the finally block still raises the end of the
                    // search.
                    return;
                }
                
                _provider.Logger.Log($"Start search request (outlook) {(isOnline ? "online" : "offline")} using {(selectedAddressbook.IsMapiFolder ? "MAPIFolder" : "AddressList")}", Category.Info, Priority.None);

                // use local cache when addressbook is mapi folder
                if (selectedAddressbook.IsMapiFolder)
                {
                    // The MAPI folder is reached through the concrete Addressbook type. A book of
                    // another type fails the cast, and the catch below reports it as a search
                    // error.
                    var selectedMapiFolder = ((Addressbook)selectedAddressbook).Current;

                    // build local cache query
                    var query = BuildQuery();

                    // search in cache
                    var items = selectedMapiFolder.Items.Restrict(query);

                    // Handling of EXTERNAL email addresses
                    if (isOnline)
                    {
                        // Only when online; offline, EX-type addresses are kept as they are. Each
                        // of the three e-mail slots is paired with its own entry-ID property tag.
                        foreach (var contact in items.OfType<_ContactItem>())
                        {
                            // Adapt Email1Address in case of EX
                            if (contact.Email1AddressType == "EX")
                            {
                                contact.Email1Address = ResolveExEmailAdress(contact, "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80850102");
                            }
                            // Adapt Email2Address in case of EX
                            if (contact.Email2AddressType == "EX")
                            {
                                contact.Email2Address = ResolveExEmailAdress(contact, "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80950102");
                            }
                            // Adapt Email3Address in case of EX
                            if (contact.Email3AddressType == "EX")
                            {
                                contact.Email3Address = ResolveExEmailAdress(contact, "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80A50102");
                            }
                        }
                    }

                    // convert response for gui
                    var contactList = ContactUtil.Convert(items.OfType<_ContactItem>());

                    // Contacts from a read-only book are tagged IsWritable=false so consumers can
                    // tell them apart.
                    if (!selectedAddressbook.IsWritable)
                    {
                        foreach (var contact in contactList.ContactItems)
                        {
                            contact.ExtendentFields.Add(new ExtendentFieldItem
                            {
                                Key = "IsWritable", Value = "false",
                            });
                        }
                    }

                    _provider.RaiseSearchResults(contactList.ContactItems);
                }
                else
                {
                    // Name-based scan over the address list: only FirstName and LastName take
                    // part, and the other fields are ignored.
                    var entries = selectedAddressbook.AddressList.AddressEntries;

                    var exchangeUsers = new List<ExchangeUser>();

                    // Lower-cased for case-insensitive matching. An empty term stays "", and
                    // Contains("") is always true in the second check.
                    var firstName = string.IsNullOrEmpty(FirstName) ? "" : FirstName.ToLower();
                    var lastName = string.IsNullOrEmpty(LastName) ? "" : LastName.ToLower();
                    var emptyFirstName = string.IsNullOrWhiteSpace(firstName);
                    var emptyLastName = string.IsNullOrWhiteSpace(lastName);

                    _provider.Logger.Log($"Scan entries ({entries.Count}) for the given search query.", Category.Info, Priority.None);

                    foreach (AddressEntry entry in entries)
                    {
                        // && binds tighter than ||, so an entry passes if its display name
                        // contains either non-empty term. Example: first "an" and last "mül" let
                        // "Anna Schmidt" through on the first-name test.
                        if (!emptyFirstName && entry.Name.ToLower().Contains(firstName) ||
                            !emptyLastName && entry.Name.ToLower().Contains(lastName))
                        {
                            // Exchange agents and distribution lists are skipped before any user
                            // lookup.
                            if (entry.AddressEntryUserType == OlAddressEntryUserType.olExchangeAgentAddressEntry ||
                                entry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                            {
                                continue;
                            }

                            // Try to resolve the exchange entry
                            var exchangeUser = entry.GetExchangeUser();

                            if (exchangeUser == null)
                            {
                                continue;
                            }

                            // If the entry is an exchange user entry and exists in the current AD, it matches the given User-ID
                            if (exchangeUser.LastName.ToLower().Contains(lastName)
                                && exchangeUser.FirstName.ToLower().Contains(firstName)
                                && exchangeUser != null)
                            {
                                exchangeUsers.Add(exchangeUser);
                            }
                        }
                    }

                    // Every result on this path is marked non-writable, whatever the book's
                    // IsWritable says.
                    var contactList = ContactUtil.Convert(exchangeUsers);

                    foreach (var contact in contactList.ContactItems)
                    {
                        contact.ExtendentFields.Add(new ExtendentFieldItem
                        {
                            Key = "IsWritable",
                            Value = "false",
                        });
                    }

                    _provider.RaiseSearchResults(contactList.ContactItems);
                }
            }
            catch (Exception e)
            {
                    // Any exception in the search ends as a trace entry plus one generic error
                    // result; details are not passed to the consumer.
                    Trace.TraceError(e.ToString());
                    _provider.RaiseErrorResults(Resource.MessageBoxTextSearchError);
            }
            finally
            {
                // Always raised, so EndSearchEvent can set _canSearch to true again after success,
                // failure or early return.
                _provider.RaiseEndSearch();
            }
        }
    }
}
