using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Shared.Contact;
using OutlookAddressbookProvider = AddressProvider.OutlookAddressProvider.OutlookAddressbookProvider;

namespace AddressProvider.OutlookAddressProvider
{
	using System.Xml;
	using AddressProvider.OutlookAddressProvider.ViewModels;
	using AddressProvider.OutlookAddressProvider.Views;

	/// <summary>
	/// Implements an <see cref="IAddressSearchProvider"/> to search outlook contacts.
	/// </summary>
	[Export(typeof(IAddressSearchProvider))]
	[ExportMetadata("Id", ID)]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class OutlookAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
	{
		#region Fields

		/// <summary>
		/// The unique id of the dll connector.
		/// </summary>
		internal const string ID = "A244D5EF-93F6-4A2C-9B62-F6DA64590B8C";

		/// <summary>
		/// The model which represents the state and behavior of the search.
		/// </summary>
		private readonly SearchMaskViewModel viewModel;

		/// <summary>
		/// A boolean which indicates whether the display of public addressbooks is allowed.
		/// </summary>
		private bool allowPublicAddressbooks;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OutlookAddressProvider"/> class.
		/// </summary>
		[ImportingConstructor]
		public OutlookAddressProvider(OutlookAddressbookProvider addressbookProvider)
		{
			this.viewModel = new SearchMaskViewModel(this, addressbookProvider);
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// Occurs when a search begins and the search result completely processed.
		/// </summary>
		public event SeachResultHandler SearchResultEvent;

		/// <summary>
		/// Occurs when error should be displayed in the result list.
		/// </summary>
		public event ErrorResultHandler ErrorResultEvent;

		/// <summary>
		/// Occurs when a search has started.
		/// </summary>
		public event EventHandler BeginSearchEvent;

		/// <summary>
		/// Occurs when the search result has completely processed (even if no valid results have
		/// been found).
		/// </summary>
		public event EventHandler EndSearchEvent;

		#endregion Events

		#region Public Properties

		/// <summary>
		/// Gets the Id of the search provider.
		/// </summary>
		/// <value>The Id of the search provider.</value>
		public Guid Id
		{
			get { return new Guid(ID); }
		}

		/// <summary>
		/// Gets the search Mask.
		/// </summary>
		/// <value>The search Mask.</value>
		public Control SearchMask
		{
			// Each read creates a new view, and all of those views share the same view model.
			get { return new SearchMaskView { DataContext = this.viewModel }; }
		}

		/// <summary>
		/// Gets the display name of the search provider.
		/// </summary>
		/// <value>The display name of the search provider.</value>
		public string DisplayName
		{
			get { return Resource.DisplayName; }
		}

		#endregion Public Properties

		#region Private Properties

		/// <summary>
		/// Gets or sets the logger.
		/// </summary>
		/// <value>
		/// The logger.
		/// </value>
		[Import]
		internal ILoggerFacade Logger { get; set; }

		/// <summary>
		/// Gets the layout of the address control.
		/// </summary>
		/// <value>The address layout.</value>
		public XmlDocument AddressLayout
		{
			get { return null; }
		}

		#endregion Private Properties

		#region Public Methods

		/// <summary>
		/// Raises the begin search event.
		/// </summary>
		internal void RaiseBeginSearch()
		{
			if (this.BeginSearchEvent != null)
				this.BeginSearchEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the end search event.
		/// </summary>
		internal void RaiseEndSearch()
		{
			if (this.EndSearchEvent != null)
				this.EndSearchEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the search results event.
		/// </summary>
		/// <param name="items">The items.</param>
		internal void RaiseSearchResults(List<ContactItem> items)
		{
			if (SearchResultEvent != null)
				SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
		}

		/// <summary>
		/// Raises the error results event.
		/// </summary>
		/// <param name="text">The text.</param>
		internal void RaiseErrorResults(string text)
		{
			if (ErrorResultEvent != null)
				ErrorResultEvent(this, ErrorResultArgs.NewArgs(text));
		}
		/// <summary>
		/// Initializes the provider.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		public override void Init(XElement configuration)
		{
			base.Init(configuration);
			// An icon set by the base configuration is kept, and the bundled Outlook bitmap is
			// used only as a fallback.
			Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf(Resource.outlook);

			// A missing or empty element defaults to "true". A value that cannot be parsed, such
			// as "yes", also ends as true, because the failed TryParse is followed by an explicit
			// reset.
			if (!bool.TryParse(GetConfigElement(configuration, "AllowPublicAddressbooks", "true"), out allowPublicAddressbooks))
				AllowPublicAddressbooks = true;

			var whitelistElement = configuration.Element("WhitelistedAddressbooks");
			// Without a WhitelistedAddressbooks element the list stays null, which is not the same
			// as an empty list. An element with no Name children gives an empty list.
			if (whitelistElement != null)
				WhitlistedAddressbookNames = whitelistElement.Elements("Name").Select(element => element.Value).ToList();

			var selectedElement = configuration.Element("SelectedAddressbook");
			if (selectedElement != null)
			{
				var nameElement = selectedElement.Element("Name");
				// The preselection is taken only from a Name child. A SelectedAddressbook element
				// without one leaves the earlier value unchanged.
				if (nameElement != null)
					PreselectedAddressbookName = nameElement.Value;
			}

			// Every search field is reset to empty on each Init, so values from an earlier
			// configuration do not carry over.
			this.viewModel.City = "";
			this.viewModel.Company = "";
			this.viewModel.Country = "";
			this.viewModel.FirstName = "";
			this.viewModel.LastName = "";
			this.viewModel.Street = "";
			this.viewModel.Zip = "";
		}

		/// <summary>
		/// Gets the config element.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <param name="element">The element.</param>
		/// <param name="defaultVal">The default value.</param>
		/// <returns>The config element.</returns>
		public string GetConfigElement(XElement configuration, string element, string defaultVal)
		{
			if (configuration == null)
				return defaultVal;
			var value = (string)configuration.Element(element);
			// An empty element is treated as missing and falls back to defaultVal.
			return string.IsNullOrEmpty(value) ? defaultVal : value;
		}

		#endregion Public Methods

		#region Implementation of IAddressSearchProvider

		/// <summary>
		/// Gets a value indicating whether the outlook search is available.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is available; otherwise, <c>false</c>.
		/// </value>
		public override bool IsAvailable
		{
			get
			{
				// Outlook is checked first so that the view model's address book loading runs only
				// when Outlook is present. That loading may happen on every read of this property.
				return ApplicationHelper.OutlookApplication != null && this.viewModel.InitializeAddressBooks();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the provider shows public addressbooks.
		/// </summary>
		public bool AllowPublicAddressbooks
		{
			get { return this.allowPublicAddressbooks; }
			set { this.allowPublicAddressbooks = value; }
		}

		/// <summary>
		/// List of names of allowed Addressbooks.
		/// </summary>
		public List<string> WhitlistedAddressbookNames { get; set; }

		/// <summary>
		/// Name of the predefined Addressbook.
		/// </summary>
		public string PreselectedAddressbookName { get; set; }

		#region Hides provider-properties

		/// <summary>
		/// These explicit implementations pass the interface members through to the base class
		/// values, even where members on this class might hide them.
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

		BitmapSource IAddressSearchProvider.Icon
		{
			get { return base.Icon; }
		}

		#endregion Hides provider-properties

		#endregion Implementation of IAddressSearchProvider
	}
}
