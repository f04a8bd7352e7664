/*
 * Exposes an address search source to the host through MEF, creating a new instance for each
 * import. Init reads the configuration, sets a fallback icon, clears the search fields and loads
 * the API key list. The provider counts as available only when it is active, the network is up and
 * at least one key is loaded. The view model built in the constructor runs the searches and
 * reports back through the internal Raise methods, which forward to the public begin, end, result
 * and error events.
 */
using AddressProvider.TelSearchCHAddressProvider.ViewModels;
using AddressProvider.TelSearchCHAddressProvider.Views;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace AddressProvider.TelSearchCHAddressProvider {
    /// <inheritdoc/>
    [ Export (typeof (IAddressSearchProvider))]
    [ ExportMetadata ("Id", ID)]
    [ PartCreationPolicy (CreationPolicy.NonShared)]
    public class TelSearchCHAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider {
        /// <summary>
        /// Shared by every view that SearchMask returns, so the entered search text survives when
        /// the control is recreated.
        /// </summary>
        private readonly SearchMaskViewModel viewModel;

        /// <summary>
        ///     Initializes TelSearchAddressProvider.
        /// </summary>
        public TelSearchCHAddressProvider () {
            viewModel = new SearchMaskViewModel (this);
        }

        internal const string ID = "D66AA3D8-B184-4AED-BE93-6AA86FA1867E";

        /// <summary>
        /// Holds the encrypted key strings from configuration; it is null until Init runs, which
        /// keeps IsAvailable false.
        /// </summary>
        internal List <string> ApiKeys { get; private set; }

        /// <inheritdoc/>
        public Guid Id => new Guid (ID);

        /// <inheritdoc/>
        public Control SearchMask =>
            new SearchMaskView {
                DataContext = viewModel
            };

        /// <inheritdoc/>
        public string DisplayName => Resource.DisplayName;

        /// <inheritdoc/>
        public override bool IsAvailable => IsActive && NetworkAdapterStatus.IsAvailable && ApiKeys != null && ApiKeys.Count != 0;

        /// <inheritdoc/>
        public event SeachResultHandler SearchResultEvent;

        /// <inheritdoc/>
        public event ErrorResultHandler ErrorResultEvent;

        /// <inheritdoc/>
        public event EventHandler BeginSearchEvent;

        /// <inheritdoc/>
        public event EventHandler EndSearchEvent;

        internal void RaiseBeginSearch () {
            BeginSearchEvent?.Invoke (this, EventArgs.Empty);
        }

        internal void RaiseEndSearch () {
            EndSearchEvent?.Invoke (this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the results together with the configured detail-column mapping, so the host can
        /// lay out the extra fields.
        /// </summary>
        internal void RaiseSearchResults (List <JalneTro.Shared.Contact.ContactItem> items) {
            SearchResultEvent?.Invoke (this, SearchResultArgs.NewArgs (items, Properties.DetailsColumnMapping));
        }

        internal void RaiseErrorResults (string text) {
            ErrorResultEvent?.Invoke (this, ErrorResultArgs.NewArgs (text));
        }

        /// <summary>
        /// Picks one key at random from those not yet excluded, and returns null when no keys are
        /// loaded or every key is excluded. Example: with keys A, B, C and excluded [B], the pick
        /// is between A and C.
        /// </summary>
        internal string GetRandomApiKey (List <string> excludedKeys) {
            if (ApiKeys == null || ApiKeys.Count == 0) {
                return null;
            }

            var keys = excludedKeys == null ? ApiKeys : ApiKeys.Where (x => !excludedKeys.Contains (x)).ToList ();
            return !keys.Any () ? null : keys[RandomEx.R.Next (keys.Count)];
        }

        /// <inheritdoc/>
        public XmlDocument AddressLayout => null;

        /// <inheritdoc/>
        public override void Init (XElement configuration) {
            base.Init (configuration);

            // Keeps any icon that is already set; otherwise the embedded bitmap is converted for
            // WPF.
            Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf (Resource.search_ch);

            viewModel.What = "";
            viewModel.Where = "";

            ApiKeys = GetConfigurationValues (configuration, "ApiKey");
        }

        /// <inheritdoc/>
        [ Import]
        public ILoggerFacade Logger { get; set; }
    }
}
