/*
 * View model behind the Exchange search mask. It holds the search fields, the list of contact
 * folder names and the SearchCommand. Search turns every non-empty field into an EWS filter and
 * joins them with AND. It runs the query in the folder whose display name matches the selection,
 * serializes the hits to XML and reshapes them with an embedded XSLT into a ContactList. The items
 * are then handed to the provider, which raises its result event. The canSearch flag is cleared by
 * the provider's BeginSearchEvent and set again by EndSearchEvent, and Search raises both of these
 * itself.
 */
namespace AddressProvider.ExchangeAddressProvider.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;

    using AddressProvider.ExchangeAddressProvider.EWS;

    using Microsoft.Exchange.WebServices.Data;

    using JalneTro.Controls;
    using JalneTro.Controls.Prism;
    using JalneTro.Shared.Contact;
    using JalneTro.Shared.Helper;

    public class SearchMaskViewModel : BaseModel
    {
        #region Fields

        /// <summary>
        /// Supplies the Uri and IgnoreSSLErrors for every FindContacts, plus the Raise methods that
        /// report begin, results, errors and end.
        /// </summary>
        private readonly ExchangeAddressProvider provider;

        private string company;

        private string lastName;

        private string firstName;

        private string street;

        private string zip;

        private string city;

        private string country;

        /// <summary>
        /// Contact folder display names. This is a plain List, so adding to it raises no
        /// notification; only replacing it through the setter does.
        /// </summary>
        private List<string> addressbooks;

        /// <summary>
        /// Search compares this name with each folder's DisplayName to pick the folder to query.
        /// </summary>
        private string selectedAddressbook;

        /// <summary>
        /// Starts true and is toggled only by the provider's begin and end events subscribed in the
        /// constructor.
        /// </summary>
        private bool canSearch = true;

        #endregion

        #region Constructors and Destructors

        public SearchMaskViewModel(ExchangeAddressProvider provider)
        {
            this.provider = provider;
            this.SearchCommand = new DelegateCommand(this.Search, this.CanSearch);

            // These values are read once here, so later changes on the provider, such as the icon
            // set in Init, do not reach these properties.
            this.Icon = provider.Icon;
            this.DisplayName = provider.DisplayName;
            this.SearchMask = provider.SearchMask;
            // These lambdas keep the view model referenced by the provider's events for as long as
            // the provider lives.
            provider.EndSearchEvent += (o, args) =>
                {
                    this.canSearch = true;
                };
            provider.BeginSearchEvent += (o, args) =>
                {
                    this.canSearch = false;
                };
            this.addressbooks = new List<string>();
        }

        #endregion

        #region Public Properties

        public System.Windows.Controls.Control SearchMask { get; set; }

        public BitmapSource Icon { get; set; }

        public string DisplayName { get; set; }

        public DelegateCommand SearchCommand { get; set; }

        /// <summary>
        /// Every field setter stores the value and raises PropertyChanged, even when the value is
        /// unchanged. Search reads the backing fields directly.
        /// </summary>
        public string Company
        {
            get => this.company;
            set
            {
                this.company = value;
                this.RaisePropertyChanged(() => this.Company);
            }
        }

        public string LastName
        {
            get => this.lastName;
            set
            {
                this.lastName = value;
                this.RaisePropertyChanged(() => this.LastName);
            }
        }

        public string FirstName
        {
            get => this.firstName;
            set
            {
                this.firstName = value;
                this.RaisePropertyChanged(() => this.FirstName);
            }
        }

        public string Street
        {
            get => this.street;
            set
            {
                this.street = value;
                this.RaisePropertyChanged(() => this.Street);
            }
        }

        public string Zip
        {
            get => this.zip;
            set
            {
                this.zip = value;
                this.RaisePropertyChanged(() => this.Zip);
            }
        }

        public string City
        {
            get => this.city;
            set
            {
                this.city = value;
                this.RaisePropertyChanged(() => this.City);
            }
        }

        public string Country
        {
            get => this.country;
            set
            {
                this.country = value;
                this.RaisePropertyChanged(() => this.Country);
            }
        }

        public List<string> Addressbooks
        {
            get => this.addressbooks;
            set
            {
                this.addressbooks = value;
                this.RaisePropertyChanged(() => this.Addressbooks);
            }
        }

        public string SelectedAddressbook
        {
            get => this.selectedAddressbook;
            set
            {
                this.selectedAddressbook = value;
                this.RaisePropertyChanged(() => this.SelectedAddressbook);
            }
        }
        #endregion

        #region Methods

        private bool CanSearch()
        {
            return this.canSearch;
        }

        /// <summary>
        /// Builds its own service from the provider's Uri and appends each contact folder's display
        /// name in the order GetContactFolders returns them. It selects the first folder when any
        /// exist. Nothing is caught here, so failures go to the caller.
        /// </summary>
        public void FillAddressbook()
        {
            FindContacts findContacts = new FindContacts(this.provider.IgnoreSSLErrors);
            var service = findContacts.GetService(this.provider.Uri);

            foreach (var contactsFolder in findContacts.GetContactFolders(service))
            {
                this.addressbooks.Add(contactsFolder.DisplayName);
            }

            if (this.addressbooks.Count > 0)
            {
                this.SelectedAddressbook = this.addressbooks.First();
            }
        }

        /// <summary>
        /// Errors are caught and reported as a generic search error message. The finally block
        /// always raises EndSearchEvent, even after the early returns.
        /// </summary>
        private void Search()
        {
            try
            {
                // Because this return is inside the try, the finally block still raises
                // EndSearchEvent, which sets canSearch back to true.
                if (!this.CanSearch())
                {
                    return;
                }

                this.provider.RaiseBeginSearch();

                FindContacts findContacts = new FindContacts(this.provider.IgnoreSSLErrors);
                var service = findContacts.GetService(this.provider.Uri);

                // Each filled field adds one filter, and 507 joins them with AND. For example,
                // Company "Acme" plus City "Berlin" becomes And(CompanyName contains "Acme",
                // Or(HomeAddressCity contains "Berlin", BusinessAddressCity contains "Berlin")).
                var searchFilters = new List<SearchFilter>();
                if (!string.IsNullOrEmpty(this.company))
                {
                    searchFilters.Add(new SearchFilter.ContainsSubstring(ContactSchema.CompanyName, this.company));
                }

                if (!string.IsNullOrEmpty(this.firstName))
                {
                    searchFilters.Add(new SearchFilter.ContainsSubstring(ContactSchema.GivenName, this.firstName));
                }

                if (!string.IsNullOrEmpty(this.lastName))
                {
                    searchFilters.Add(new SearchFilter.ContainsSubstring(ContactSchema.Surname, this.lastName));
                }

                // Street, zip, city and country can match either the home or the business address,
                // so each of them is an OR of two substring filters.
                if (!string.IsNullOrEmpty(this.street))
                {
                    var streetsearchFilters = new List<SearchFilter>
                                                  {
                                                      new SearchFilter.ContainsSubstring(
                                                          ContactSchema.HomeAddressStreet,
                                                          this.street),
                                                      new SearchFilter.ContainsSubstring(
                                                          ContactSchema.BusinessAddressStreet,
                                                          this.street)
                                                  };
                    searchFilters.Add(
                        new SearchFilter.SearchFilterCollection(
                            LogicalOperator.Or,
                            streetsearchFilters.ToArray()));
                }

                if (!string.IsNullOrEmpty(this.zip))
                {
                    var zipsearchFilters = new List<SearchFilter>
                                               {
                                                   new SearchFilter.ContainsSubstring(
                                                       ContactSchema.HomeAddressPostalCode,
                                                       this.zip),
                                                   new SearchFilter.ContainsSubstring(
                                                       ContactSchema.BusinessAddressPostalCode,
                                                       this.zip)
                                               };
                    searchFilters.Add(
                        new SearchFilter.SearchFilterCollection(LogicalOperator.Or, zipsearchFilters.ToArray()));
                }

                if (!string.IsNullOrEmpty(this.city))
                {
                    var citysearchFilters = new List<SearchFilter>
                                                {
                                                    new SearchFilter.ContainsSubstring(
                                                        ContactSchema.HomeAddressCity,
                                                        this.city),
                                                    new SearchFilter.ContainsSubstring(
                                                        ContactSchema.BusinessAddressCity,
                                                        this.city)
                                                };
                    searchFilters.Add(
                        new SearchFilter.SearchFilterCollection(LogicalOperator.Or, citysearchFilters.ToArray()));
                }

                if (!string.IsNullOrEmpty(this.country))
                {
                    var countrysearchFilters = new List<SearchFilter>
                                                   {
                                                       new SearchFilter.ContainsSubstring(
                                                           ContactSchema.HomeAddressCountryOrRegion,
                                                           this.country),
                                                       new SearchFilter.ContainsSubstring(
                                                           ContactSchema.BusinessAddressCountryOrRegion,
                                                           this.country)
                                                   };
                    searchFilters.Add(
                        new SearchFilter.SearchFilterCollection(
                            LogicalOperator.Or,
                            countrysearchFilters.ToArray()));
                }

                // When every field is empty, no query is sent and no result event is raised; only
                // the end event fires.
                if (searchFilters.Count <= 0)
                {
                    return;
                }

                var folders = findContacts.GetContactFolders(service);
                // If no folder name matches, for example when nothing is selected, a new
                // ContactsFolder bound to the service is used. If several names match, the last
                // one wins.
                ContactsFolder contactsFolderToSearch = new ContactsFolder(service);
                foreach (var contactsFolder in folders)
                {
                    if (contactsFolder.DisplayName.Equals(this.selectedAddressbook))
                    {
                        contactsFolderToSearch = contactsFolder;
                    }
                }

                var searchFilterCollection = new SearchFilter.SearchFilterCollection(
                    LogicalOperator.And,
                    searchFilters.ToArray());
                var contacts = findContacts.FindContactsInSpecificFolder(service, searchFilterCollection, contactsFolderToSearch);

                // A null result ends the search quietly, with no result or error event.
                if (contacts != null)
                {
                    var doc = findContacts.SerializeContactsToXML(contacts, service);

                    // The stylesheet is loaded from the assembly's embedded resource on every
                    // search. If the stream is missing, the failure ends up in the catch block
                    // below.
                    XDocument xslt =
                        XDocument.Load(
                            Assembly.GetExecutingAssembly()
                                .GetManifestResourceStream("AddressProvider.ExchangeAddressProvider.ViewModels.ExchangeProviderToContactList.xsl"));

                    XslCompiledTransform xslTranformer = new XslCompiledTransform();
                    xslTranformer.SafeLoadWithEmbeddedImportFiles(xslt.CreateReader());

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        UTF8Encoding encoding = new UTF8Encoding();
                        XmlTextWriter writer = new XmlTextWriter(memoryStream, encoding);

                        xslTranformer.Transform(doc.CreateReader(), writer);
                        // The position is reset so that deserialization reads the transformed XML
                        // from the start.
                        memoryStream.Position = 0;

                        var result = JalneTro.Shared.Helper.XmlHelper.DeserializeNotStrict<ContactList>(memoryStream);
                        this.provider.RaiseSearchResults(result.ContactItems);
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // The full exception goes to the trace output, while subscribers only get the
                // localized text from the resources.
                Trace.TraceError(e.ToString());
                this.provider.RaiseErrorResults(Resource.MessageBoxTextSearchError);
            }
            finally
            {
                // This runs on every exit path, so canSearch is true again once Search returns.
                this.provider.RaiseEndSearch();
            }
        }
        #endregion
    }
}
