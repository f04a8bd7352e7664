/*
 * Supplies an address search provider to the host through MEF, with a new instance for each
 * import. Init reads the endpoint, credentials, service version and the default for the
 * all-address-types flag, decides availability and builds the search view model through
 * SearchMaskViewModelBuilder. When no search parameters are configured, Init adds defaults, with
 * three more for version 2018. The builder reports a search back through the internal Raise
 * methods in the order begin, then result or error, then end. Init must run before SearchMask is
 * read, because the view model is only set there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AddressProvider.NestAddressProvider.ViewModels;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;

namespace AddressProvider.NestAddressProvider
{
    /// <summary>
    /// The ID constant is exported as metadata under the key "Id", next to the instance's Guid
    /// property.
    /// </summary>
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NestAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        /// <summary>
        /// Created in Init; before Init has run, SearchMask binds its view to null.
        /// </summary>
        private GenericSearchMaskViewModel _genericViewModel;
        /// <summary>
        /// Also parsed by the Id property, so it must stay in a format that the Guid constructor
        /// accepts.
        /// </summary>
        internal const string ID = "B16EC67C-444E-46DC-A659-93E95BB4EB4D";
        /// <summary>
        /// Gets the addressprovider id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public Guid Id => new Guid(ID);

        /// <summary>
        /// Holds only the view created by the most recent read of SearchMask.
        /// </summary>
        internal System.Windows.Controls.Control _searchMask;

        /// <summary>Gets or sets the logger.</summary>
        [Import]
        internal ILoggerFacade Logger { get; set; }

        /// <inheritdoc />
        public System.Windows.Controls.Control SearchMask
        {
            get
            {
                // Every read creates a new view, but all of them share one view model, so the
                // values entered are shared as well.
                _searchMask = new JalneTro.Core.AddressProviders.GenericSearchMaskView { DataContext = _genericViewModel };
                return _searchMask;
            }
        }

        /// <summary>
        /// Gets the displayname of this addressprovider.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; private set; }

        /// <inheritdoc />
        /// <summary>
        /// Occurs when [search result event].
        /// </summary>
        public event SeachResultHandler SearchResultEvent;

        /// <inheritdoc />
        /// <summary>
        /// Occurs when [error result event].
        /// </summary>
        public event ErrorResultHandler ErrorResultEvent;

        /// <inheritdoc />
        /// <summary>
        /// Occurs when [begin search event].
        /// </summary>
        public event EventHandler BeginSearchEvent;

        /// <inheritdoc />
        /// <summary>
        /// Occurs when [end search event].
        /// </summary>
        public event EventHandler EndSearchEvent;

        #region property

        /// <summary>
        /// Starts as true and is replaced only when the configuration value parses as a bool. The
        /// builder sends it when the AlleAdressarten parameter carries no bool value.
        /// </summary>
        internal bool AlleAdressartenDefault { get; set; } = true;

        #endregion


        /// <summary>Raises the begin search.</summary>
        internal void RaiseBeginSearch()
        {
            if (BeginSearchEvent != null)
            {
                BeginSearchEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>Raises the end search.</summary>
        internal void RaiseEndSearch()
        {
            if (EndSearchEvent != null)
            {
                EndSearchEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The results are sent together with DetailsColumnMapping. With no subscriber, the items
        /// are dropped.
        /// </summary>
        internal void RaiseSearchResult(List<ContactItem> items)
        {
            if (SearchResultEvent != null)
            {
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, DetailsColumnMapping));
            }
        }

        internal void RaiseErrorResult(string errorTxt)
        {
            if (ErrorResultEvent != null)
            {
                ErrorResultEvent(this, ErrorResultArgs.NewArgs(errorTxt));
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets the address layout.
        /// </summary>
        /// <value>
        /// The address layout.
        /// </value>
        public XmlDocument AddressLayout { get; private set; }

        #region Configuration

        /// <summary>Gets or sets the uri.</summary>
        /// <value>The uri.</value>
        internal string Uri { get; set; }

        /// <summary>Gets or sets the name of the user.</summary>
        /// <value>The name of the user.</value>
        internal string UserName { get; set; }
        
        /// <summary>Gets or sets the password.</summary>
        /// <value>The password.</value>
        internal string Password { get; set; }

        /// <summary>Gets or sets a value which indicates whether a Nest sg Version 2018 is configured.</summary>
        /// <value>If true, Nest 2018 is configured.</value>
        internal bool IsNestVersion2018 { get; set; }

        /// <summary>
        /// Gets or sets the mapping for the AdressID.
        /// </summary>
        /// <value>
        /// The mapping for the Details.
        /// </value>
        internal string DetailsColumnMapping { get; set; }
        #endregion

        /// <summary>
        /// Init reads configuration values by name and builds the search mask. Missing keys fall
        /// back to the defaults shown.
        /// </summary>
        public override void Init(XElement configuration)
        {
            base.Init(configuration);
            // A custom icon is kept; the embedded Nest image is only used when none is set.
            Icon = Icon ?? Resource.Nest.ConvertGdiToWpf();

            // get base configuration
            Uri = GetConfigurationValue(configuration, "Uri", "http://localhost:8088/mockBasicHttpBinding_IBasisService");
            UserName = GetConfigurationValue(configuration, "UserName", string.Empty);
            Password = GetConfigurationValue(configuration, "Password", string.Empty);
            // Only the exact text "2018" enables the extra request fields. For example, "2019" or
            // " 2018" gives false.
            IsNestVersion2018 = GetConfigurationValue(configuration, "NestVersion", string.Empty) == "2018";

            bool allAddressTypes;
            // An empty or invalid value fails TryParse and leaves the default of true in place.
            if (bool.TryParse(GetConfigurationValue(configuration, "AlleAdressartenDefault", string.Empty), out allAddressTypes))
            {
                AlleAdressartenDefault = allAddressTypes;
            }

            // Relative URIs pass this check. An empty UserName or Password makes the provider
            // unavailable, whatever the URI is.
            IsAvailable = System.Uri.IsWellFormedUriString(Uri, UriKind.RelativeOrAbsolute) &&
                          !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password);
            DisplayName = GetConfigurationValue(configuration, "Title", Resource.NestAddressProvider);
            
            if (string.IsNullOrEmpty(Properties.DetailsColumnMapping))
            {
                // When no mapping is configured, the path picks the extended field whose Key is
                // 'Dynamic.Adressart'.
                DetailsColumnMapping = "./ExtendentFields/Item[@Key='Dynamic.Adressart']";
            }
            else
            {
                DetailsColumnMapping = Properties.DetailsColumnMapping;
            }

            // The builder creates the view model and wires its own Search and CanSearch into it.
            // Its GenericViewModel is taken as the shared view model.
            var searchViewModelBuilder = new SearchMaskViewModelBuilder(this);
            _genericViewModel = searchViewModelBuilder.GenericViewModel;
            // Configured search parameters take precedence. The defaults below are only used when
            // this list is null or empty.
            _genericViewModel.SearchParameters = Properties.SearchParameters;

            if (_genericViewModel.SearchParameters == null 
                || !_genericViewModel.SearchParameters.Any())
            {
                // The defaults use Sort values 1 to 4 and 6. Each one lists its own name in
                // Fields, which is how FindSearchParameter matches them.
                var defaultSearchParameters = new List<JalneTro.Extensions.AddressProvider.SearchParameter>
                    {
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "Vorname", Label = Resource.SearchContactPersionFirstname, Type = "String", Sort = 1, Fields = new List<string> {"Vorname"}},
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "Name", Label = Resource.SearchContactPersionLastname, Type = "String", Sort = 2, Fields = new List<string> {"Name"}},
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "Geburtsdatum", Label = Resource.SearchContactPersionBirthday, Type = "Date", Sort = 3, Fields = new List<string> {"Geburtsdatum"}},
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "StrasseHaus", Label = Resource.SearchContactPersionStreetHouse, Type = "String", Sort = 4, Fields = new List<string> {"StrasseHaus"}},
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "ID_Subjekt", Label = Resource.SearchContactPersionSubjectID, Type = "Long", Sort = 6, Fields = new List<string> {"ID_Subjekt"}}
                    };

                if (IsNestVersion2018)
                {
                    // PLZ and Ortsname both use Sort 5 and fill the gap between 4 and 6. Ortsname
                    // has an empty label and its own width.
                    defaultSearchParameters.AddRange(new List<JalneTro.Extensions.AddressProvider.SearchParameter>
                    {
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "PLZ", Label = Resource.SearchContactPersonZipCodeCity, Type = "String", Sort = 5, Fields = new List<string> { "PLZ" }, Length = 6},
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "Ortsname", Label = "", Type = "String", Sort = 5, Fields = new List<string> { "Ortsname" }, Length = 100, Width = 130},
                        new JalneTro.Extensions.AddressProvider.SearchParameter
                            {Name = "AlleAdressarten", Label = Resource.SearchContactPersonAllAddressTypes, Type = "Boolean", Sort = 7, Fields = new List<string> { "AlleAdressarten" } }
                    });
                }

                _genericViewModel.SearchParameters = defaultSearchParameters;
            }

            // Applies to configured and default parameters alike. SingleOrDefault throws
            // InvalidOperationException if two parameters are named AlleAdressarten.
            var alleAdressarten = _genericViewModel.SearchParameters.SingleOrDefault(x => x.Name == "AlleAdressarten");
            if (alleAdressarten != null)
            {
                // Sets the starting value of the checkbox to the configured default.
                alleAdressarten.Value = AlleAdressartenDefault;
            }
        }
    }
}
