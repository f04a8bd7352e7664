using AddressProvider.UserDefinedAddressProvider.ViewModels;
using AddressProvider.UserDefinedAddressProvider.Views;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace AddressProvider.UserDefinedAddressProvider
{
    /// <summary>
    /// Searches the rows of a local Excel or CSV file, mapped to contacts by the user's own column mapping
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserDefinedAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        internal const string ID = "5B0E7A2C-3F4D-4C8E-9A61-2D7F0C9B4E13";
        private readonly SearchMaskViewModel viewModel;

        #region Properties
        public Guid Id => new Guid(ID);

        [Import]
        public ILoggerFacade Logger { get; set; }

        public Control SearchMask => new SearchMaskView { DataContext = viewModel };

        public string DisplayName => Resource.DisplayName;

        public XmlDocument AddressLayout => null;
        #endregion Properties

        #region Constructors
        [ImportingConstructor]
        public UserDefinedAddressProvider(IDialogService dialogService)
        {
            viewModel = new SearchMaskViewModel(this, dialogService);
        }
        #endregion Constructors

        #region Events
        public event SeachResultHandler SearchResultEvent;
        public event ErrorResultHandler ErrorResultEvent;
        public event EventHandler BeginSearchEvent;
        public event EventHandler EndSearchEvent;

        internal void RaiseBeginSearch()
        {
            BeginSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEndSearch()
        {
            EndSearchEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseSearchResults(List<JalneTro.Shared.Contact.ContactItem> items)
        {
            SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResults(string text)
        {
            ErrorResultEvent?.Invoke(this, ErrorResultArgs.NewArgs(text));
        }
        #endregion Events

        #region Methods
        /// <summary>
        /// The configuration's ContactMapping lists the contact fields a user can map columns to (id and
        /// displayText); the saved data sources are loaded afterwards.
        /// </summary>
        public override void Init(XElement configuration)
        {
            base.Init(configuration);
            Icon = Icon ?? Resource.userdefined.ConvertGdiToWpf();
            viewModel.DefaultContactElements = XmlHelper.DeserializeNotStrict<ContactMappingConfiguration>(GetConfigurationXElement(configuration, "ContactMapping")).ContactMapping;
            viewModel.InitializeConfigurations();
        }

        #region IAddressSearchProvider
        int IAddressSearchProvider.Order => Order;
        bool IAddressSearchProvider.IsActive => IsActive;
        List<string> IAddressSearchProvider.VisibilityWhiteList => VisibilityWhiteList;
        BitmapSource IAddressSearchProvider.Icon => Icon;
        #endregion
        #endregion Methods
    }
}
