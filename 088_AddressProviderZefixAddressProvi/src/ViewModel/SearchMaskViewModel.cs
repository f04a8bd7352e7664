/*
 * Searches a company register web service by name and turns each hit into a contact that the host
 * receives through the provider's events. The view model owns the search command, and the
 * provider's begin and end search events switch its canSearch flag. A search raises BeginSearch on
 * the calling thread and then runs the SOAP calls on a background task. That task sends one name
 * query, fetches full details for each returned company ID, and publishes every contact as soon as
 * it is built. Errors are reported through RaiseErrorResults, and EndSearch is raised on every
 * exit path.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using AddressProvider.ZefixAddressProvider.ZefixService;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using AddressProvider.ZefixAddressProvider.Properties;

namespace AddressProvider.ZefixAddressProvider.ViewModel
{
    class SearchMaskViewModel : BaseModel
    {
        private readonly ZefixAddressProvider provider;
        private string name;
        /// <summary>
        /// Cleared by the provider's BeginSearchEvent and set again by EndSearchEvent, so a running
        /// search keeps CanSearch false.
        /// </summary>
        private bool canSearch = true;

        public SearchMaskViewModel(ZefixAddressProvider provider)
        {
            this.provider = provider;
            SearchCommand = new DelegateCommand(Search, CanSearch);

            // Name starts as an empty string because CanSearch calls Name.Trim(), which needs a
            // non-null value.
            Name = "";

            provider.EndSearchEvent += delegate
            {
                canSearch = true;
            };
            provider.BeginSearchEvent += delegate
            {
               canSearch = false;
            };
        }

        #region Properties

        public string Name
        {
            get => name;
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
                // Re-evaluates the command's enabled state on each change. For example, "  " trims
                // to length 0 and disables searching.
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand SearchCommand { get; set; }

        #endregion

        #region Command Definitions

        private bool CanSearch()
        {
            return canSearch && Name.Trim().Length > 0;
        }

        private void Search()
        {
            // Execute can be invoked without the UI having checked CanExecute, so the guard is
            // repeated here.
            if (!CanSearch())
                return;

            // Raised before the task starts, so canSearch is already false while the background
            // request runs. SearchRequest's finally block raises the matching EndSearch.
            provider.RaiseBeginSearch();
            // SearchRequest runs on a pool thread, so every result, error and end event it raises
            // comes from that thread.
            Task.Factory.StartNew(SearchRequest);
        }

        private void SearchRequest()
        {
            try
            {
                // A configured provider Uri takes precedence; otherwise the default service URI
                // from settings is used.
                var uri = String.IsNullOrEmpty(provider.Properties.Uri)
                    ? Settings.Default.ZefixServiceUri
                    : provider.Properties.Uri;
                var binding = new System.ServiceModel.BasicHttpBinding();
                // An https address uses transport security. Any other scheme uses
                // TransportCredentialOnly. Both modes authenticate with HTTP Basic credentials.
                binding.Security.Mode = uri.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
                    ? System.ServiceModel.BasicHttpSecurityMode.Transport
                    : System.ServiceModel.BasicHttpSecurityMode.TransportCredentialOnly;
                binding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Basic;
                binding.MaxReceivedMessageSize = 1000000;

                var remote = new System.ServiceModel.EndpointAddress(uri);

                var command = new ZefixServicePortTypeClient(binding, remote);
                if (command.ClientCredentials != null)
                {
                    // The stored user name and password are encrypted; the unprotected key is
                    // disposed right after both are decrypted.
                    using (var unprotectedSymKey = KeyContainerEx.SymmetricKey.GetUnprotected())
                    {
                        command.ClientCredentials.UserName.UserName = Secure.DecryptSecretString(unprotectedSymKey, provider.ServiceUser);
                        command.ClientCredentials.UserName.Password = Secure.DecryptSecretString(unprotectedSymKey, provider.ServicePassword);
                    }
                }
                
                // Proxy credentials are derived from the channel's current Windows credential. The
                // "as" cast yields null when the result is not a NetworkCredential.
                var credential = provider.Properties.ProxyCredentials(command.ChannelFactory.Credentials.Windows.ClientCredential) as System.Net.NetworkCredential;
                command.ChannelFactory.Credentials.Windows.ClientCredential = credential;

                var queryResult = command.SearchByName(new searchByNameRequest { name = Name, active = true });
                // CheckForError returns null only when Item is a shortResponseResult, which makes
                // the cast below valid.
                var errorMessage = CheckForError(queryResult);
                
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    provider.RaiseErrorResults(errorMessage);
                    return;
                }

                var resultArray = new System.Collections.Generic.List<ContactItem>();

                var result = (shortResponseResult) queryResult.Item;
                if (result.companyInfo != null)
                {
                    foreach (var company in result.companyInfo)
                    {
                        // Each name hit costs one more request, which loads that company's full
                        // record by its chid.
                        var companyDetailsRequest = command.GetByCHidFull(new getByCHidRequestType { chid = company.chid });

                        // Hits whose detail response carries anything other than a full result are
                        // skipped silently.
                        if (!(companyDetailsRequest.Item is fullResponseTypeResult companyDetailsResult))
                            continue;

                        var companyInfo = System.Linq.Enumerable.First(companyDetailsResult.companyInfo);
                        if (companyInfo == null)
                            continue;

                        resultArray.Add(CreateContact(companyInfo));
                        // Each contact is published on its own as soon as it is built. The same
                        // list is reused and cleared, so every event carries exactly one item.
                        provider.RaiseSearchResults(resultArray);
                        resultArray.Clear();
                    }
                }

                return;
            }
            catch(Exception ex)
            {
                // Any failure, such as decryption, network or SOAP errors, is logged with its full
                // text and shown to the user only as the generic message.
                Trace.TraceError(ex.ToString(), Category.Exception, Priority.None);
                provider.RaiseErrorResults(Resource.SearchErrorNotKnown);
                return;
            }
            finally
            {
                // Runs after success, after an error return and after an exception, so the search
                // flag is restored in each case.
                provider.RaiseEndSearch();
            }
        }

        /// <summary>
        /// Maps the response to a user message. Returns null for success, and otherwise a message
        /// chosen from the first error code.
        /// </summary>
        private static string CheckForError(shortResponse searchResult)
        {
            if(searchResult.Item as shortResponseResult != null)
                return null;

            var errorMessage = Resource.SearchErrorNotKnown;

            if (searchResult.Item as errorsType != null && ((errorsType)searchResult.Item).error.Length > 0)
            {
                // For example, a first error with code "106" yields the too-short message, and
                // "105" or "107" yield the result-too-big message. Any other code, or an empty
                // error list, keeps the generic message.
                if ("106".Equals(((errorsType)searchResult.Item).error[0].code))
                    errorMessage = Resource.SearchErrorTermTooShort;
                else if("107".Equals(((errorsType)searchResult.Item).error[0].code) || "105".Equals(((errorsType)searchResult.Item).error[0].code))
                    errorMessage = Resource.SearchErrorResultTooBig;
            }

            return errorMessage;
        }

        /// <summary>
        /// Copies only non-empty fields into a new company contact, and records the register ID,
        /// dates and web link as provider data.
        /// </summary>
        private static ContactItem CreateContact(companyFullInfoType companyInfo)
        {
            var item = new ContactItem
            {
                Company = new Company(),
                AddressType = AddressTypEnum.CompanyData,
                ContactViewOptions = {
                    SalutationView = false
                }
            };

            if (!String.IsNullOrEmpty(companyInfo.name))
                item.Company.CompanyName.Lines.Add(companyInfo.name);

            if (companyInfo.translation != null && companyInfo.translation.Length > 0)
            {
                if (companyInfo.translation[0]?.Value != null && !String.IsNullOrEmpty(companyInfo.translation[0].Value))
                    item.Company.Supplement = companyInfo.translation[0].Value;
            }

            if (companyInfo.address != null)
            {
                if (!String.IsNullOrEmpty(companyInfo.address.addressInformation.street))
                {
                    // The house number is appended only when a street exists. For example,
                    // "Hauptstrasse" and "12" become "Hauptstrasse 12".
                    item.Company.Address.Street = companyInfo.address.addressInformation.street;

                    if(!String.IsNullOrEmpty(companyInfo.address.addressInformation.houseNumber))
                        item.Company.Address.Street += " " + companyInfo.address.addressInformation.houseNumber;
                }

                if (!String.IsNullOrEmpty(companyInfo.address.addressInformation.town))
                    item.Company.Address.City.Name = companyInfo.address.addressInformation.town;
                
                if(!String.IsNullOrEmpty(companyInfo.legalSeat))
                    item.ExtendentFields.Add(new ExtendentFieldItem
                    {
                        Key = "LegalSeat",
                        Value = companyInfo.legalSeat
                    });

                // The zip code sits in a choice list, not in a named property, so it is looked up
                // by element name.
                if (!String.IsNullOrEmpty(GetAddressItem(companyInfo.address.addressInformation, "swissZipCode")))
                    item.Company.Address.City.ZipCode = GetAddressItem(companyInfo.address.addressInformation, "swissZipCode");

                if (!String.IsNullOrEmpty(companyInfo.address.addressInformation.country))
                {
                    item.Company.Address.Country.Name = companyInfo.address.addressInformation.country;
                    // The same country value fills both the name and the short code.
                    item.Company.Address.Country.ShortCode = companyInfo.address.addressInformation.country;
                }
            }

            var addressProviderData = new AddressProviderData
            {
                Name = "zefix"
            };

            if (!String.IsNullOrEmpty(companyInfo.chid))
                addressProviderData.Id = companyInfo.chid;

            // Only the first publication's date is used as the update date.
            if(companyInfo.shabPub != null && companyInfo.shabPub.Length > 0)
            {
                addressProviderData.Updated = companyInfo.shabPub[0].shabDate;
            }

            addressProviderData.Published = companyInfo.radDate;

            if(!String.IsNullOrEmpty(companyInfo.webLink))
                addressProviderData.Links.Add(new Link
                {
                    Href = companyInfo.webLink,
                    Type = LinkTypeEnum.WebPage
                });

            item.AddressProviderData.Add(addressProviderData);

            return item;
        }

        /// <summary>
        /// ItemsElementName and Items are parallel arrays: the name at index i labels the value at
        /// index i. An empty string means not found, which callers treat as absent.
        /// </summary>
        private static string GetAddressItem(addressInformationType addressInformation, string itemName)
        {
            for (var i = 0; i < addressInformation.ItemsElementName.Length; i++)
            {
                if (addressInformation.ItemsElementName[i].ToString().Equals(itemName) &&
                    addressInformation.Items.Length >= i)
                {
                    return addressInformation.Items[i].ToString();
                }
            }

            return "";
        }

        #endregion
    }
}
