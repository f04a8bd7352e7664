/*
 * Backs the search mask. It holds nine text fields; each change updates a shared CreativQuery and
 * re-evaluates whether searching is allowed. A list of views supplies the data type. Search sends
 * the query for the selected view through a new CreativClient and reports to the owning provider
 * in a fixed order: begin, then a contact list or an error message, then end. ConvertToContactList
 * serializes a CreativTable to XML and applies an XSL transform embedded in the assembly to get
 * ContactItems.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using AddressProvider.CreativAddressProvider.Client;
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;

namespace AddressProvider.CreativAddressProvider.ViewModels
{
    public class SearchMaskViewModel : BaseModel
    {
        /// <summary>
        /// Owner that supplies the endpoint properties and credentials and receives the begin,
        /// result, error and end notifications.
        /// </summary>
        private readonly CreativeAddressProvider provider;
        private string fullText;
        private string firmFamilie;
        private string lastName;
        private string firstName;
        private string zip;
        private string city;
        private string country;
        private string customerNo;
        private string street;
        private List<CreativDataType> views;
        private CreativDataType selectedView;
        /// <summary>
        /// The only query instance; the property setters keep it in sync with the fields, so it is
        /// sent as is on each search.
        /// </summary>
        private readonly CreativQuery query = new CreativQuery();

        public SearchMaskViewModel(CreativeAddressProvider creativeAddressProvider)
        {
            provider = creativeAddressProvider;
            SearchCommand = new DelegateCommand(Search, CanSearch);
        }

        /// <summary>
        /// True when at least one of the nine fields is non-empty; SelectedView is not checked
        /// here, so the command can be enabled while Search still returns early.
        /// </summary>
        private bool CanSearch()
        {
            return !string.IsNullOrEmpty(FullText) || !string.IsNullOrEmpty(FirmFamilie) ||
                   !string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(FirstName) ||
                   !string.IsNullOrEmpty(Zip) || !string.IsNullOrEmpty(Street) || !string.IsNullOrEmpty(City) ||
                   !string.IsNullOrEmpty(Country) || !string.IsNullOrEmpty(CustomerNo);
        }

        public DelegateCommand SearchCommand { get; set; }

        public string FullText
        {
            get { return fullText; }
            set
            {
                // Assigning the current value does nothing. Otherwise the steps are: store, notify
                // the view, re-evaluate SearchCommand, sync the filter. The other eight fields
                // follow the same pattern.
                if (value == fullText) return;
                fullText = value;
                RaisePropertyChanged(() => FullText);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.FullText, value);
            }
        }

        public string FirmFamilie
        {
            get { return firmFamilie; }
            set
            {
                if (value == firmFamilie) return;
                firmFamilie = value;
                RaisePropertyChanged(() => FirmFamilie);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.FirmFamilie, value);
            }
        }

        public string LastName
        {
            get { return lastName; }
            set
            {
                if (value == lastName) return;
                lastName = value;
                RaisePropertyChanged(() => LastName);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.LastName, value);
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (value == firstName) return;
                firstName = value;
                RaisePropertyChanged(() => FirstName);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.FirstName, value);
            }
        }


        public string Street
        {
            get { return street; }
            set
            {
                if (value == street) return;
                street = value;
                RaisePropertyChanged(() => Street);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.Street, value);
            }
        }

        public string Zip
        {
            get { return zip; }
            set
            {
                if (value == zip) return;
                zip = value;
                RaisePropertyChanged(() => Zip);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.Zip, value);
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                if (value == city) return;
                city = value;
                RaisePropertyChanged(() => City);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.City, value);
            }
        }

        public string Country
        {
            get { return country; }
            set
            {
                if (value == country) return;
                country = value;
                RaisePropertyChanged(() => Country);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.Country, value);
            }
        }

        public string CustomerNo
        {
            get { return customerNo; }
            set
            {
                if (value == customerNo) return;
                customerNo = value;
                RaisePropertyChanged(() => CustomerNo);
                SearchCommand.RaiseCanExecuteChanged();
                UpdateQuery(FilterType.CustomerNo, value);
            }
        }

        public List<CreativDataType> Views
        {
            get { return views; }
            set
            {
                // List equality is by reference, so assigning the same list instance again raises
                // no notification even if its contents changed.
                if (Equals(value, views)) return;
                views = value;
                RaisePropertyChanged(() => Views);
            }
        }

        /// <summary>
        /// Its Ident is passed to CreativClient as the data type; without a selection Search does
        /// nothing.
        /// </summary>
        public CreativDataType SelectedView
        {
            get { return selectedView; }
            set
            {
                if (Equals(value, selectedView)) return;
                selectedView = value;
                RaisePropertyChanged(() => SelectedView);
            }
        }

        /// <summary>
        /// Keeps at most one filter item per type. Setting LastName to "Mu" adds {LastName, "Mu"};
        /// changing it to "Mül" updates that item in place; clearing it to "" or null removes it.
        /// Items keep the order in which their fields were first filled.
        /// </summary>
        private void UpdateQuery(FilterType type, string value)
        {
            var filter = query.Filter.FirstOrDefault(x => x.Type == type);
            if (!string.IsNullOrEmpty(value))
            {
                if (filter == null)
                {
                    query.Filter.Add(new CreativFilterItem { Type = type, Value = value });
                }
                else
                {
                    filter.Value = value;
                }
            }
            else
            {
                if (filter != null) query.Filter.Remove(filter);
            }
        }

        internal void Search()
        {
            // Search is reachable without the command, so the condition is rechecked; when it
            // fails, or no view is selected, no begin or end notification is raised.
            if (!CanSearch() || SelectedView == null) return;
            provider.RaiseBeginSearch();
            Trace.TraceInformation("Creativ Search invoked - OM Service: '{0}'", provider.Properties.Uri);
            try
            {
                // A new client per search, disposed by the using block; the user and password go
                // in as the provider holds them, and CreativClient decrypts them for each call.
                using (var client = new CreativClient(SelectedView.Ident, provider.User, provider.Password, provider.Properties.Uri))
                {
                    // The proxy properties derive the Windows credential from the channel's
                    // current one; with the as-cast, a result that is not a NetworkCredential
                    // becomes null and is assigned as such.
                    var clientCredential =
                        provider.Properties.ProxyCredentials(
                            client.ChannelFactory.Credentials.Windows.ClientCredential) as System.Net.NetworkCredential;
                    client.ChannelFactory.Credentials.Windows.ClientCredential = clientCredential;
                    // The inner handler covers the service call and the conversion; the outer one
                    // covers failures while creating or configuring the client. Both report only
                    // the exception message.
                    try
                    {
                        var res = client.Search(query);
                        // Code 0 means success; any other code forwards the service's own state
                        // text as the error.
                        if (res.State.Code == CreativState.Ok)
                        {
                            Trace.TraceInformation("Creativ Search result is OK - convert to ContactList.");
                            provider.RaiseSearchResult(ConvertToContactList(res, provider.Properties.Debug));
                        }
                        else
                        {
                            Trace.TraceError("Creativ Search result is not OK - StateText is: '{0}'", res.State.Text);
                            provider.RaiseErrorResult(res.State.Text);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError("Creativ Search Exception occured - Message is: '{0}'", e.Message);
                        provider.RaiseErrorResult(e.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Creativ Search Exception occured - Message is: '{0}'", ex.Message);
                provider.RaiseErrorResult(ex.Message);
            }
            // Runs after both success and handled failure.
            provider.RaiseEndSearch();
        }

        public static List<ContactItem> ConvertToContactList(CreativTable searchResult, bool debug)
        {
            // With no rows an empty list is returned without loading the transform.
            if (!searchResult.Rows.Any())
                return new List<ContactItem>();

            var assembly = Assembly.GetExecutingAssembly();
            // The stylesheet is an embedded resource named after this class's namespace:
            // "AddressProvider.CreativAddressProvider.ViewModels.CreativProviderToContactList.xsl".
            var transformFile =
                XDocument.Load(assembly.GetManifestResourceStream(
                    typeof (SearchMaskViewModel).Namespace + ".CreativProviderToContactList.xsl"));

            var xslTransfrom = new XslCompiledTransform();
            xslTransfrom.SafeLoadWithEmbeddedImportFiles(transformFile.CreateReader());

            var memoryStream = new System.IO.MemoryStream();
            var utfEncoding = new UTF8Encoding();
            var writer = new XmlTextWriter(memoryStream, utfEncoding);

            // The whole table is serialized, including each row's one-row response XML, so both
            // the name/value cells and the original service data are in the transform's input.
            var originalResponse = XmlHelper.Serialize(searchResult);

            var xdoc = XDocument.Parse(originalResponse);
            // Only when the provider's Debug flag is set is the full result XML written to the
            // trace.
            if (debug)
            {
                var str = xdoc.ToString();
                Trace.TraceInformation("Creativ provider seach result (is logged because Debug is activated in address provider – please deactivate Debug in production):\n"+str);
            }
            XmlReader reader = xdoc.CreateReader();
            xslTransfrom.Transform(reader, writer);
            // Rewind so deserialization reads the transformed output from its start.
            memoryStream.Position = 0;
            // The transform output is deserialized non-strictly into a ContactList, and its
            // ContactItems are returned.
            var contactList = XmlHelper.DeserializeNotStrict<ContactList>(memoryStream);
            return contactList.ContactItems;
        }
    }
}
