/*
 * Plugs an address search into the host through MEF: Init reads the service address, version,
 * credentials and search indexes from the configuration XML and picks a matching address wrapper.
 * Searches run in SearchMaskViewModel, which calls back into the provider's Raise methods to fire
 * the begin, result, error and end events. The provider and its view model hold each other, so the
 * view model reads Indexes, AddressWrapper and Version from here. AbacusAddressProviderSettings is
 * the per-user settings type where dialog-entered credentials are persisted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using AddressProvider.AbacusAddressProvider.AbacusService;
using AddressProvider.AbacusAddressProvider.Models;
using AddressProvider.AbacusAddressProvider.ViewModels;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;

namespace AddressProvider.AbacusAddressProvider
{
    /// <summary>
    /// Exported as IAddressSearchProvider with ID as "Id" metadata; NonShared gives every import
    /// its own provider and its own view model.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AbacusAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        /// <summary>
        /// Id parses this text on every read, so it must stay valid GUID text or Id throws
        /// FormatException.
        /// </summary>
        internal const string ID = "833075BF-DDE5-4E9B-83B9-E9803C96E391";
        private readonly SearchMaskViewModel viewModel;

        internal string Uri;
        internal string Version;

        [Import]
        internal ILoggerFacade Logger { get; set; }

        /// <summary>
        /// Stays null unless Init finds a non-empty Uri and a supported Version; SearchRequest
        /// checks for null before any call.
        /// </summary>
        internal IAddressWrapper AddressWrapper { get; set; }

        public Guid Id => new Guid(ID);

        /// <summary>
        /// Builds a new view on every read, but every view binds to the same view model.
        /// </summary>
        public Control SearchMask => new Views.SearchMaskView { DataContext = viewModel };

        public string DisplayName => Resource.ProviderName;

        /// <summary>
        /// Gets the available indexes from configuration
        /// </summary>
        /// <value>
        /// The available indexes
        /// </value>
        public IEnumerable<IndexModel> Indexes { get; private set; }

        /// <summary>
        /// Occurs when [search result event].
        /// </summary>
        public event SeachResultHandler SearchResultEvent;

        /// <summary>
        /// Occurs when [error result event].
        /// </summary>
        public event ErrorResultHandler ErrorResultEvent;

        /// <summary>
        /// Occurs when [begin search event].
        /// </summary>
        public event EventHandler BeginSearchEvent;

        /// <summary>
        /// Occurs when [end search event].
        /// </summary>
        public event EventHandler EndSearchEvent;

        /// <summary>
        /// No address layout document is supplied.
        /// </summary>
        public XmlDocument AddressLayout => null;

        [ImportingConstructor]
        public AbacusAddressProvider(IDialogService dialogService)
        {
            // Created here rather than in Init, because Init sets SelectedIndex and credentials on
            // it.
            viewModel = new SearchMaskViewModel(this, dialogService);
        }

        internal void RaiseBeginSearch()
        {
            // The Raise methods do nothing without subscribers; they are called from SearchRequest
            // inside a started task, so handlers may run off the UI thread.
            BeginSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch()
        {
            EndSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseSearchResult(List<ContactItem> items)
        {
            SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResult(string message)
        {
            ErrorResultEvent?.Invoke(this, ErrorResultArgs.NewArgs(message));
        }

        /// <summary>
        /// Initializes the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void Init(XElement configuration)
        {
            base.Init(configuration);
            // Missing settings fall back to empty strings, which leaves AddressWrapper null below.
            Uri = GetConfigurationValue(configuration, "Uri", string.Empty);
            Version = GetConfigurationValue(configuration, "Version", string.Empty);

            // An Icon that is already set is kept; the embedded image is used only when it is
            // null.
            Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf(AddressProvider.AbacusAddressProvider.Resource.abacus);

            // "//" matches Indexes elements at any depth. A missing Id gives 0, and a non-numeric
            // Id throws from Convert.ToInt32. Parameters are ordered by Sort with nulls first and
            // ties kept in document order: Sort values 2, none, 1 become none, 1, 2.
            Indexes = configuration.XPathSelectElements("//Indexes/Index").Select(i => new IndexModel
            {
                Id = i.Attribute("Id") != null ? Convert.ToInt32(i.Attribute("Id").Value) : 0,

                SearchParams =
                    i.XPathSelectElements("SearchParams/SearchParam")
                        .Select(sp => new SearchParamModel
                        {
                            Name = sp.Attribute("Name") != null ? sp.Attribute("Name").Value : string.Empty,
                            Type = sp.Attribute("Type") != null ? sp.Attribute("Type").Value : string.Empty,
                            Length = sp.Attribute("Length") != null ? sp.Attribute("Length").Value.ParseNullableInt() : null,
                            Sort = sp.Attribute("Sort") != null ? sp.Attribute("Sort").Value.ParseNullableInt() : null
                        }).OrderBy(sp => sp.Sort).ToList()
            }).ToList();

            // Null when the configuration lists no Index elements.
            viewModel.SelectedIndex = Indexes.FirstOrDefault();

            var user = GetConfigurationValue(configuration, "User", string.Empty);
            var password = GetConfigurationValue(configuration, "Password", string.Empty);
            // The int.MinValue default matters only when a configured user makes this a service
            // user.
            var mandant = GetConfigurationValue(configuration, "Mandant", int.MinValue);

            viewModel.Credentials(user, password, mandant);

            if (!string.IsNullOrEmpty(Uri))
            {
                // Only "2014" creates a wrapper; any other value leaves AddressWrapper null, and
                // searches then report ErrorVersionNotSupported with this Version.
                switch (Version)
                {
                    case "2014":
                        AddressWrapper = new AbacusService_2014.AddressWrapper(Uri, Logger);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Per-user settings read and saved through the settings provider in SearchMaskViewModel;
    /// Client is what the view model uses as Mandant.
    /// </summary>
    public class AbacusAddressProviderSettings
    {
        [Description("Abacus user")]
        [DefaultValue("")]
        public string User { get; set; }

        [Description("Abacus password")]
        [DefaultValue("")]
        public string Password { get; set; }

        [Description("Abacus client")]
        [DefaultValue(0)]
        public int Client { get; set; }
    }
}
