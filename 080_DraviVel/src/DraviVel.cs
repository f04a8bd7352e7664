/*
 * Provides address search that runs either through a remote HTTP address service or through a
 * locally imported IAddressProvider. Init reads the XML configuration and resolves the service
 * URL. It then picks the wrapped provider by id and decides whether the search configuration comes
 * from that provider directly or must be discovered from the service. IsAvailable pings the
 * service, caching the result for five seconds, and in discovery mode also fetches the
 * configuration; every configuration change passes through UpdateAddressConfiguration on the
 * dispatcher captured at construction. Search posts the query or calls the local provider, raising
 * begin, result or error, and end events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using JalneTro.Core;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Core.Settings;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;

namespace DraviVel
{
    /// <summary>
    /// MEF exports the class as IAddressSearchProvider with its Id as metadata; NonShared gives
    /// every import its own instance, so the view model and availability cache are per instance.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    // ReSharper disable once InconsistentNaming
    public class DraviVel : BaseAddressSearchProvider, IAddressSearchProvider, INotifyPropertyChanged
    {
        public const string ID = "E10A8313-A92D-4CB2-A12B-9AEB58F39207";
        /// <summary>
        /// Parses the same text as ID, so metadata Id and the Id property agree only while both
        /// strings stay identical.
        /// </summary>
        public static readonly Guid ModuleId = new Guid("E10A8313-A92D-4CB2-A12B-9AEB58F39207");
        public Guid Id => ModuleId;
        private const string ServiceUrlEnding = "/addressservice/api/v1/Address";
        /// <summary>
        /// Shared by all instances; clients are built with disposeHandler false so the handler
        /// outlives each client.
        /// </summary>
        private static readonly HttpClientHandler s_httpClientHandler = new HttpClientHandler();
        /// <summary>
        /// Sends the current Windows credentials; used when no bearer-token authenticator is
        /// active.
        /// </summary>
        private static readonly HttpClientHandler s_windowsHttpClientHandler = new HttpClientHandler { UseDefaultCredentials = true };

        /// <summary>
        /// Created with Search and CanSearch as callbacks and starts with the loading overlay and
        /// spinner shown.
        /// </summary>
        private GenericSearchMaskViewModel _viewModel;
        /// <summary>
        /// Captured on the constructing thread; UpdateAddressConfiguration marshals every
        /// view-model and Icon change onto it.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Null until IsAvailable first runs; holds the last result and when it was measured.
        /// </summary>
        private (bool isAvailable, DateTime lastValidation)? _cachedAvailability;
        /// <summary>
        /// The AddressProvider XML element as text, handed to the local provider or encrypted for
        /// discovery.
        /// </summary>
        private string _wrappedConfiguration;
        private string _wrappedProviderId;

        /// <summary>
        /// These `new` events hide the base events; because the class lists IAddressSearchProvider
        /// again, the interface maps to these, and only their handlers receive what Search raises.
        /// </summary>
        public new event SeachResultHandler SearchResultEvent;

        public new event ErrorResultHandler ErrorResultEvent;

        public new event EventHandler BeginSearchEvent;

        public new event EventHandler EndSearchEvent;

        public new event PropertyChangedEventHandler PropertyChanged;

        public DraviVel()
        {
            _viewModel = new GenericSearchMaskViewModel(this, Search, CanSearch) { OverlayMessage = Resources.LoadingAddressProvider, ShowOverlay = true, ShowSpinner = true, ShowOverlayMessage = true };
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Shows the loading text until a configuration with a title has been set.
        /// </summary>
        public string DisplayName => AddressSearchConfiguration?.Title ?? Resources.LoadingAddressProvider;

        /// <summary>
        /// In discovery mode searching needs a configuration. Otherwise the cached ping result
        /// decides, and before any check it is true only without a service URL; for example, an
        /// empty ServiceUrl with no cache gives true.
        /// </summary>
        private bool CanSearch()
        {
            if (DiscoverConfiguration)
            {
                return AddressSearchConfiguration != null;
            }
            return _cachedAvailability?.isAvailable ?? string.IsNullOrEmpty(ServiceUrl);
        }

        public XmlDocument AddressLayout => null;

        /// <summary>
        /// Each access builds a new view, but all views share the one view model.
        /// </summary>
        public Control SearchMask => new GenericSearchMaskView { DataContext = _viewModel };

        public string ServiceUrl { get; private set; }

        public IAddressProvider ProviderInstance { get; private set; }

        public bool DiscoverConfiguration { get; private set; }

        /// <summary>
        /// Blocks with Wait on each step. A GET on the bare service URL returns a JSON array of
        /// known providers, and the result is true only if the configured id is in it. Any
        /// exception, including a non-success status wrapped in AggregateException, shows the
        /// service-unavailable message and returns false.
        /// </summary>
        private bool PingService()
        {
            try
            {
                Task<HttpResponseMessage> serviceResponseTask = CreateHttpClient().GetAsync(GetServiceUrl(addDataSource: false));
                serviceResponseTask.Wait();
                HttpContent content = serviceResponseTask.Result.EnsureSuccessStatusCode().Content;
                Task<string> responseRead = content.ReadAsStringAsync();
                responseRead.Wait();
                // Discovery runs before the id check so a freshly discovered configuration
                // supplies the id; a null result from DoDiscovery keeps the previous
                // configuration.
                if (DiscoverConfiguration)
                {
                    Task<AddressSearchConfiguration> configurationTask = DoDiscovery(_wrappedConfiguration);
                    configurationTask.Wait();
                    if (configurationTask.Result != null)
                    {
                        UpdateAddressConfiguration(configurationTask.Result);
                    }
                }
                // Short-circuits without reading the list when there is no configuration; ids
                // compare lowercased, so "ABC" matches "abc".
                bool knowsAddressProviderId = AddressSearchConfiguration != null &&
                                              JsonConvert.DeserializeObject<AddressProviderInfo[]>(responseRead.Result)
                                                  .Any(id => id.Id.ToString().ToLowerInvariant() == AddressSearchConfiguration?.Id.ToLowerInvariant());

                // The overlay is hidden only on a match; otherwise it stays up showing the
                // not-available message.
                if (knowsAddressProviderId)
                {
                    _viewModel.ShowSpinner = false;
                    _viewModel.ShowOverlay = false;
                }
                else
                {
                    _viewModel.ShowSpinner = false;
                    _viewModel.OverlayMessage = Resources.AddressProviderNotAvailable;
                    Trace.TraceWarning($"Ping or Discovery of Address Provider {_wrappedProviderId} on {ServiceUrl} returned no result. Is the address provider installed on the service?");
                }
                
                return knowsAddressProviderId;
            }
            catch (Exception exception)
            {
                _viewModel.ShowSpinner = false;
                _viewModel.OverlayMessage = Resources.AddressProviderServiceNotAvailable;
                Trace.TraceError($"Ping or Discovery of Address Provider {_wrappedProviderId} on {ServiceUrl} failed with {exception.GetType().Name}: {exception.ToMessageStack()}.");
                return false;
            }
        }

        /// <summary>
        /// Appends "/method" and then "/{data source id}"; for example, method "Configuration" with
        /// the default flag gives ServiceUrl + "/Configuration/" + the data source id. The id is
        /// fetched even when it is not appended.
        /// </summary>
        private string GetServiceUrl(string method = null, bool addDataSource = true)
        {
            Guid dataSourceId = ConnectivityManager.GetCurrentExactDatasourceIdEvenForPrimaryDataSource();
            string serviceUrl = ServiceUrl;
            if (method != null)
            {
                serviceUrl = serviceUrl + $"/{method}";
            }

            if (addDataSource)
            {
                serviceUrl = serviceUrl + $"/{dataSourceId}";
            }
            return serviceUrl;
        }

        private HttpClient CreateHttpClient()
        {
            if (ConnectivityManager.UsedAuthenticator != Authenticator.None)
            {
                HttpClient client = new HttpClient(s_httpClientHandler, false);
                EnhanceWithBearerToken(client);
                return client;
            }
            return new HttpClient(s_windowsHttpClientHandler, false);
        }

        /// <summary>
        /// Renews the token when ShouldRenewAccessToken says so, via client credentials or silent
        /// OIDC refresh; any other authenticator throws ArgumentException, which every caller
        /// catches inside its own try block.
        /// </summary>
        private void EnhanceWithBearerToken(HttpClient client)
        {
            IdentityServerAuthenticatorResult loginResult = ConnectivityManager.IdentityServerLoginInfo;
            string accessToken;
            if (loginResult.ShouldRenewAccessToken())
            {
                switch (ConnectivityManager.UsedAuthenticator)
                {
                    case Authenticator.ClientCredentials:
                        accessToken = ConnectivityManager.OidcTokenRefreshWithClientCredentialFlow(true).AccessToken;
                        break;
                    case Authenticator.Oidc:
                        accessToken = ConnectivityManager.OidcTokenSilentRefresh(loginResult.RefreshToken, loginResult.Claims, true).AccessToken;
                        break;
                    default:
                        throw new ArgumentException($"Unkown Authenticator '{ConnectivityManager.UsedAuthenticator}' used for Oidc/AccessToken handling.");
                }
            }
            else
            {
                accessToken = loginResult.AccessToken;
            }
            // Clearing first leaves Authorization as the only default header set here.
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        /// <summary>
        /// Results are reused for five seconds: a check at t=0 s answers calls up to t=4.99 s from
        /// the cache, and a call at t=5 s checks again.
        /// </summary>
        public override bool IsAvailable
        {
            get
            {
                DateTime now = DateTime.Now;
                // With no cache the reference time is DateTime.MinValue, so the gap is huge and a
                // fresh check always runs.
                if ((now - (_cachedAvailability?.lastValidation ?? DateTime.MinValue)).TotalSeconds < 5)
                {
                    return _cachedAvailability.Value.isAvailable;
                }
                bool isAvailable;
                if (!DiscoverConfiguration && string.IsNullOrEmpty(ServiceUrl))
                {
                    // configuration is specified - no need for a service...
                    isAvailable = true;
                }
                else
                {
                    isAvailable = PingService();
                }

                // Timestamped after PingService returns, so a slow ping does not shorten the cache
                // window.
                _cachedAvailability = (isAvailable, lastValidation: DateTime.Now);
                return isAvailable;
            }
        }

        public AddressSearchConfiguration AddressSearchConfiguration { get; private set; }

        /// <summary>
        /// async void, so callers cannot await it and every failure must end in ErrorResultEvent.
        /// Without a configuration it returns before raising any event.
        /// </summary>
        private async void Search()
        {
            if (AddressSearchConfiguration == null)
            {
                return;
            }
            BeginSearchEvent?.Invoke(this, EventArgs.Empty);
            try
            {
                // A configured service URL sends the search to the service; otherwise the local
                // provider searches with the symmetric key.
                if (!string.IsNullOrEmpty(ServiceUrl))
                {
                    // Posts to ServiceUrl/{data source id}; the JSON body is the same query the
                    // local path uses.
                    HttpResponseMessage response = await CreateHttpClient().PostAsync(GetServiceUrl(addDataSource: true), GetSearchContent());
                    AddressSearchResult searchResult = JsonConvert.DeserializeObject<AddressSearchResult>(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
                    if (searchResult.Success)
                    {
                        SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(searchResult.Contacts.ToList(), Properties.DetailsColumnMapping));
                        return;
                    }
                    // An empty service error message falls back to the generic resource text; the
                    // throw lands in the catch below, which reports exception.Message.
                    throw new Exception(string.IsNullOrEmpty(searchResult.ErrorMessage) ? Resources.AddressProviderUnexpectedError : searchResult.ErrorMessage);
                }
                else
                {
                    AddressSearchResult result = await ProviderInstance.SearchAsync(KeyContainerEx.SymmetricKey, GetSearchQuery());
                    if (result.Success)
                    {
                        SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(result.Contacts.ToList(), Properties.DetailsColumnMapping));
                        return;
                    }
                    throw new Exception(result.ErrorMessage);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError($"Search error for DraviVel occurred: {exception.ToMessageStack()}@{exception.ToFullStackTrace()}");
                ErrorResultEvent?.Invoke(this, new ErrorResultArgs { Text = exception.Message });
            }
            finally
            {
                // Runs even after the early returns in the try block, so each search that raised
                // BeginSearchEvent also raises EndSearchEvent.
                EndSearchEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        private HttpContent GetSearchContent()
        {
            return new StringContent(JsonConvert.SerializeObject(GetSearchQuery()), System.Text.Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Wraps the encrypted configuration together with the current UI language id.
        /// </summary>
        private HttpContent GetConfigurationQueryContent(EncryptedString config)
        {
            return new StringContent(JsonConvert.SerializeObject(new AddressSearchConfigurationQuery
            {
                Config = config,
                UiLcid = JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId
            }), System.Text.Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Maps each search parameter name to its value text, with null becoming ""; for example,
        /// City = null is sent as "City": "". Duplicate names make ToDictionary throw, which Search
        /// reports as an error.
        /// </summary>
        private AddressSearchQuery GetSearchQuery()
        {
            return new AddressSearchQuery { Configuration = AddressSearchConfiguration.Config, Id = AddressSearchConfiguration.Id, QueryValues = _viewModel.SearchParameters.ToDictionary(s => s.Name, s => s.Value?.ToString() ?? "") };
        }

        /// <summary>
        /// Order matters: the service URL is set before the provider lookup, and the wrapped id and
        /// configuration text are set before any configuration is fetched. Discovery is used when
        /// no imported provider matches the id case-insensitively or when EnforceDiscovery is set.
        /// </summary>
        public override void Init(XElement configuration)
        {
            base.Init(configuration);
            string serviceUrl = GetAttributeValue<string>(configuration, nameof(ServiceUrl));
            // An absent or empty ServiceUrl attribute both fall back to the URL derived from the
            // application configuration.
            ServiceUrl = string.IsNullOrEmpty(serviceUrl) ? GetServiceUrlFromAppConfig() : serviceUrl;
            
            ProviderRetriever providerRetrieverHelper = new ProviderRetriever();
            // Has MEF fill ProviderRetriever.Providers from the composition service registered
            // with the service locator.
            AttributedModelServices.SatisfyImportsOnce(ServiceLocator.Current.GetInstance<ICompositionService>(), providerRetrieverHelper);

            XElement addressProviderConfig = GetConfigurationXElement(configuration, "AddressProvider");
            _wrappedProviderId = GetAttributeValue<string>(addressProviderConfig, "id");
            ProviderInstance = providerRetrieverHelper.Providers.FirstOrDefault(p => p.Metadata.Id.ToLowerInvariant() == _wrappedProviderId.ToLowerInvariant())?.Value;
            DiscoverConfiguration = ProviderInstance == null || GetAttributeValue<bool>(configuration, "EnforceDiscovery");
            _wrappedConfiguration = addressProviderConfig.ToString();
            if (!DiscoverConfiguration)
            {
                // The local provider builds its search configuration in the current UI culture.
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(JalneTroSettingsProvider<JalneTroSettings>.Settings.CurrentUiLanguageId);
                AddressSearchConfiguration searchConfiguration = ProviderInstance.GetSearchConfiguration(KeyContainerEx.SymmetricKey, _wrappedConfiguration, cultureInfo);
                // Overwritten with the wrapped provider id so that PingService compares against
                // the id from the XML.
                searchConfiguration.Id = _wrappedProviderId;
                UpdateAddressConfiguration(searchConfiguration);
            }
        }

        private string GetServiceUrlFromAppConfig()
        {
            // watch out! there might be a mix up with just https or http configured!
            // e.g. the app.config has https configured but the used WebAP does only offer an http endpoint.
            string jalneTroServiceUrl = JalneTroEnvironment.ConfigValueForServiceUrl.ToLowerInvariant().Replace("/jalnetroservice.svc", string.Empty);
            // The URL is lowercased, "/jalnetroservice.svc" is dropped, then the last path segment
            // is cut. "…/app/ws/jalnetroservice.svc" gives "…/app/addressservice/api/v1/Address". A
            // value with no '/' left makes Remove throw ArgumentOutOfRangeException.
            return jalneTroServiceUrl.Remove(jalneTroServiceUrl.LastIndexOf('/')) + ServiceUrlEnding;
        }

        /// <summary>
        /// Encrypts the configuration XML with the symmetric key, whose unprotected copy lives only
        /// inside the using block. It then posts the result to ServiceUrl/Configuration/{data
        /// source id}. Encryption runs outside the try, so its exceptions reach PingService's
        /// catch; request or parse failures are logged and return null.
        /// </summary>
        private async Task<AddressSearchConfiguration> DoDiscovery(string configuration)
        {
            EncryptedString config;
            using (PinnedArray symmetricKey = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                config = Secure.EncryptSecretString(symmetricKey, configuration);
            }

            try
            {
                HttpClient client = CreateHttpClient();
                HttpContent content = GetConfigurationQueryContent(config);
                // ConfigureAwait(false) keeps the continuations off the caller's synchronization
                // context, which PingService blocks on with Wait.
                HttpResponseMessage response = await client.PostAsync(GetServiceUrl("Configuration"), content).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<AddressSearchConfiguration>(await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            catch (Exception exception)
            {
                Trace.TraceError("DraviVel - Discovery failed with Exception: " + exception.ToMessageStack());
                return null;
            }
        }

        /// <summary>
        /// Lazy exports defer creating each provider until its Value is read, which happens only
        /// for the one whose id matches.
        /// </summary>
        protected class ProviderRetriever
        {
            [ImportMany(RequiredCreationPolicy = CreationPolicy.NonShared)]
            public IEnumerable<Lazy<IAddressProvider, IAddressProviderMetaData>> Providers { get; set; }
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the caller waits for the UI update and receives its
        /// exceptions, such as a FormatException from an invalid base64 icon.
        /// </summary>
        private void UpdateAddressConfiguration(AddressSearchConfiguration config)
        {
            _uiDispatcher.Invoke(() =>
            {
                AddressSearchConfiguration = config;
                _viewModel.SearchParameters = AddressSearchConfiguration.SearchParameters;
                // An empty icon keeps the previous Icon; the PropertyChanged for Icon is still
                // raised.
                if (!string.IsNullOrWhiteSpace(AddressSearchConfiguration.Icon))
                {
                    byte[] imageData = Convert.FromBase64String(AddressSearchConfiguration.Icon);
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = new MemoryStream(imageData);
                    image.EndInit();
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it.
                    image.Freeze();
                    Icon = image;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Icon)));
                _viewModel.Title = DisplayName;
            });
        }
    }
}
