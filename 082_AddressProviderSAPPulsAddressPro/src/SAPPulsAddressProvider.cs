/*
 * Searches a remote SOAP person service for address contacts and converts the hits into contact
 * items for the host's search mask. Init fills default search fields, loads the contact mapping
 * and reads the connection settings. IsAvailable asks the service for a token, and every later
 * search sends it. Token is only set by that check, so a search made before it sends a null token.
 * Search starts DoSearch on a background task, which reports back only through the begin,
 * result-or-error and end events. GetClient decrypts the connection values each time it builds a
 * client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using AddressProvider.SAPPulsAddressProvider.SAPPulsService;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;
using SeachResultHandler = JalneTro.Core.Interfaces.SeachResultHandler;

namespace AddressProvider.SAPPulsAddressProvider {
    /// <summary>
    /// NonShared creation gives every import its own instance, so Token, the view model and the
    /// configuration are not shared between consumers.
    /// </summary>
    [Export(typeof (IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SAPPulsAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider {
        internal const string ID = "6A3354D7-6423-48C0-A3F0-F636E606196D";
        private readonly GenericSearchMaskViewModel viewModel;

        public SAPPulsAddressProvider() {
            // The view model receives Search and CanSearch as callbacks, so the mask's search
            // action is started and enabled through this provider.
            viewModel = new GenericSearchMaskViewModel(this, Search, CanSearch);
            DisplayName = Resource.DisplayName;
        }

        [Import]
        internal ILoggerFacade Logger { get; set; }

        internal string Uri => Properties.Uri;
        internal string UserName { get; private set; }
        internal string Password { get; private set; }
        internal string WindowsUser { get; private set; }
        internal XElement Mapping { get; private set; }
        public Guid Id => new Guid(ID);
        /// <summary>
        /// Each read builds a new view, but all of them bind the same view model, so entered values
        /// carry over.
        /// </summary>
        public Control SearchMask => new GenericSearchMaskView {DataContext = viewModel};
        public string DisplayName { get; private set; }
        int IAddressSearchProvider.Order => base.Order;
        bool IAddressSearchProvider.IsActive => base.IsActive;
        public string Token { get; private set; }

        List<string> IAddressSearchProvider.VisibilityWhiteList => base.VisibilityWhiteList;
        BitmapSource IAddressSearchProvider.Icon => base.Icon;

        public event SeachResultHandler SearchResultEvent;
        public event ErrorResultHandler ErrorResultEvent;
        public event EventHandler BeginSearchEvent;
        public event EventHandler EndSearchEvent;

        public XmlDocument AddressLayout => null;

        /// <summary>
        /// Every read makes a network call through CheckServiceAvailability and replaces Token.
        /// </summary>
        public override bool IsAvailable => CheckServiceAvailability();

        public override void Init(XElement configuration) {
            base.Init(configuration);

            // The defaults are only added when the configuration supplied no search parameters; a
            // configured list is used as it stands instead of all seven.
            if (!Properties.SearchParameters.Any()) {
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_PERNR",
                    Label = Resource.LabelPersonalNr,
                    Type = "String",
                    Length = 100,
                    Sort = 1
                });
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_VORNA",
                    Label = Resource.LabelName,
                    Type = "String",
                    Length = 100,
                    Sort = 2
                });
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_NACHN",
                    Label = "",
                    Type = "String",
                    Length = 100,
                    Sort = 2,
                    Width = 90
                });
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_STRAS",
                    Label = Resource.LabelStreet,
                    Type = "String",
                    Length = 100,
                    Sort = 3
                });
                // Length 6 is the only limit that differs from the 100 given to the other fields.
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_PSTLZ",
                    Label = Resource.LabelLocation,
                    Type = "String",
                    Length = 6,
                    Sort = 4
                });
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_ORT01",
                    Label = "",
                    Type = "String",
                    Length = 100,
                    Width = 130,
                    Sort = 4
                });
                Properties.SearchParameters.Add(new SearchParameter {
                    Name = "IV_NAHVN",
                    Label = Resource.LabelSVNr,
                    Type = "String",
                    Length = 100,
                    Sort = 5
                });
            }

            // GetSearchTerm reads viewModel.SearchParameters while CanSearch reads
            // Properties.SearchParameters; this assignment makes both refer to the same list.
            viewModel.SearchParameters = Properties.SearchParameters;
            // A ContactMapping element in the configuration wins; otherwise the embedded default
            // mapping is parsed, so Mapping is non-null after Init unless parsing throws.
            Mapping = configuration.XPathSelectElement("ContactMapping");
            if (Mapping == null) {
                Mapping = XElement.Parse(GetConfigurationFromResource(
                    "AddressProvider.SAPPulsAddressProvider.Configuration.default_contact_mapping.xml",
                    false));
            }

            // These values are kept as configured; GetClient passes them, together with Uri,
            // through DecryptSecretString.
            UserName = GetConfigurationValue(configuration, "UserName", string.Empty);
            Password = GetConfigurationValue(configuration, "Password", string.Empty);
            DisplayName = GetConfigurationValue(configuration, "Title", Resource.DisplayName);
            // Defaults to the operating-system user name; this is the name sent to getToken.
            WindowsUser = GetConfigurationValue(configuration, "WindowsUser", Environment.UserName);
            // An icon already set by base.Init is kept; only when none is set is the embedded
            // image converted.
            Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf(Resource.icon_sap);
        }

        internal void RaiseBeginSearch() {
            if (BeginSearchEvent != null) BeginSearchEvent(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch() {
            if (EndSearchEvent != null) EndSearchEvent(this, EventArgs.Empty);
        }

        internal void RaiseSearchResult(List<ContactItem> items) {
            if (SearchResultEvent != null) {
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
            }
        }

        internal void RaiseErrorResult(string message) {
            if (ErrorResultEvent != null) ErrorResultEvent(this, ErrorResultArgs.NewArgs(message));
        }

        /// <summary>
        /// True when at least one parameter has a name and a non-null Value, so an empty string
        /// still counts. Example: every Value null gives false and Search returns at once.
        /// </summary>
        internal bool CanSearch() {
            return Properties.SearchParameters.Any(x => x.Value != null && !string.IsNullOrEmpty(x.Name));
        }

        /// <summary>
        /// Returns without waiting for the task, so callers learn the outcome only from the events.
        /// </summary>
        internal void Search() {
            if (!CanSearch()) return;

            RaiseBeginSearch();
            var task = Task.Factory.StartNew(DoSearch);
        }

        internal void DoSearch() {
            try {
                using (var client = GetClient()) {
                    _WELVANEX_HEHR_IF_ONEOFFIX_S[] result;
                    try {
                        // Terms are looked up by name; IV_CHECK_OE and IV_LAND1 are not among the
                        // defaults, so they stay null unless configured. Token is null when the
                        // availability check never got one.
                        result = client.searchPerson(
                            GetSearchTerm("IV_CHECK_OE"),
                            GetSearchTerm("IV_LAND1"),
                            GetSearchTerm("IV_NACHN"),
                            GetSearchTerm("IV_NAHVN"),
                            GetSearchTerm("IV_ORT01"),
                            GetSearchTerm("IV_PERNR"),
                            GetSearchTerm("IV_PSTLZ"),
                            GetSearchTerm("IV_STRAS"),
                            Token,
                            GetSearchTerm("IV_VORNA"));
                    } catch (FaultException<_WELVANEX_HEHR_IF_ONEOFFIX_SEARCHException> ex) {
                        // A fault declared by the service is logged with its detail and ends the
                        // search as an error; the finally block still raises the end event.
                        Logger.Log($"SAP Puls Addressprovider soap exception: {ex.Detail}",
                            Category.Warn,
                            Priority.Medium);
                        RaiseErrorResult(Resource.SearchErrorNotKnown);
                        return;
                    }

                    // A null result is logged as 0 entries and converted to an empty list, so
                    // handlers get an empty result rather than an error.
                    Logger.Log($"SAP Puls search successful ({result?.Length ?? 0} entries found)", Category.Info,
                        Priority.Medium);

                    RaiseSearchResult(ConvertToContactList(result));
                }
            } catch (Exception ex) {
                // Any other failure, including building the client, decrypting its settings or the
                // transport, is logged and reported with the same generic message.
                Logger.Log($"SAP Puls search exception: {ex}", Category.Exception, Priority.Medium);
                RaiseErrorResult(Resource.SearchErrorNotKnown);
            } finally {
                // Runs on every path, so each search that raised the begin event also raises
                // exactly one end event.
                RaiseEndSearch();
            }
        }

        /// <summary>
        /// The symmetric key is unprotected only while the three values are decrypted and is
        /// disposed afterwards; the caller owns the returned client and disposes it in a using
        /// block.
        /// </summary>
        private SAPPulsClient GetClient() {
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected()) {
                return new SAPPulsClient(
                    Secure.DecryptSecretString(key, Uri),
                    Secure.DecryptSecretString(key, UserName),
                    Secure.DecryptSecretString(key, Password));
            }
        }

        /// <summary>
        /// The result array is serialized to XML and then mapped through Mapping by
        /// ContactMappingConverter, with fixed provider id and name values passed in as well.
        /// </summary>
        private List<ContactItem> ConvertToContactList(_WELVANEX_HEHR_IF_ONEOFFIX_S[] result) {
            if (result == null) return new List<ContactItem>();

            try {
                var xResult = XDocument.Parse(XmlHelper.Serialize(result));
                Debug(Logger, "SAPPulsAddressProvider webservice result xml: {0}", xResult);

                var additionalValues = new Dictionary<string, object> {
                    {"Provider_ID", "SAP_PULS"},
                    {"Provider_Name", "SAP Puls"}
                };

                return ContactMappingConverter.Convert(xResult, Mapping, additionalValues)
                    .ContactItems;
            } catch (Exception ex) {
                Logger.Log($"SAPPulsAddressProvider error transforming result: {ex}", Category.Exception,
                    Priority.Medium);
                return new List<ContactItem>();
            }
        }

        /// <summary>
        /// Returns Properties.Debug without contacting the service when the configuration is bad;
        /// otherwise fetches a token. The result is true when Debug is set or a token came back.
        /// Example: Debug false and getToken faults, so Token is null and the result is false.
        /// </summary>
        private bool CheckServiceAvailability() {
            try {
                // RelativeOrAbsolute also accepts relative strings, so only malformed text fails
                // here.
                if (!System.Uri.IsWellFormedUriString(Uri, UriKind.RelativeOrAbsolute) || Mapping == null) {
                    Logger.Log("SAPPulsAddressProvider: Bad configuration values", Category.Info, Priority.Medium);
                    return Properties.Debug;
                }

                using (var client = GetClient()) {
                    try {
                        Logger.Log($"SAPPulsAddressProvider getting authorisation token for user {WindowsUser}", Category.Info, Priority.Medium);
                        Token = client.getToken(WindowsUser);
                    } catch (FaultException<_WELVANEX_HEHR_IF_ONEOFFIX_GETTOKEException>) {
                        // A declared fault is treated like any other failure: no token, so access
                        // is reported as denied.
                        Token = null;
                    }
                }
            } catch (Exception ex) {
                Logger.Log($"SAPPulsAddressProvider error: {ex}", Category.Warn, Priority.Medium);
                Token = null;
            }

            Logger.Log($"SAPPulsAddressProvider ({Uri}): Access {(!string.IsNullOrEmpty(Token) ? "granted" : "denied")} for user {WindowsUser}",
                Category.Info, Priority.Medium);

            return Properties.Debug || !string.IsNullOrEmpty(Token);
        }

        /// <summary>
        /// The name match is exact and case-sensitive; a missing parameter or a null Value yields
        /// null, and any other Value is sent as its ToString text.
        /// </summary>
        private string GetSearchTerm(string inputName) {
            var item = viewModel.SearchParameters.FirstOrDefault(x => x.Name == inputName);
            return item?.Value?.ToString();
        }
    }
}
