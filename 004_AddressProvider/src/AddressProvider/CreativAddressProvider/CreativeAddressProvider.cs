/*
 * Plugs the Creativ web service into the host as an address search provider, exported through MEF
 * under a fixed id with a new instance per import. Init reads the configuration, parses the data
 * type list and gives it to the search view model, which preselects the first entry. IsAvailable
 * pings the service using the first data type and the configured credentials. The view model is
 * created once per provider and shared by every search mask. The internal Raise methods forward
 * begin, end, result and error notifications to subscribers of the public events. IsAvailable
 * reports false until Init has filled DataTypes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using AddressProvider.CreativAddressProvider.Client;
using AddressProvider.CreativAddressProvider.ViewModels;
using AddressProvider.CreativAddressProvider.Views;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using web.selvenix.com.creativDataWebService;

namespace AddressProvider.CreativAddressProvider
{
    [Export(typeof(IAddressSearchProvider))]
    [ExportMetadata("Id", ID)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CreativeAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        /// <summary>
        /// Also read by CreativeAddressProviderStorage.Id, which ties stored parts to this
        /// provider.
        /// </summary>
        internal new const string ID = "328E6C4E-549B-4108-8ED2-D76B7E422F6B";
        private readonly SearchMaskViewModel viewModel;
        internal Control searchMask;

        public CreativeAddressProvider()
        {
            // The view model receives this instance, and every search mask created later binds to
            // this one view model.
            viewModel = new SearchMaskViewModel(this);
        }

        public new Guid Id
        {
            get { return new Guid(ID); }
        }

        /// <summary>
        /// Each read builds a new view bound to the shared view model, so several masks show the
        /// same state, and searchMask holds only the most recent one.
        /// </summary>
        public new Control SearchMask
        {
            get
            {
                searchMask = new SearchMaskView
                {
                    DataContext = viewModel
                };

                return searchMask;
            }
        }

        public string DisplayName
        {
            get { return Resource.CreativeAddressProvider; }
        }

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

        /// <summary>
        /// Packs the items with Properties.DetailsColumnMapping; nothing happens when no handler is
        /// attached.
        /// </summary>
        internal void RaiseSearchResult(List<ContactItem> items)
        {
            if (SearchResultEvent != null)
            {
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
            }
        }

        internal void RaiseErrorResult(string errorTxt)
        {
            if (ErrorResultEvent != null)
            {
                ErrorResultEvent(this, ErrorResultArgs.NewArgs(errorTxt));
            }
        }

        #region Configuration

        public XmlDocument AddressLayout { get; private set; }

        public override void Init(XElement configuration)
        {
            base.Init(configuration);

            Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf(Resource.Creativ);
            // Without a DataType entry, the value "sevAddresses*" becomes the only data type, and
            // it is used as both ident and name.
            ParseDataType(GetConfigurationValue(configuration, "DataType", "sevAddresses*"));
            User = GetConfigurationValue(configuration, "User", string.Empty);
            Password = GetConfigurationValue(configuration, "Password", string.Empty);

            viewModel.Views = DataTypes;
            // Never null after parsing, because splitting any string yields at least one entry.
            viewModel.SelectedView = viewModel.Views.FirstOrDefault();
        }

        /// <summary>
        /// For example, "(a|Alpha)(b)" is trimmed to "a|Alpha)(b", has its ")" removed to give
        /// "a|Alpha(b", and splits into "a|Alpha" and "b". This yields the types (a, Alpha) and (b,
        /// b). Any pipe segments after the second are ignored.
        /// </summary>
        private void ParseDataType(string dataTypes)
        {
            var parts = dataTypes.Trim(new[] { '(', ' ', ')' }).Replace(")", "").Split('(');
            DataTypes = new List<CreativDataType>();

            foreach (var split in parts.Select(str => str.Split('|')))
            {
                DataTypes.Add(split.GetLength(0) != 1 ? new CreativDataType { Ident = split[0], Name = split[1] } : new CreativDataType { Ident = split[0], Name = split[0] });
            }
        }

        internal List<CreativDataType> DataTypes { get; set; }
        internal string Password { get; set; }
        internal string User { get; set; }
        /// <summary>
        /// Makes a live service call on every read. Any exception, whether from building the
        /// client, looking up credentials or the call itself, is traced and reported as false.
        /// </summary>
        public override bool IsAvailable
        {
            get
            {
                try
                {
                    if (DataTypes == null || DataTypes.Count <= 0)
                    {
                        return false;
                    }

                    using (var searchClient = new CreativClient(DataTypes.First().Ident, User, Password, Properties.Uri))
                    {
                        // The client's current Windows credential goes to
                        // Properties.ProxyCredentials. The result is cast with "as", so anything
                        // other than a NetworkCredential becomes null before it is assigned back.
                        var credentials = Properties.ProxyCredentials(searchClient.ChannelFactory.Credentials.Windows.ClientCredential) as NetworkCredential;
                        searchClient.ChannelFactory.Credentials.Windows.ClientCredential = credentials;

                        return searchClient.IsAlive();
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// These explicit interface members expose the base class values through
        /// IAddressSearchProvider.
        /// </summary>
        int IAddressSearchProvider.Order
        {
            get { return base.Order; }
        }

        bool IAddressSearchProvider.IsActive
        {
            get { return base.IsActive; }
        }

        List<string> IAddressSearchProvider.VisibilityWhiteList
        {
            get { return base.VisibilityWhiteList; }
        }

        System.Windows.Media.Imaging.BitmapSource IAddressSearchProvider.Icon
        {
            get { return base.Icon; }
        }
        #endregion
    }
}
