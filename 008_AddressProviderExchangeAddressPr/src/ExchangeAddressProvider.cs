/*
 * An address search provider that is exported through MEF and works against an Exchange server.
 * Init reads the server Uri and the IgnoreSSLErrors flag from the configuration XML. When a Uri is
 * set, Init fills the view model's address book list, and it always clears the search fields.
 * IsAvailable builds a fresh FindContacts for the same Uri and asks it whether the server answers.
 * The SearchMaskViewModel runs the actual searches and reports back through the internal Raise
 * methods, which fire the begin, result, error and end events to subscribers.
 */
namespace AddressProvider.ExchangeAddressProvider
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Linq;

    using AddressProvider.ExchangeAddressProvider.EWS;
    using AddressProvider.ExchangeAddressProvider.ViewModels;
    using AddressProvider.ExchangeAddressProvider.Views;

    using Microsoft.Practices.Prism.Logging;

    using JalneTro.Controls.Helper;
    using JalneTro.Core.AddressProviders;
    using JalneTro.Core.Interfaces;
    using JalneTro.Shared.Contact;

    /// <summary>
    /// NonShared means each import gets its own provider instance, so each one has its own view
    /// model, configuration and event subscribers.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ExchangeAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        #region Fields

        private readonly SearchMaskViewModel viewModel;

        /// <summary>
        /// The same constant feeds the ExportMetadata attribute and the Id property, so the
        /// metadata and the Guid always agree.
        /// </summary>
        internal const string ID = "3FD89D27-37FD-4B70-8E0F-A4BD93B220A5";

        #endregion

        #region Constructors and Destructors

        public ExchangeAddressProvider()
        {
            this.viewModel = new SearchMaskViewModel(this);
        }

        #endregion

        #region Public Properties

        public Guid Id => new Guid(ID);

        /// <summary>
        /// Each read creates a new view, but every view is bound to the one view model, so they all
        /// share the same field values.
        /// </summary>
        public Control SearchMask => new SearchMaskView { DataContext = this.viewModel };

        public string DisplayName => "Exchange Address Provider";

        public string Uri { get; set; }

        /// <summary>
        /// Only Init sets this flag; it is passed to every FindContacts the provider and its view
        /// model create.
        /// </summary>
        internal bool IgnoreSSLErrors { get; private set; }

        public override bool IsAvailable
        {
            // With an empty Uri this returns false without any network call. Otherwise every read
            // queries the server again, with no caching.
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(this.Uri))
                    {
                        return false;
                    }

                    FindContacts findContacts = new FindContacts(this.IgnoreSSLErrors);
                    var service = findContacts.GetService(this.Uri);
                    return findContacts.IsServerAvailable(service);
                }
                catch (Exception e)
                {
                    // Any failure is logged as a warning prefixed with the display name and
                    // reported as unavailable rather than rethrown.
                    this.Logger.Log($"{this.DisplayName}:{e.Message}", Category.Warn, Priority.None);
                    return false;
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Base initialisation runs first, and the embedded Outlook icon is used only when Icon is
        /// still null afterwards. Missing configuration values default to an empty Uri and
        /// IgnoreSSLErrors false.
        /// </summary>
        public override void Init(XElement configuration)
        {
            base.Init(configuration);

            this.Icon = this.Icon ?? GdiToWpfConverter.ConvertGdiToWpf(Resource.Outlook_small);
            this.Uri = GetConfigurationValue(configuration, "Uri", string.Empty);
            this.IgnoreSSLErrors = GetConfigurationValue(configuration, "IgnoreSSLErrors", false);

            // FillAddressbook adds to the view model's existing list without clearing it first.
            if (!string.IsNullOrEmpty(this.Uri))
            {
                this.viewModel.FillAddressbook();
            }

            // Going through the property setters raises PropertyChanged, so a bound view shows the
            // empty fields.
            this.viewModel.Company = "";
            this.viewModel.FirstName = "";
            this.viewModel.LastName = "";
            this.viewModel.Street = "";
            this.viewModel.Zip = "";
            this.viewModel.City = "";
            this.viewModel.Country = "";
        }

        #endregion

        #region Events

        public event SeachResultHandler SearchResultEvent;

        public event ErrorResultHandler ErrorResultEvent;

        public event EventHandler BeginSearchEvent;

        public event EventHandler EndSearchEvent;

        #endregion

        #region Methods

        /// <summary>
        /// The view model calls these: BeginSearchEvent and EndSearchEvent turn its canSearch flag
        /// off and back on.
        /// </summary>
        internal void RaiseBeginSearch()
        {
            this.BeginSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch()
        {
            this.EndSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseSearchResults(List<ContactItem> items)
        {
            // Nothing is raised when there are no subscribers. The results are wrapped together
            // with the base Properties.DetailsColumnMapping.
            if (this.SearchResultEvent != null)
            {
                this.SearchResultEvent(this, SearchResultArgs.NewArgs(items, this.Properties.DetailsColumnMapping));
            }
        }

        internal void RaiseErrorResults(string text)
        {
            if (this.ErrorResultEvent != null)
            {
                this.ErrorResultEvent(this, ErrorResultArgs.NewArgs(text));
            }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public XmlDocument AddressLayout => null;

        #endregion

        #region Interface Implementations

        #region IAddressSearchProvider

        /// <summary>
        /// MEF fills this by import, and IsAvailable uses it to log.
        /// </summary>
        [Import]
        internal ILoggerFacade Logger { get; set; }

        /// <summary>
        /// These explicit interface members just return the base class values.
        /// </summary>
        int IAddressSearchProvider.Order => base.Order;

        bool IAddressSearchProvider.IsActive => base.IsActive;

        List<string> IAddressSearchProvider.VisibilityWhiteList => base.VisibilityWhiteList;

        BitmapSource IAddressSearchProvider.Icon => base.Icon;

        #endregion

        #endregion
    }
}
