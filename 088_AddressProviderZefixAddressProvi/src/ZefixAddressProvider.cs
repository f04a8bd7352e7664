/*
 * Exports a company-register address search provider through MEF, with NonShared creation, so each
 * import gets its own instance and view model. Init reads the encrypted service credentials from
 * configuration. IsAvailable probes the service URL with those credentials before the host offers
 * the provider. The view model runs the search itself and reports back through the internal Raise
 * methods, which forward to the public events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using AddressProvider.ZefixAddressProvider.Properties;
using AddressProvider.ZefixAddressProvider.Views;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Helper;

namespace AddressProvider.ZefixAddressProvider
{
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZefixAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        private readonly ViewModel.SearchMaskViewModel viewModel;

        internal const string ID = "AAA2E7F3-9E1E-4F1D-963F-C49C4886EAFD";

        internal string ServiceUser { get; set; }
        internal string ServicePassword { get; set; }

        public ZefixAddressProvider()
        {
            viewModel = new ViewModel.SearchMaskViewModel(this);
        }

        #region IAddressProvider 

        /// <summary>
        /// Parsed from the constant on each access, so it matches the exported "Id" metadata.
        /// </summary>
        public Guid Id => new Guid(ID);

        /// <summary>
        /// Each access creates a new view, but every view binds to the same view model and so
        /// shares its search state.
        /// </summary>
        public Control SearchMask => new SearchMaskView { DataContext = viewModel };

        public string DisplayName => Resource.DisplayName;

        public override bool IsAvailable
        {
            get
            {
                // Returns false without any network call when the provider is inactive, no network
                // adapter is available or either encrypted credential is blank.
                if (!IsActive || !NetworkAdapterStatus.IsAvailable || String.IsNullOrWhiteSpace(ServiceUser) || String.IsNullOrWhiteSpace(ServicePassword))
                    return false;

                // On each failure the timeout grows by 3000 ms until it reaches 15000. Starting at
                // 5000, attempts run at 5000, 8000, 11000 and 14000 before the loop gives up. A
                // timeout already at 15000 still gets one attempt.
                int timeout = Properties.Timeout;

                do
                {
                    try
                    {
                        using (WebDownload webDownload = new WebDownload(timeout) { UseDefaultCredentials = true })
                        {
                            var credential = Properties.ProxyCredentials(webDownload.Credentials);
                            webDownload.Proxy.Credentials = credential;
                            
                            using (var unprotectedSymKey = KeyContainerEx.SymmetricKey.GetUnprotected())
                            {
                                credential = new System.Net.NetworkCredential(Secure.DecryptSecretString(unprotectedSymKey, ServiceUser),
                                    Secure.DecryptSecretString(unprotectedSymKey, ServicePassword));
                            }
                            webDownload.Credentials = credential;
                            
                            var serviceUrl = String.IsNullOrEmpty(Properties.Uri) ? Settings.Default.ZefixServiceUri : Properties.Uri;
                            var result = webDownload.DownloadData(serviceUrl);
                            // Any non-empty response counts as available, whatever its content.
                            return result != null && result.Length > 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        timeout += 3000;
                        Trace.TraceError(ex.ToString());
                    }
                } while (timeout < 15000);
                return false;
            }
        }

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
            // Passes the configured details column mapping along with the contacts.
            SearchResultEvent?.Invoke(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResults(string text)
        {
            ErrorResultEvent?.Invoke(this, ErrorResultArgs.NewArgs(text));
        }

        public XmlDocument AddressLayout => null;

        public override void Init(XElement configuration)
        {
            base.Init(configuration);

            // An icon set by base configuration is kept; otherwise the bundled image is converted
            // to a WPF bitmap.
            Icon = Icon ?? Resource.zefix.ConvertGdiToWpf();
            // Resetting the name clears any earlier search text and refreshes the command's
            // enabled state.
            viewModel.Name = "";
            ServiceUser = GetConfigurationValue(configuration, "ServiceUser", String.Empty);
            ServicePassword = GetConfigurationValue(configuration, "ServicePassword", String.Empty);
        }

        /// <summary>
        /// These explicit interface members forward to the base class's values.
        /// </summary>
        int IAddressSearchProvider.Order => Order;
        bool IAddressSearchProvider.IsActive => IsActive;
        List<string> IAddressSearchProvider.VisibilityWhiteList => VisibilityWhiteList;
        System.Windows.Media.Imaging.BitmapSource IAddressSearchProvider.Icon => Icon;

        #endregion

    }
}
