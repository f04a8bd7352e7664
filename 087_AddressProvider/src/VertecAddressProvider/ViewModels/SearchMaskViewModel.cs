/*
 * Drives the Vertec search mask: the typed name is sent as an XML request to the configured Uri on
 * a background task, and the response is mapped into contacts. Search asks for a login first if no
 * user is stored, raises the provider's begin event and starts SearchRequest. SearchRequest fills
 * credentials and an optional token into the provider's RequestConfiguration, posts it, and
 * reports results or errors through the provider. The provider's begin and end events flip
 * canSearch. The finally block always raises the end event, so the flag is reset even after a
 * failure.
 */
using AddressProvider.VertecAddressProvider.Views;
using JalneTro.Controls;
using JalneTro.Controls.Prism;
using JalneTro.Core.DialogService;
using JalneTro.Core.Settings;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Converter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using AddressProvider.UserDefinedAddressProvider;
using JalneTro.Core.Helper;
using JalneTro.Core.Network;
using JalneTro.Shared;
using JalneTro.Shared.Helper;
using Category = Microsoft.Practices.Prism.Logging.Category;
using Priority = Microsoft.Practices.Prism.Logging.Priority;

namespace AddressProvider.VertecAddressProvider.ViewModels
{
    internal class SearchMaskViewModel : BaseModel
    {
        private readonly VertecAddressProvider provider;
        private readonly IDialogService dialogService;
        private readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// False between the provider's begin and end search events; the handlers set in the
        /// constructor keep it in step.
        /// </summary>
        private bool canSearch = true;


        public string Name
        {
            get => name;
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand SearchCommand { get; set; }

        #region Constructors
        public SearchMaskViewModel(VertecAddressProvider provider, IDialogService dialogService)
        {
            this.provider = provider;
            this.dialogService = dialogService;
            // The command must exist before Name is set, because the Name setter calls
            // SearchCommand.RaiseCanExecuteChanged and would throw on a null command.
            SearchCommand = new DelegateCommand(Search, CanSearch);
            // Starts as an empty string so CanSearch can call Name.Trim without a null check.
            Name = "";

            provider.EndSearchEvent += (o, args) => { canSearch = true; };
            provider.BeginSearchEvent += (o, args) => { canSearch = false; };
        }
        #endregion

        #region Private Methods
        public bool ResetVertecLogin()
        {
            var vertecLogin = new LoginDlgViewModel(dialogService)
            {
                User = JalneTroSettingsProvider<VertecAddressProviderSettings>.Settings.User
            };

            var result = dialogService.ShowDialog(vertecLogin, DialogHelper.GetActiveUiWindow());

            // A cancelled dialog or one closed without a result returns false and leaves the
            // stored settings unchanged.
            if (result == null || result == false)
                return false;

            JalneTroSettingsProvider<VertecAddressProviderSettings>.Settings.User = vertecLogin.User;
            // Only the protected form of the password is saved, and SearchRequest unprotects it
            // with the same CurrentUser scope before use. A null password is stored as a protected
            // empty string.
            JalneTroSettingsProvider<VertecAddressProviderSettings>.Settings.Password = Secure.ProtectString(vertecLogin.Password ?? "", DataProtectionScope.CurrentUser);
            JalneTroSettingsProvider<VertecAddressProviderSettings>.SaveSettings();

            return true;
        }

        private bool CanSearch()
        {
            // All four conditions must hold; a name of only spaces counts as empty after Trim.
            return canSearch && // false when search is in progress
                   provider.Mapping != null &&
                   provider.RequestConfiguration != null &&
                   Name.Trim().Length > 0;
        }

        private void Search()
        {
            // Checked again so a direct call during a running search, or with an empty name, does
            // nothing.
            if (!CanSearch())
                return;

            if (string.IsNullOrEmpty(JalneTroSettingsProvider<VertecAddressProviderSettings>.Settings.User))
            {
                // The search continues whether or not the dialog was confirmed, so a cancelled
                // login still sends a request with whatever credentials are stored.
                ResetVertecLogin();
            }
          
            // Raised on the calling thread before the task starts, so canSearch is already false
            // when a second click arrives.
            provider.RaiseBeginSearch();
            Task.Factory.StartNew(SearchRequest);
        }

        private void SearchRequest()
        {
            try
            {
                provider.Logger.Log("Start vertec search request", Category.Info, Priority.None);
                XDocument xDoc;

                using (var downloader = new WebDownload(provider.Properties.Timeout))
                {
                    var credentials = provider.Properties.ProxyCredentials(downloader.Credentials);
                    downloader.Proxy.Credentials = credentials;

                    var user = JalneTroSettingsProvider<VertecAddressProviderSettings>.Settings.User;
                    var password = JalneTroSettingsProvider<VertecAddressProviderSettings>.Settings.Password;

                    var name = provider.RequestConfiguration.XPathSelectElement("//Header/*/Name");
                    
                    // User, password and token are written into the provider's shared
                    // RequestConfiguration element, so they stay there for later searches until
                    // overwritten.
                    if (name != null && !string.IsNullOrEmpty(user))
                    {
                        name.Value = user;
                    }

                    var passwd = provider.RequestConfiguration.XPathSelectElement("//Header/*/Password");

                    if (passwd != null && password != null)
                    {
                        passwd.Value = Secure.UnprotectString(password, DataProtectionScope.CurrentUser);
                    }
                    //set token
                    var tokenEl = provider.RequestConfiguration.XPathSelectElement("//Header/*/Token");
                    if (tokenEl != null)
                    {

                        // The form body starts with an ampersand and carries both values
                        // URI-escaped; the stored password is unprotected again here for the auth
                        // call.
                        var postContent = new StringContent("&vertec_username=" + Uri.EscapeDataString(user ?? "") + "&password=" + Uri.EscapeDataString(Secure.UnprotectString(password, DataProtectionScope.CurrentUser) ?? ""));

                        // Builds the auth endpoint by replacing every /xml in the Uri, so a Uri
                        // ending in /xml ends in /auth/xml.
                        var authUri = provider.Properties.Uri.Replace("/xml","/auth/xml");

                        provider.Logger.Log("TokenElement found in RequestConfiguration - request token from " + authUri, Category.Info, Priority.None);

                        var result = AsyncHelpers.RunSync(() => _httpClient.PostAsync(authUri, postContent));

                        if (result.IsSuccessStatusCode)
                        {
                            provider.Logger.Log("Request token from " + authUri + " succeeded", Category.Info, Priority.None);
                            var jsonToken = AsyncHelpers.RunSync(() => result.Content.ReadAsStringAsync());

                            // The envelope later serves as a format string, so braces from the
                            // JSON token are doubled. Format turns them back into single braces: a
                            // token {"a":1} is stored as {{"a":1}} and sent as {"a":1}.
                            tokenEl.Value = jsonToken.Replace("{", "{{").Replace("}", "}}");
                        }
                        else
                        {
                            provider.RaiseErrorResults(Resource.ErrorInvalidLogin);
                            // This throws for the failed response. The catch block then logs it
                            // and raises the general error as well, and finally still ends the
                            // search.
                            result.EnsureSuccessStatusCode();
                        }
                    }

                    // The template's {0} receives the escaped name, for example "A&B" becomes
                    // "A&amp;B". Any other literal brace in the envelope must be doubled, or
                    // Format throws.
                    var data = string.Format(provider.RequestConfiguration.ToString(), System.Security.SecurityElement.Escape(Name));
                    var dataInBytes = Encoding.UTF8.GetBytes(data);

                    provider.Logger.Log("Send request to " + provider.Properties.Uri + ".", Category.Info, Priority.None);
                    var vertecResult = downloader.UploadData(provider.Properties.Uri, "POST", dataInBytes);

                    // The response is decoded as UTF-8 before parsing; invalid XML throws and ends
                    // up in the catch block.
                    xDoc = XDocument.Parse(Encoding.UTF8.GetString(vertecResult));
                }

                // Returning here raises no result event, but the finally block still raises the
                // end event.
                if (provider.Mapping == null)
                    return;

                var sendError = xDoc.XPathSelectElement("//Body/Fault");

                if (sendError != null)
                {
                    var message = sendError.ToString();
                    provider.Logger.Log($"Vertec search error: {message}", Category.Warn, Priority.None);

                    // The error kind is picked by a text search in the serialized Fault element; a
                    // fault that matches neither phrase gets the general message.
                    if (message.Contains("Authentication failure"))
                        provider.RaiseErrorResults(Resource.ErrorInvalidLogin);
                    else if (message.Contains("Error(s) in XML input"))
                        provider.RaiseErrorResults(Resource.ErrorInvalidRequest);
                    else
                        provider.RaiseErrorResults(Resource.SearchErrorNotKnown);

                    return;
                }

                var dict = new Dictionary<string, object>();
                // These extra values go to ContactMappingConverter.Convert together with the
                // mapping; Provider_Name is the class name VertecAddressProvider.
                dict.Add("Provider_ID", "Vertec");
                dict.Add("Provider_Name", nameof(VertecAddressProvider));

                var contactList = ContactMappingConverter.Convert(xDoc, provider.Mapping, dict);
                provider.RaiseSearchResults(contactList.ContactItems);
                provider.Logger.Log("Finish vertec search request", Category.Info, Priority.None);
            }
            catch (Exception ex)
            {
                // Every exception, including network errors, failed HTTP status and parse errors,
                // is logged with its message stack and shown as the general search error.
                provider.Logger.Log("Vertec search exception: " + ex.ToMessageStack(), Category.Exception, Priority.None);
                provider.RaiseErrorResults(Resource.SearchErrorNotKnown);
            }
            finally
            {
                // Runs on success, early return and failure alike, and re-enables searching
                // through the handler set in the constructor.
                provider.RaiseEndSearch();
            }
        }
        #endregion

        private string name;
    }
}
