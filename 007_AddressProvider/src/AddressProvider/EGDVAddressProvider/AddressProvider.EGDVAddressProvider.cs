/*
 * Plugs a web-service address search into the host through MEF. Each import gets its own
 * EGDVAddressProvider, which owns one SearchMaskViewModel and passes itself to that view model's
 * constructor. Init must run first, because it reads the title, tenant and URI from the XML
 * configuration. IsAvailable then builds a fresh EgdvClient through GetEgdvClient and, if the
 * service answers, initializes the view model. The internal Raise methods forward begin, end,
 * result and error notifications to subscribers of the matching events.
 */
using Microsoft.Practices.Prism.Logging;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using AddressProvider.EGDVAddressProvider.Client;
using AddressProvider.EGDVAddressProvider.ViewModels;
using AddressProvider.EGDVAddressProvider.Views;
using JalneTro.Controls.Helper;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Helper;
using ElvoVo;
using Obritra.eGov.Iface.Contracts;

namespace AddressProvider.EGDVAddressProvider
{
    /// <summary>
    /// NonShared creation gives every importer a separate instance with its own view model; the Id
    /// metadata reuses the ID constant so the export and the Id property agree.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EGDVAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        /// <summary>
        /// Holds only the most recently built view, because the SearchMask getter replaces it on
        /// every read.
        /// </summary>
        internal Control searchMask;
        
        //eigene Felder
        //*************
        private readonly SearchMaskViewModel viewModel;

        //ENDE eigene Felder
        //******************

        public EGDVAddressProvider()
        {
            // Created once here, so every search mask view built later shares this view model and
            // its state.
            viewModel = new SearchMaskViewModel(this);
        }

        internal const string ID = "C6445223-DEBE-4817-9E50-E843F507C1BC";

        /// <summary>
        /// Parsed from ID on each read; ID must stay a valid GUID string or this getter throws
        /// FormatException.
        /// </summary>
        public Guid Id => new Guid(ID);

        public Control SearchMask
        {
            get
            {
                // A new view is built on every access, and all of them are bound to the same view
                // model.
                searchMask = new SearchMaskView { DataContext = viewModel };
                return searchMask;
            }
        }

        public string DisplayName
        {
            get
            {
                // Any exception from the view model yields an empty name instead of reaching the
                // caller.
                try
                {
                    return viewModel.DisplayName;
                }
                catch
                {
                    return "";
                }
            }
        }

        #region Events

        public event SeachResultHandler SearchResultEvent;

        public event ErrorResultHandler ErrorResultEvent;

        public event EventHandler BeginSearchEvent;

        public event EventHandler EndSearchEvent;

        internal void RaiseBeginSearch()
        {
            if (BeginSearchEvent != null)
            {
                BeginSearchEvent(this, EventArgs.Empty);
            }
        }

        internal void RaiseEndSearch()
        {
            if (EndSearchEvent != null)
            {
                EndSearchEvent(this, EventArgs.Empty);
            }
        }

        internal void RaiseSearchResult(List<ContactItem> items)
        {
            if (SearchResultEvent != null)
            {
                // Results are paired with the column mapping from the base class Properties, so
                // subscribers receive both together.
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, this.Properties.DetailsColumnMapping));
            }
        }

        internal void RaiseErrorResult(string errorTxt)
        {
            if (ErrorResultEvent != null)
            {
                ErrorResultEvent(this, ErrorResultArgs.NewArgs(errorTxt));
            }
        }

        #endregion

        #region IAddressSearchProvider Members

        int IAddressSearchProvider.Order
        {
            get { return Order; }
        }

        bool IAddressSearchProvider.IsActive
        {
            get { return IsActive; }
        }

        public XmlDocument AddressLayout
        {
            get
            {
                // Returning null supplies no custom address layout.
                return null;
            }
        }

        List<string> IAddressSearchProvider.VisibilityWhiteList
        {
            get { return VisibilityWhiteList; }
        }

        BitmapSource IAddressSearchProvider.Icon
        {
            get { return Icon; }
        }

        /// <summary>
        /// Gets the logger facade.
        /// </summary>
        [Import]
        internal ILoggerFacade Logger { get; set; }

        #endregion

        /// <summary>
        /// Called within the application startup phase once this instance should initialize itself. The configured values get handed over
        /// through <paramref name="configuration"/>.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void Init(XElement configuration)
        {
            // Base initialization runs first, so Icon may already hold a configured image before
            // the fallback below is applied.
            base.Init(configuration);

            //use ImageSource from settings if available, otherwise take the default one
            Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf(Resource.favicon);

            viewModel.SearchLabelTitle = GetConfigurationValue<string>(configuration, "Title", "");

            // The display name mirrors the title, so an empty or missing Title gives an empty
            // display name.
            viewModel.DisplayName = viewModel.SearchLabelTitle;

            // Tenant and Uri are later passed through DecryptSecretString in GetEgdvClient, so
            // configured values must be in the form that method accepts.
            Tenent = GetConfigurationValue<string>(configuration, "Tenant", "MND00013");
            Uri = GetConfigurationValue<string>(configuration, "Uri", "http://eservices.example/eServices/Village/GeverService");
        }

        internal string Tenent { get; set; }

        internal string Uri { get; set; }

        public override bool IsAvailable
        {
            get

            {
                // A new client is built on each read, so every availability check contacts the
                // service again.
                var client = GetEgdvClient();

                bool retVal = false;
                try
                {
                    // retVal is assigned before Initialize runs, and it stays false if IsAlive
                    // itself throws.
                    retVal = client.IsAlive();

                    if (retVal)
                    {
                        viewModel.Initialize();
                    }
                    // Close is reached only when no exception occurs; each catch below calls Abort
                    // instead.
                    client.Close();

                }
                catch (CommunicationException)
                {
                    // Service not reachable
                    client.Abort();
                }
                catch (TimeoutException)
                {
                    // Timeout
                    client.Abort();
                }
                catch (Exception)
                {
                    // Any other Exception
                    client.Abort();
                }

                return retVal;
            }
        }

        internal EgdvClient GetEgdvClient()
        {
            string egdvTenant, egdvUri;

            // The unprotected key lives only inside this using block and is disposed as soon as
            // both values are decrypted.
            using (PinnedArray key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                egdvTenant = Secure.DecryptSecretString(key, Tenent);
                egdvUri = Secure.DecryptSecretString(key, Uri);
            }

            return new EgdvClient(egdvTenant, egdvUri);
        }

    }
}
