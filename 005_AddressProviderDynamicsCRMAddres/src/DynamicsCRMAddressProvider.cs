/*
 * Address-search provider, exported through MEF, that queries the Dynamics CRM Web API for
 * contacts. Init must run first: it sets Mapping, FetchXmlQuery and WebApiClient, which
 * IsAvailable and the search use. Search checks the parameters, raises BeginSearch and starts
 * DoSearch on a background task. DoSearch builds either an OData filter URI or a FetchXML URI with
 * placeholders filled in, then fetches JSON through WebApiClient. It turns each JSON object into
 * XML and maps that into ContactItems through Mapping. It raises a result or error event, then
 * EndSearch whether the search worked or failed.
 */
using Microsoft.Practices.Prism.Logging;
using Newtonsoft.Json.Linq;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Shared;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using static AddressProvider.DynamicsCRMAddressProvider.WebApiClient;

namespace AddressProvider.DynamicsCRMAddressProvider
{
    /// <summary>
    /// NonShared makes MEF create a separate provider instance for each import, each with its own
    /// view model and WebApiClient.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DynamicsCRMAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        #region ID, Logger and DefaultDisplayName
        internal const string ID = "121CE113-143E-4125-980A-20B6341F9FC9";
        /// <summary>
        /// Hides the base Id and parses the ID constant into a new Guid on every read.
        /// </summary>
        public new Guid Id => new Guid(ID);
        [Import]
        internal ILoggerFacade Logger { get; set; }
        private readonly string DefaultDisplayName = "Dynamics CRM Address Provider";
        #endregion
        #region Properties
        /// <summary>
        /// The view model gets Search and CanSearch as delegates, so the search mask starts
        /// searches and enables its button through this class.
        /// </summary>
        public DynamicsCRMAddressProvider()
        {
            viewModel = new GenericSearchMaskViewModel(this, Search, CanSearch);
            DisplayName = DefaultDisplayName;
        }

        private WebApiClient WebApiClient { get; set; }
        private readonly GenericSearchMaskViewModel viewModel;
        /// <summary>
        /// Every read creates a new view, but each view binds to the same viewModel instance.
        /// </summary>
        public Control SearchMask => new GenericSearchMaskView() { DataContext = viewModel };
        public string DisplayName { get; private set; }
        public string FetchXmlQuery { get; private set; }
        /// <summary>
        /// Blocks the caller until a test request to Properties.Uri finishes, so every read makes a
        /// network call.
        /// </summary>
        public override bool IsAvailable => AsyncHelpers.RunSync(() => CheckWebApiAvailabilityAsync());
        public event SeachResultHandler SearchResultEvent;
        public event ErrorResultHandler ErrorResultEvent;
        public event EventHandler BeginSearchEvent;
        public event EventHandler EndSearchEvent;

        internal XElement Mapping { get; private set; }

        /// <summary>
        /// These explicit interface members just forward to the base class values.
        /// </summary>
        int IAddressSearchProvider.Order => Order;
        bool IAddressSearchProvider.IsActive => IsActive;
        List<string> IAddressSearchProvider.VisibilityWhiteList => VisibilityWhiteList;
        BitmapSource IAddressSearchProvider.Icon => Icon;
        #endregion

        #region Event Notification
        internal void RaiseBeginSearch()
        {
            if (BeginSearchEvent != null)
                BeginSearchEvent(this, EventArgs.Empty);
        }

        internal void RaiseError(string text)
        {
            if (ErrorResultEvent != null)
                ErrorResultEvent(this, new ErrorResultArgs() { Text = text });
        }

        internal void RaiseEndSearch()
        {
            if (EndSearchEvent != null)
                EndSearchEvent(this, EventArgs.Empty);
        }

        internal void RaiseSearchResult(List<ContactItem> items)
        {
            // Passes the configured details-column mapping along with the items so subscribers can
            // lay out the result.
            if (SearchResultEvent != null)
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }
        #endregion

        /// <summary>
        /// Hides the base AddressLayout and always returns null.
        /// </summary>
        public new XmlDocument AddressLayout { get { return null; } }

        /// <summary>
        /// Initializes the webApiClient and sets the parameters (e.g. search parameters) set in the
        /// configuration file.
        /// </summary>
        /// <param name="configuration"></param>
        public override void Init(XElement configuration)
        {
            // Initializes all the common parameters, e.g. timeout, maxresult, details mapping, search mask parameters
            base.Init(configuration);

            // Sets the search parameters
            viewModel.SearchParameters = Properties.SearchParameters;

            // Init requires a ContactMapping element. Each ContactElement name without surrounding
            // quotes is run through XmlConvert.EncodeName. This matches the encoding
            // ConvertToContactList applies to JSON property names, so a name such as "first name"
            // becomes "first_x0020_name" on both sides. Quoted names are kept as they are.
            Mapping = configuration.XPathSelectElement("ContactMapping");
            foreach(var xe in Mapping.XPathSelectElements("ContactElement"))
            {
                var name = xe.Value;
                xe.Value = name.StartsWith("\"") && name.EndsWith("\"") ? name : XmlConvert.EncodeName(name);
            }

            Debug(Logger, "DynamicsCRMAddressProvider – Debug Message: Mapping after transformation of all names:\r\n{0}", Mapping.ToString(SaveOptions.DisableFormatting));

            DisplayName = GetConfigurationValue(configuration, "Title", DefaultDisplayName);

            // A missing FetchXmlQuery stays null, and DoSearch then falls back to the simple
            // filter mode.
            FetchXmlQuery = GetConfigurationValue<string>(configuration, "FetchXmlQuery", null);

            // Built last, so it receives the timeout already parsed by base.Init and a debug
            // delegate that logs through this provider.
            WebApiClient = new WebApiClient(configuration, Properties.Timeout, GetDebugAction());
        }

        /// <summary>
        /// Returns false when the check throws, after logging the exception, as well as when the
        /// server reports failure.
        /// </summary>
        private async Task<bool> CheckWebApiAvailabilityAsync()
        {
            bool? isConnectionPossible = null;
            try
            {
                isConnectionPossible = await WebApiClient.IsConnectionPossibleAsync(Properties.Uri);
            }
            catch (System.Exception exc)
            {
                Logger.Log("DynamicsCRMAddressProvider exception: Error trying to get result of web service: " + exc, Category.Exception, Priority.Medium);
            }
            return isConnectionPossible ?? false;
        }

        #region Search Logic
        internal bool CanSearch()
        {
            // True when at least one parameter has a name and a non-null value. The value may be
            // of any type, not only a string.
            return Properties.SearchParameters.Any(x => x.Value != null && !string.IsNullOrEmpty(x.Name));
        }

        internal void Search()
        {
            if (!CanSearch())
                return;

            RaiseBeginSearch();

            // Search returns at once. DoSearch and all the events it raises run on a thread-pool
            // thread, not the UI thread.
            Task.Factory.StartNew(DoSearch);
        }

        internal void DoSearch()
        {
            try
            {
                // mode 1: Only apply filter
                string myUri;
                // mode 2: Apply fetchxml and insert the search parameters into its placeholders {}
                if (string.IsNullOrEmpty(FetchXmlQuery))
                {
                    myUri = GenerateSimpleFilter();
                }
                else
                {
                    myUri = GenerateFetchXmlQuery();
                }

                // run as async - so we can use await and do not need an ui thread.
                var getContactsAsyncTask = WebApiClient.GetContactsAsync(myUri);

                // Since the event handler for the error result directly accesses a ui element (thus, requires an ui thread)
                // there is an error when calling GetContacts synchronously. Since we do not have an ui thread, using
                // the begininvoke method (within the event handler method) also does not work.
                // Thus, we need a special run sync logic which runs the blocking thread not on the main ui thread but
                // on a child process and attaches a message loop to the blocking thread. I.e. it implements an own message loop and can
                // then invoke an dispatcher task on the ui thread (no variables are multithreaded accessed).
                var resultContacts = AsyncHelpers.RunSyncWithMessageLoop(() => getContactsAsyncTask);

                // Also applies Mapping, so the contacts come out with the configured field names.
                var contactList = ConvertToContactList(resultContacts);

                Debug(Logger, "DynamicsCRMAddressProvider – Debug Message: Contacts:\r\n{0}", string.Join(Environment.NewLine, contactList.ContactItems.Select(cont => Serialize(cont))));
                RaiseSearchResult(contactList.ContactItems);
            }
            catch (Exception exc)
            {
                Logger.Log("DynamicsCRMAddressProvider search exception: " + exc, Category.Exception, Priority.Medium);
                // Subscribers get only a generic message; the full exception goes to the log.
                RaiseError("An error occurred.");
            }
            finally
            {
                // Raised after both success and failure, so listeners can always leave their busy
                // state.
                RaiseEndSearch();
            }
        }

        /// <summary>
        /// Fills FetchXML placeholders and returns the query URI. With a parameter LastName = "Smi"
        /// and the attribute value="{LastName}" inside a condition with operator="like", the value
        /// becomes "%Smi%". A placeholder with no matching parameter is left in the query and
        /// logged. Duplicate parameter names make ToDictionary throw.
        /// </summary>
        private string GenerateFetchXmlQuery()
        {
            XDocument fetchDoc = XDocument.Parse(FetchXmlQuery);
            Dictionary<string, object> searchparameter = Properties.SearchParameters.ToDictionary(s => s.Name, s => s.Value);

            // Only attributes whose whole value is a placeholder are matched; a placeholder
            // embedded in longer text is not replaced.
            var xatt = fetchDoc.Descendants().Attributes().Where(xa => IsPlaceholder(xa.Value));
            foreach (var att in xatt)
            {
                if (searchparameter.ContainsKey(GetPlaceholderKey(att.Value)))
                {
                    var value = searchparameter[GetPlaceholderKey(att.Value)]?.ToString();
                    if (att.Parent.Name.LocalName == "condition")
                    {
                        if (att.Parent.Attribute("operator")?.Value == "like")
                        {
                            value = "%"+value+"%";
                        }
                    }
                    // A parameter whose value is null is written as an empty string.
                    att.Value = value ?? string.Empty;
                }
                else
                {
                    Debug(Logger, $"Placeholder {att.Value} was not found (Have you specified the search parameter?). XPath: {att.Parent.GetAbsoluteXPath()}/@{att.Name}.");
                }
            }

            var removedplaceholders = fetchDoc.ToString(SaveOptions.DisableFormatting);
            // The whole FetchXML is URL-encoded so it can travel as a single fetchXml query-string
            // value.
            return Properties.Uri + $"?fetchXml=" + System.Web.HttpUtility.UrlEncode(removedplaceholders);
        }

        /// <summary>
        /// Example {Test} -> Test
        /// </summary>
        /// <param name="placeholder">The placeholder (name) with curly braces</param>
        /// <returns></returns>
        private static string GetPlaceholderKey(string placeholder)
        {
            // IsPlaceholder guarantees the leading "{" and trailing "}" that get cut off here;
            // "{}" yields an empty key.
            return placeholder.Substring(1, placeholder.Length - 2);
        }

        private static bool IsPlaceholder(string value)
        {
            // Values that start with two braces, such as "{{x}}", are not placeholders and stay
            // unchanged.
            return value.StartsWith("{") && !value.StartsWith("{{") && value.EndsWith("}");
        }

        /// <summary>
        /// Builds an OData query that limits the rows with $top and joins one contains() clause per
        /// usable parameter with " and ". FirstName = "Ann" and LastName = "O'Neil" give
        /// contains(FirstName,'Ann') and contains(LastName,'O''Neil'), each name and value
        /// URL-encoded.
        /// </summary>
        private string GenerateSimpleFilter()
        {
            StringBuilder sb = new StringBuilder();

            // load x columns
            var top = System.Web.HttpUtility.UrlEncode(Properties.MaxResults.ToString());
            sb.Append($"?$top={top}");

            // filter contacts
            sb.Append("&$filter=");
            bool isFirst = true;
            foreach (var item in Properties.SearchParameters)
            {
                // Parameters without a name, or whose value is not a non-empty string, are
                // skipped. If all are skipped, $filter= is left with nothing after it.
                if (string.IsNullOrWhiteSpace(item.Name) || string.IsNullOrEmpty(item.Value as string))
                {
                    continue;
                }
                else
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        sb.Append(" and ");
                    }

                    var name = System.Web.HttpUtility.UrlEncode(item.Name);
                    // A single quote is doubled before encoding, because it would otherwise end
                    // the OData string literal.
                    var value = System.Web.HttpUtility.UrlEncode((item.Value as string).Replace("'", "''"));
                    sb.Append($"contains({name},'{value}')");
                }
            }

            var result = Properties.Uri + sb.ToString();
            Debug(Logger, "DynamicsCRMAddressProvider – Debug Message: Uri containing filter query: {0}", result);
            return result;
        }
        #endregion

        /// <summary>
        /// Helper function. Converts the JArray JSON response (returned from the Dynamics CRM Web Api) to
        /// a ContactList XML representation to aply the ContactMappingConverter.Convert method.
        /// </summary>
        /// <param name="resultContacts">JArray JSON response</param>
        /// <returns></returns>
        private ContactList ConvertToContactList(JArray resultContacts)
        {
            // Each JSON object becomes a Contact element with one child per property. The property
            // name is XML-encoded, and the value's text is wrapped in CDATA, so nested JSON ends
            // up as raw JSON text.
            XDocument doc = new XDocument(
                    new XElement("Contacts",
                            resultContacts.Children<JObject>().Select(c =>
                                new XElement("Contact",
                                    c.Properties().Select(p =>
                                    { var xe = new XElement(XmlConvert.EncodeName(p.Name)); xe.Add(new XCData(p.Value.ToString())); return xe; })
                                         )
                                )
                            )
                );
            Debug(Logger, "DynamicsCRMAddressProvider – Debug Message: XML Document:\r\n{0}", doc.ToString());

            var additionalNames = new Dictionary<string, object>();
            // Passed to the converter as extra named values besides the mapped fields, tagging
            // each contact with this provider.
            additionalNames.Add("Provider_ID", "DYNAMICS_CRM");
            additionalNames.Add("Provider_Name", "Dynamics CRM");
            return ContactMappingConverter.Convert(doc, Mapping, additionalNames);
        }

        /// <summary>
        /// Serializes a contact to single-line XML; used only to build the debug log of search
        /// results.
        /// </summary>
        private string Serialize(ContactItem contactItem)
        {
            var serializer = new XmlSerializer(typeof(ContactItem));

            using (var textWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings() { NewLineHandling = NewLineHandling.None, Indent = false, Encoding = Encoding.UTF8, OmitXmlDeclaration = false };

                serializer.Serialize(XmlWriter.Create(textWriter, settings), contactItem);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Adds the provider prefix to every WebApiClient debug message and routes it to Debug with
        /// this provider's logger.
        /// </summary>
        private Action<string, object[]> GetDebugAction()
        {
            return (string output, object[] parameter) => Debug(Logger, "DynamicsCRMAddressProvider – Debug Message: " + output, parameter);
        }
    }
}
