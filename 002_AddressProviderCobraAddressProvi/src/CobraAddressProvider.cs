/*
 * An address search provider that is loaded by MEF (Managed Extensibility Framework) and
 * configured from an XML element. Init reads a connection string and three query templates, then
 * clears the search fields on the view model. IsAvailable reports true only when the provider is
 * active, all four settings are non-empty and a test connection to the server opens. The provider
 * passes itself to a single SearchMaskViewModel, which calls back through the internal Raise
 * methods to publish begin, result, error and end events. Init has to run before IsAvailable,
 * because an instance that was never configured has empty settings.
 */
using AddressProvider.CobraAddressProvider.ViewModels;
using AddressProvider.CobraAddressProvider.Views;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace AddressProvider.CobraAddressProvider
{
    /// <summary>
    /// NonShared makes each import create a new provider, and each new provider builds its own view
    /// model.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class CobraAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        private readonly SearchMaskViewModel viewModel;

        /// <summary>
        /// The same constant is exported as the "Id" metadata and is parsed into a new Guid each
        /// time Id is read.
        /// </summary>
        internal const string ID = "F3D23EE5-F722-4082-842C-1168F7FDF1B8";

        public CobraAddressProvider()
        {
            // The view model gets this instance so it can raise the search events through the
            // internal Raise methods.
            this.viewModel = new SearchMaskViewModel(this);
        }

        public Guid Id { get { return new Guid(ID); } }

        public string ConnString { get; set; }
        public string QuerySearchNormal { get; set; }
        public string QuerySearchCustom { get; set; }
        public string QuerySearchPhone { get; set; }

        /// <summary>
        /// Each read builds a new view, but every view binds to the one view model, so entered
        /// search values carry over between views.
        /// </summary>
        public Control SearchMask { get { return new SearchMaskView { DataContext = this.viewModel }; } }

        public string DisplayName { get { return Resource.AddressProviderTitle; } }

        public override bool IsAvailable
        {
            get
            {
                // Each check returns false before any server contact, so an inactive or incomplete
                // configuration never opens a connection.
                if (!base.IsActive) return false;
                if (string.IsNullOrEmpty(this.ConnString)) return false;
                if (string.IsNullOrEmpty(this.QuerySearchNormal)) return false;
                if (string.IsNullOrEmpty(this.QuerySearchCustom)) return false;
                if (string.IsNullOrEmpty(this.QuerySearchPhone)) return false;

                // Every read of IsAvailable opens a test connection and refreshes the view model's
                // list, so reading it has side effects and costs a round trip each time.
                var cmd = new CobraCommand();
                this.viewModel.IsAvailable = cmd.IsServerAvailable(this.ConnString);
                this.viewModel.SetListItem();
                return this.viewModel.IsAvailable;
            }
        }

        public event SeachResultHandler SearchResultEvent;
        public event ErrorResultHandler ErrorResultEvent;
        public event EventHandler BeginSearchEvent;
        public event EventHandler EndSearchEvent;

        #region raise events

        /// <summary>
        /// Each Raise method fires only when at least one handler is attached, and does nothing
        /// otherwise.
        /// </summary>
        internal void RaiseBeginSearch()
        {
            if (this.BeginSearchEvent != null)
            {
                this.BeginSearchEvent(this, EventArgs.Empty);
            }
        }

        internal void RaiseError(string text)
        {
            if (this.ErrorResultEvent != null)
            {
                this.ErrorResultEvent(this, new ErrorResultArgs { Text = text });
            }
        }

        internal void RaiseEndSearch()
        {
            if (this.EndSearchEvent != null)
            {
                this.EndSearchEvent(this, EventArgs.Empty);
            }
        }

        internal void RaiseSearchResult(List<ContactItem> items)
        {
            if (this.SearchResultEvent != null)
            {
                // The results go out together with the column mapping from the base properties, so
                // subscribers can map the contact fields to detail columns.
                this.SearchResultEvent(this, SearchResultArgs.NewArgs(items, base.Properties.DetailsColumnMapping));
            }
        }

        #endregion

        /// <summary>
        /// The layout is always null for this provider.
        /// </summary>
        public XmlDocument AddressLayout { get { return null; } }

        /// <summary>
        /// These explicit interface members forward to the base class values.
        /// </summary>
        int IAddressSearchProvider.Order { get { return base.Order; } }
        bool IAddressSearchProvider.IsActive { get { return base.IsActive; } }
        List<string> IAddressSearchProvider.VisibilityWhiteList { get { return base.VisibilityWhiteList; } }
        BitmapSource IAddressSearchProvider.Icon { get { return base.Icon; } }

        public override void Init(XElement configuration)
        {
            base.Init(configuration);
            // An icon already set by base.Init is kept, and the resource icon is used only as a
            // fallback.
            base.Icon = base.Icon ?? JalneTro.Controls.Helper.GdiToWpfConverter.ConvertGdiToWpf(Resource.AdressProviderIcon);

            // A missing element yields an empty string, which makes IsAvailable return false.
            this.ConnString = this.GetConnectionString(configuration);
            this.QuerySearchNormal = GetQueryNormal(configuration);
            this.QuerySearchCustom = GetQueryCustom(configuration);
            this.QuerySearchPhone = GetQueryPhone(configuration);

            // Every search field is reset, so a provider that is initialised again starts with an
            // empty mask.
            this.viewModel.SearchText = "";
            this.viewModel.SearchCity = "";
            this.viewModel.SearchCompany = "";
            this.viewModel.SearchCompanyNumber = "";
            this.viewModel.SearchCountry = "";
            this.viewModel.SearchFirstName = "";
            this.viewModel.SearchLastName = "";
            this.viewModel.SearchPhoneNumber = "";
            this.viewModel.SearchZip = "";
            this.viewModel.SearchStreet = "";
        }

        /// <summary>
        /// This returns "" for a null configuration and for an absent or empty ConnectionString
        /// element. For example, &lt;ConnectionString/&gt; gives "".
        /// </summary>
        public string GetConnectionString(XElement configuration)
        {
            if (configuration == null)
            {
                return "";
            }

            string connectionString = (string)configuration.Element("ConnectionString");
            return string.IsNullOrEmpty(connectionString) ? "" : connectionString;
        }

        /// <summary>
        /// This follows the same pattern for the QueryNormal element: null configuration or an
        /// empty value gives "".
        /// </summary>
        public string GetQueryNormal(XElement configuration)
        {
            if (configuration == null)
            {
                return "";
            }

            string connectionString = (string)configuration.Element("QueryNormal");
            return string.IsNullOrEmpty(connectionString) ? "" : connectionString;
        }

        /// <summary>
        /// This follows the same pattern for the QueryCustom element.
        /// </summary>
        public string GetQueryCustom(XElement configuration)
        {
            if (configuration == null)
            {
                return "";
            }

            string connectionString = (string)configuration.Element("QueryCustom");
            return string.IsNullOrEmpty(connectionString) ? "" : connectionString;
        }

        /// <summary>
        /// This follows the same pattern for the QueryPhone element.
        /// </summary>
        public string GetQueryPhone(XElement configuration)
        {
            if (configuration == null)
            {
                return "";
            }

            string connectionString = (string)configuration.Element("QueryPhone");
            return string.IsNullOrEmpty(connectionString) ? "" : connectionString;
        }
    }
}
