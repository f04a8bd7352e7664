/*
 * Searches a SharePoint list for contacts over OData and reports the outcome through events. Init
 * reads the configuration, adds a default "Title" search parameter when none is configured, and
 * gives the parameters to the search mask's view model, which calls Search guarded by CanSearch.
 * Search raises the begin event and runs DoSearch on a background task. DoSearch builds a $filter
 * of startswith clauses, downloads the list items, maps them to contacts through the
 * ContactMapping element, and raises a result or an error event followed by the end event. Init
 * must run first, because ListTitle and Mapping are only set there.
 */
using Microsoft.Practices.Prism.Logging;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Extensions.AddressProvider;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace AddressProvider.SharepointAddressProvider
{
    /// <summary>
    /// Address search provider that queries a SharePoint list via OData.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SharepointAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        /// <summary>
        /// Used both as the export metadata Id and, parsed anew on each read, as the Id property.
        /// </summary>
        internal const string ID = "96078EBE-4A8F-4D53-883E-9E9D0F07BC2A";
        /// <summary>
        /// Created once in the constructor and shared by every view that SearchMask returns.
        /// </summary>
        private readonly GenericSearchMaskViewModel viewModel;

        [Import] internal ILoggerFacade Logger { get; set; }
        internal string Uri => Properties.Uri;
        internal string ListTitle { get; private set; }
        internal string ListSearchUri
        {
            // With ListTitle "Contacts" this yields Uri + "/getbytitle('Contacts')/items"; the
            // title is inserted without escaping.
            get { return Uri + "/getbytitle('" + ListTitle + "')/items" ; }
        }

        public Guid Id
        {
            get { return new Guid(ID); }
        }

        public Control SearchMask
        {
            // Each read builds a new view, but all of them bind to the same view model.
            get { return new GenericSearchMaskView {DataContext = viewModel}; }
        }

        public string DisplayName { get; private set; }

        public event SeachResultHandler SearchResultEvent;

        public event ErrorResultHandler ErrorResultEvent;

        public event EventHandler BeginSearchEvent;

        public event EventHandler EndSearchEvent;

        public XmlDocument AddressLayout
        {
            get { return null; }
        }

        public override bool IsAvailable
        {
            get
            {
                // Every read makes a network request, so the result can change between reads.
                Logger.Log(string.Format("SharePointAddressProvider: Checking service availability URI '{0}'...", Uri), Category.Info, Priority.Medium);
                try
                {
                    // A relative string passes this check, but new Uri(Uri) below then throws, and
                    // the inner catch turns that into false.
                    if (!System.Uri.IsWellFormedUriString(Uri, UriKind.RelativeOrAbsolute))
                    {
                        Logger.Log("SharePointAddressProvider: Bad configuration values: Uri not well formed.", Category.Info, Priority.Medium);
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(ListTitle))
                    {
                        Logger.Log("SharePointAddressProvider: Bad configuration values: ListTitle emtpy", Category.Info, Priority.Medium);
                        return false;
                    }

                    try
                    {
                        // Download failures are swallowed without logging; only exceptions outside
                        // this block reach the warning log below.
                        using (var client = new WebDownload(Properties.Timeout))
                        {
                            var proxyCredentials = Properties.ProxyCredentials(client.Credentials);
                            client.Proxy.Credentials = proxyCredentials;
                            // Sends the current Windows user's credentials to the server; the
                            // proxy credentials were derived from client.Credentials before this
                            // was set.
                            client.UseDefaultCredentials = true;
                            client.DownloadString(new Uri(Uri));
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    Logger.Log(string.Format("SharePointAddressProvider: Successfully connected to OData source '{0}'", Uri), Category.Info,
                        Priority.Medium);
                    return true;
                }
                catch (Exception exc)
                {
                    Logger.Log(exc.ToString(), Category.Warn, Priority.Medium);
                    return false;
                }
            }
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public SharepointAddressProvider()
        {
            // The view model receives Search and CanSearch as delegates, so the mask's search
            // command runs through them.
            viewModel = new GenericSearchMaskViewModel(this, Search, CanSearch);
            DisplayName = Resource.DisplayName;
        }

        #region Search

        internal void Search()
        {
            if (!CanSearch())
            {
                return;
            }

            RaiseBeginSearch();
            // DoSearch runs on a pool thread, so all events it raises arrive off the UI thread and
            // handlers touching controls must marshal.
            System.Threading.Tasks.Task.Factory.StartNew(DoSearch);
        }

        internal bool CanSearch()
        {
            // Looser than the filter in DoSearch: a bool value or an empty string passes here, but
            // DoSearch keeps only non-empty strings, so such input ends in a configuration error
            // rather than a query.
            return
                Properties.SearchParameters.Any(x => x.Value != null && !string.IsNullOrEmpty(x.Name));
                    //the value can be bool: it is not a string so here we can't check for null or empty =>IsNullOrEmtpy check fails
        }

        #region Helper

        private void DoSearch()
        {
            try
            {
                Logger.Log(string.Format("SharePointAddressProvider: Start query..."), Category.Info, Priority.Medium);
                var searchParameters =
                    Properties.SearchParameters.Where(
                        x => !string.IsNullOrEmpty(x.Value as string) && !string.IsNullOrEmpty(x.Name)).ToList();

                if (!searchParameters.Any())
                {
                    Logger.Log("SharePointAddressProvider: No valid search parameter defined", Category.Warn, Priority.Medium);
                    RaiseErrorResult(Resource.ConfigurationError);
                    RaiseEndSearch();
                    return;
                }

                // Values are cast to string here, which is valid because the filter above kept
                // only string values.
                Logger.Log("SharePointAddressProvider search parameters: " + searchParameters.Aggregate("", (current, param) => current + (param.Name + "=" + ((string)param.Value) + ",")), Category.Info, Priority.Medium);

                using (var client = new WebDownload(Properties.Timeout))
                {
                    var proxyCredentials = Properties.ProxyCredentials(client.Credentials);
                    client.Proxy.Credentials = proxyCredentials;
                    client.UseDefaultCredentials = true;
                    client.Encoding = System.Text.Encoding.UTF8;

                    var odataQuery = new System.Text.StringBuilder();
                    foreach (var searchParameter in searchParameters)
                    {
                        // Clauses of different parameters are joined with a URL-encoded " and ",
                        // so every parameter must match.
                        if (odataQuery.ToString() != string.Empty)
                        {
                            odataQuery.Append("%20and%20");
                        }
                        // Doubling single quotes escapes them inside an OData string literal:
                        // O'Brien becomes 'O''Brien'.
                        var searchValue = ((string)searchParameter.Value).Replace("'", "''");
                        // With Fields FirstName and LastName and value "Sm" this yields
                        // ((startswith(FirstName,'Sm'))%20or%20(startswith(LastName,'Sm')));
                        // without Fields the parameter's Name is used as the field.
                        if (searchParameter.Fields.Any())
                        {
                            // The fields of one parameter are alternatives: the value may start any of them.
                            odataQuery.Append("(" + string.Join("%20or%20", searchParameter.Fields.Select(field => $"(startswith({field},'{searchValue}'))")) + ")");
                        }
                        else
                        {
                            odataQuery.Append($"(startswith({searchParameter.Name},'{searchValue}'))");
                        }
                    }

                    // The response is parsed as XML, so the service must answer with an XML feed;
                    // Mapping stays null if the configuration had no ContactMapping element.
                    var contactList =
                        JalneTro.Shared.Converter.ContactMappingConverter.Convert(XDocument.Parse(client.DownloadString(new Uri(ListSearchUri + $"?$filter=({odataQuery}) ")))
                            , Mapping);

                    Logger.Log($"SharePointAddressProvider: Query successfull", Category.Info, Priority.Medium);

                    RaiseSearchResult(contactList.ContactItems);
                }
            }
            catch (Exception exc)
            {
                // The detailed exception goes only to the log; the user sees a generic message,
                // and the end event still follows.
                Logger.Log("SharePointAddressProvider search exception: " + exc?.ToString(), Category.Exception, Priority.Medium);
                RaiseErrorResult(Resource.SearchErrorNotKnown);
            }
            // Reached after both success and a caught exception; the early return for missing
            // parameters raises the end event itself.
            RaiseEndSearch();
        }

        #endregion

        #endregion

        #region IAddressSearchProvider-Members

        /// <see cref="IAddressSearchProvider.Init" />
        public override void Init(XElement configuration)
        {
            base.Init(configuration);

            // Keeps an icon already set by the base Init and falls back to the embedded logo
            // otherwise.
            Icon = Icon ?? JalneTro.Controls.Helper.GdiToWpfConverter.ConvertGdiToWpf(Resource.logo);

            // Without configured parameters, a single parameter searches the Title column, because
            // its Fields list is empty.
            if (!Properties.SearchParameters.Any())
            {
                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "Title",
                    Label = Resource.NameLabel,
                    Type = "String",
                    Fields = new List<string>(),
                    Length = 100,
                    Sort = 1,
                });
            }

            // Defaults to empty, which makes IsAvailable report false.
            ListTitle = GetConfigurationValue(configuration, "ListTitle", string.Empty);
            viewModel.SearchParameters = Properties.SearchParameters;
            // The XPath is relative to the configuration element, so only a direct ContactMapping
            // child is found.
            Mapping = configuration.XPathSelectElement("ContactMapping");
        }


        #region Events

        internal void RaiseBeginSearch()
        {
            // The null-conditional call skips raising when there are no subscribers.
            BeginSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch()
        {
            EndSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseSearchResult(List<JalneTro.Shared.Contact.ContactItem> items)
        {
            // The configured details column mapping travels with the items so handlers can lay out
            // the details.
            SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResult(string message)
        {
            ErrorResultEvent?.Invoke(this, ErrorResultArgs.NewArgs(message));
        }

        #endregion

        /// <summary>
        /// Explicit implementations expose the base class values through the interface.
        /// </summary>
        int IAddressSearchProvider.Order { get { return base.Order; } }
        bool IAddressSearchProvider.IsActive { get { return base.IsActive; } }
        List<string> IAddressSearchProvider.VisibilityWhiteList { get { return base.VisibilityWhiteList; } }
        BitmapSource IAddressSearchProvider.Icon { get { return base.Icon; } }

        public XElement Mapping { get; set; }

        #endregion
    }
}
