/*
 * Exposes a Vertec address search as a MEF-exported IAddressSearchProvider, built fresh for each
 * import. Init reads an XML envelope template and a contact mapping from the provider
 * configuration. The search mask view is bound to one SearchMaskViewModel, which runs the request
 * and reports back through the internal Raise methods. Those methods fire the public events that
 * listeners subscribe to. The view model also listens to BeginSearchEvent and EndSearchEvent to
 * block overlapping searches.
 */
using AddressProvider.VertecAddressProvider.ViewModels;
using AddressProvider.VertecAddressProvider.Views;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Core.Settings;
using JalneTro.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using AddressProvider.UserDefinedAddressProvider;
using Category = Microsoft.Practices.Prism.Logging.Category;

namespace AddressProvider.VertecAddressProvider
{
    /// <summary>
    /// This class handle all requests and responses for vertec
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VertecAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        /// <summary>
        /// Also used as the exported Id metadata, so the metadata and the Id property parse to the
        /// same Guid.
        /// </summary>
        internal const string ID = "0861976E-318F-41A1-AE45-6D894A7E7292";
        private readonly SearchMaskViewModel viewModel;

        #region Properties
        /// <summary>
        /// Hides the base Id and parses ID again on each read.
        /// </summary>
        public new Guid Id { get { return new Guid(ID); } }

        [Import]
        public Microsoft.Practices.Prism.Logging.ILoggerFacade Logger { get; set; }

        public XElement Mapping { get; private set; }

        public XElement RequestConfiguration { get; private set; }

        /// <summary>
        /// Each read builds a new view, but all views share the one view model, so the typed name
        /// and the search state carry over.
        /// </summary>
        public Control SearchMask => new SearchMaskView { DataContext = viewModel };

        public string DisplayName => Resource.DisplayName;

        public XmlDocument AddressLayout => null;

        #endregion Properties

        #region Constructors
        [ImportingConstructor]
        public VertecAddressProvider(IDialogService dialogService)
        {
            viewModel = new SearchMaskViewModel(this, dialogService);
        }
        #endregion Constructors

        #region Public methods
        public override bool IsAvailable
        {
            get
            {
                // Searching needs the provider switched on, a network adapter up and a configured
                // Uri; if any one is missing this reports false.
                if (!IsActive || !NetworkAdapterStatus.IsAvailable || string.IsNullOrEmpty(Properties.Uri)) // Is available
                    return false;

                return true;
            }
        }

        public event SeachResultHandler SearchResultEvent;
        public event ErrorResultHandler ErrorResultEvent;

        #region RaiseEvents

        public event EventHandler BeginSearchEvent;
        public event EventHandler EndSearchEvent;

        internal void RaiseBeginSearch()
        {
            if (BeginSearchEvent != null)
                BeginSearchEvent(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch()
        {
            if (EndSearchEvent != null)
                EndSearchEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the detail column mapping from the configured properties along with the items.
        /// </summary>
        internal void RaiseSearchResults(List<JalneTro.Shared.Contact.ContactItem> items)
        {
            if (SearchResultEvent != null)
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResults(string text)
        {
            if (ErrorResultEvent != null)
                ErrorResultEvent(this, ErrorResultArgs.NewArgs(text));
        }
        #endregion
        #endregion Public methods

        #region Methods
        public override void Init(XElement configuration)
        {
            base.Init(configuration);
            // base.Init runs first so a configured icon wins; the embedded Vertec image is
            // converted and used only when none was set.
            base.Icon = base.Icon ?? Resource.vertec.ConvertGdiToWpf();   // Add predefined icon for provider
            // The leading // finds the Envelope anywhere in the configuration, while
            // ContactMapping must be a direct child; if either is absent the property stays null
            // and CanSearch keeps the search command disabled.
            RequestConfiguration = configuration.XPathSelectElement("//RequestConfiguration/Envelope");
            Mapping = configuration.XPathSelectElement("ContactMapping");
        }
        #region IAddressSearchProvider

        /// <summary>
        /// These explicit interface members forward the base class values.
        /// </summary>
        int IAddressSearchProvider.Order => base.Order;
        bool IAddressSearchProvider.IsActive => base.IsActive;
        List<string> IAddressSearchProvider.VisibilityWhiteList => base.VisibilityWhiteList;
        BitmapSource IAddressSearchProvider.Icon => base.Icon;
        #endregion
        #endregion Methods
    }
}
