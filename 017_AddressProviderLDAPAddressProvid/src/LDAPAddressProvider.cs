/*
 * Exposes an LDAP directory as an address search source for a MEF-composed host. Init reads
 * connection, filter, paging and address-book settings from an XML configuration. IsAvailable
 * loads the address-book groups once and hands them to the search mask view model. That view model
 * runs the actual searches with the settings stored here and reports back through the Raise
 * methods, which fire the begin, end, result and error events the host subscribes to. The view
 * model is created in the constructor and shared by every SearchMask view this class builds, and
 * the stored credentials are decrypted in SetUserAndPw whenever a connection is opened.
 */
using AddressProvider.LDAPAddressProvider.ViewModels;
using AddressProvider.LDAPAddressProvider.Views;
using Microsoft.Practices.Prism.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;

namespace AddressProvider.LDAPAddressProvider
{
	/// <summary>
	/// NonShared gives every importer its own instance, so each one has its own view model and its
	/// own loaded-address-book flag.
	/// </summary>
	[Export(typeof(IAddressSearchProvider))]
	[ExportMetadata("Id", ID)]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class LDAPAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
	{
		private readonly SearchMaskViewModel viewModel;
		internal const string ID = "00BA9804-2430-4585-AE60-FCCA29909781";
		/// <summary>
		/// Set as soon as GetAddressbooks has returned, so IsAvailable queries the directory only
		/// until a load gets that far.
		/// </summary>
		private bool addressbooksLoaded;

		public event SeachResultHandler SearchResultEvent;
		public event ErrorResultHandler ErrorResultEvent;
		public event EventHandler BeginSearchEvent;
		public event EventHandler EndSearchEvent;

		[Import]
		internal ILoggerFacade Logger { get; set; }

		public LDAPAddressProvider()
			: base()
		{
			// The view model keeps this instance to read settings and raise events, and it
			// subscribes to the begin and end events in its own constructor.
			viewModel = new SearchMaskViewModel(this);

		}

		#region IAddressSearchProvider Members

		public Guid Id
		{
			get
			{
				return new Guid(ID);
			}
		}

		int IAddressSearchProvider.Order
		{
			get { return base.Order; }
		}

		bool IAddressSearchProvider.IsActive
		{
			get
			{
				return base.IsActive;
			}
		}

		List<string> IAddressSearchProvider.VisibilityWhiteList
		{
			get { return base.VisibilityWhiteList; }
		}

		public Control SearchMask
		{
			get
			{
				// A new view is built on each read, and all of them share the single view model.
				var view = new SearchMaskView {DataContext = viewModel};
				viewModel.SearchMask = view;
				return view;
			}
		}

		public string DisplayName
		{
			get
			{
				// Assigning only raises a change notification; the view model's getter reads this
				// property back.
				viewModel.DisplayName = "LDAP Address Provider";
				return "LDAP Address Provider";
			}
		}

		BitmapSource IAddressSearchProvider.Icon
		{
			get { return base.Icon; }
		}
		#endregion

		public string LDAP { get; set; }

		public AuthenticationTypes AuthenticationType { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public XElement ContactMapping { get; set; }

		public string SearchFilter { get; set; }

		public int MaxResults { get; set; }

		public bool LoadParentData { get; set; }

		public string AddressBookFilter { get; set; }

		public string AddressBookId { get; set; }

		public string AddressBookDisplayName { get; set; }

		public string AddressBookGlobalName { get; set; }

		public bool AddressBookAddGlobal { get; set; }

		public string DefaultSelectedAddressBookName { get; set; }

		public override bool IsAvailable
		{
			get
			{
				try
				{
					// Only calls made before a completed load contact the directory. A throw from
					// the lookup or from the view model update lands in the catch, and the
					// provider then reports itself unavailable.
					if (!addressbooksLoaded)
					{
						var addressbooks = GetAddressbooks();
						addressbooksLoaded = true;
						viewModel.UpdateAddressbooks(addressbooks);
					}

					//If everything went well
					return addressbooksLoaded;
				}
				catch (Exception e)
				{
					// Failures are logged as warnings rather than rethrown, so the host only sees
					// false.
					Logger.Log(string.Format("{0}:{1}", DisplayName, e.Message), Category.Warn, Priority.None);
					return false;
				}
			}
		}

		public override void Init(XElement configuration)
		{
			base.Init(configuration);
			viewModel.SearchLabel = GetConfigurationValue(configuration, "DisplayName", "LDAP-Suche");
			// Keeps an icon the base may already have set; otherwise the embedded bitmap is
			// converted for WPF.
			Icon = Icon ?? GdiToWpfConverter.ConvertGdiToWpf(Resource.LDAP);
			viewModel.Icon = Icon;
			LDAP = GetConfigurationValue(configuration, "LDAP", string.Empty);
			// Enum.Parse accepts a single name such as Secure or comma-joined flag names; an
			// unknown name throws out of Init.
			AuthenticationType =
				(AuthenticationTypes) Enum.Parse(typeof (AuthenticationTypes),
					GetConfigurationValue(configuration, "AuthenticationType", "Secure"));
			UserName = GetConfigurationValue(configuration, "LDAPUserName", string.Empty);
			// Both credentials are stored encrypted; SetUserAndPw decrypts them for each
			// connection.
			Password = GetConfigurationValue(configuration, "LDAPPassword", string.Empty);
			ContactMapping = GetConfigurationValue(configuration, "ContactMapping", XElement.Parse(Resource.ContactMapping));
			// Format placeholders are {0} for the address book id in memberOf, then {1} company,
			// {2} given name, {3} surname, {4} street, {5} postal code, {6} locality and {7} user
			// principal name. Each field clause also matches entries that lack the attribute, and
			// an empty field yields for example (company=*), which filters nothing. The view model
			// enables an input only if its placeholder occurs in this filter.
			SearchFilter =
				GetConfigurationValue(configuration, "SearchFilter",
					"(&(objectClass=person)(memberOf={0})(|(!(company=*))(company={1}*))(|(!(givenName=*))(givenName={2}*))(|(!(sn=*))(sn={3}*))(|(!(streetAddress=*))(streetAddress={4}*))(|(!(postalCode=*))(postalCode={5}*))(|(!(l=*))(l={6}*))(|(!(userPrincipalName=*))(userPrincipalName={7}*)))");
			// A value of 0 or less means paged retrieval with no size cap; the rule is spelled out
			// in GetAddressbooks.
			MaxResults = GetConfigurationValue(configuration, "MaxResults", 1000);
			LoadParentData = GetConfigurationValue(configuration, "LoadParentData", false);
			AddressBookFilter = GetConfigurationValue(configuration, "AddressBookFilter", "(objectClass=group)");
			AddressBookId = GetConfigurationValue(configuration, "AddressBookId", "distinguishedName");
			AddressBookDisplayName = GetConfigurationValue(configuration, "AddressBookDisplayName", "displayName");
			AddressBookGlobalName = GetConfigurationValue(configuration, "AddressBookGlobalName", "Alle");
			AddressBookAddGlobal = GetConfigurationValue(configuration, "AddressBookAddGlobal", true);
			DefaultSelectedAddressBookName = GetConfigurationValue(configuration, "DefaultSelectedAddressBookName", "Alle");

			//Clear user Input on start
			viewModel.Company = string.Empty;
			// Each of these setters also re-evaluates the search command's can-execute state.
			viewModel.FirstName = string.Empty;
			viewModel.LastName = string.Empty;
			viewModel.Street = string.Empty;
			viewModel.Zip = string.Empty;
			viewModel.City = string.Empty;
			viewModel.UserId = string.Empty;
		}

		/// <summary>
		/// A null configuration or a missing element (null from the two-argument lookup) gives the
		/// default. A present but blank element gives an empty string instead, so an empty
		/// &lt;LDAP/&gt; overrides a non-empty default.
		/// </summary>
		public string GetConfigurationValue(
			XElement configuration, string elementName, string defaultVal)
		{
			if (configuration == null)
			{
				return defaultVal;
			}
			var val = GetConfigurationValue(configuration, elementName);
			if (val == null)
			{
				return defaultVal;
			}
			if (string.IsNullOrWhiteSpace(val))
			{
				return string.Empty;
			}
			try
			{
				// Converting a string to string returns it unchanged; any failure falls back to
				// the default.
				var cval = Convert.ChangeType(val, typeof(string));
				return cval == null ? defaultVal : (string)cval;
			}
			catch (Exception)
			{
				return defaultVal;
			}
		}

		/// <summary>
		/// Returns the named child element itself, or parses its text when that element holds the
		/// mapping HTML-encoded; errors are traced and the default is used.
		/// </summary>
		public XElement GetConfigurationValue(
			XElement configuration, string elementName, XElement defaultVal)
		{
			if (configuration == null)
			{
				return defaultVal;
			}
			try
			{
				var val = GetConfigurationXElement(configuration, elementName);
				if (val != null)
				{
					// ToString escapes markup found in text content, so an encoded mapping shows
					// up as &lt;ContactMapping&gt;, while a directly embedded element does not.
					if (val.ToString().Contains("&lt;" + elementName + "&gt;"))
					{
						Trace.TraceWarning("New Feature: ContactMapping Config doesn't need to be HTML encoded anymore, just embed the element in the config, e.g. <ContactMapping><ContactElement.../></ContactMapping> instead of &lt;ContactMapping&gt;.");
						// Value holds the decoded markup, which is parsed into the real mapping
						// element.
						return XElement.Parse(val.Value);
					}
					return val;
				}
				return defaultVal;
			}
			catch (Exception exc)
			{
				Trace.TraceError("Config Error on mapping: " + exc.ToMessageStack());
				return defaultVal;
			}
		}

		#region methods

		/// <summary>
		/// Each Raise method invokes its event only when there is a subscriber.
		/// </summary>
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
		/// Results are sent together with the details column mapping taken from the base
		/// Properties.
		/// </summary>
		internal void RaiseSearchResults(List<ContactItem> items)
		{
			if (SearchResultEvent != null)
				SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
		}

		internal void RaiseErrorResults(string text)
		{
			if (ErrorResultEvent != null)
				ErrorResultEvent(this, ErrorResultArgs.NewArgs(text));
		}

		public XmlDocument AddressLayout
		{
			get
			{
				//No Details available
				return null;
			}
		}

		/// <summary>
		/// Returns (id, display name) pairs, or null when no LDAP path is set. On directory errors
		/// the error is traced and rethrown.
		/// </summary>
		private List<Tuple<string, string>> GetAddressbooks()
		{
			if (string.IsNullOrEmpty(LDAP))
			{
				return null;
			}
			var addressbooks = new List<Tuple<string, string>>();
			try
			{
				// Credentials are applied only when a user name is configured; otherwise the entry
				// binds with the current security context and the configured authentication type.
				var ldapConnection = new DirectoryEntry(LDAP);
				ldapConnection.AuthenticationType = AuthenticationType;
				if (!string.IsNullOrWhiteSpace(UserName))
				{
					SetUserAndPw(ldapConnection);
				}

				var searcher = new DirectorySearcher(ldapConnection, AddressBookFilter);
				// A MaxResults of 1 to 1000 caps the result count without paging. Above 1000 it
				// becomes the page size with no cap, so 5000 pages in 5000s. A value of 0 or less
				// pages in 1000s with no cap. Search in the view model repeats this rule.
				if (MaxResults > 0)
				{
					if (MaxResults <= 1000)
					{
						searcher.SizeLimit = MaxResults;
						searcher.PageSize = 0;
					}
					else
					{
						searcher.SizeLimit = 0;
						searcher.PageSize = MaxResults;
					}
				}
				else
				{
					searcher.SizeLimit = 0;
					searcher.PageSize = 1000;
				}

				var searchResults = searcher.FindAll();

				if (searchResults.Count > 0)
				{
					// Groups lacking either the display-name attribute or the id attribute are
					// skipped, and only the first value of each is used.
					foreach (SearchResult sr in searchResults)
					{
						var name = sr.Properties[AddressBookDisplayName];
						if (name.Count > 0)
						{
							// ReSharper disable once PossibleNullReferenceException
							var displayName = Convert.ToString(name[0]);
							name = sr.Properties[AddressBookId];
							if (name.Count > 0)
							{
								// ReSharper disable once PossibleNullReferenceException
								var addressBookId = Convert.ToString(name[0]);
								// ReSharper disable once AssignNullToNotNullAttribute
								addressbooks.Add(new Tuple<string, string>(addressBookId, displayName));
							}
						}
					}
				}
				// ReSharper disable once PossibleNullReferenceException
				addressbooks.Sort();
				// Sort orders the tuples by id first and display name second. The global entry is
				// inserted after sorting so that it stays first, and its '*' id turns the memberOf
				// clause into a match on any group membership.
				if (AddressBookAddGlobal)
				{
					addressbooks.Insert(0, new Tuple<string, string>("*", AddressBookGlobalName));
				}
			}
			catch (DirectoryServicesCOMException comException)
			{
				// The extended COM message is logged before rethrowing, so IsAvailable's catch
				// still sees the failure.
				Trace.TraceError("{0}: Could not connect to '{1}' Error:{2}", DisplayName, LDAP, comException.ExtendedErrorMessage);
				throw;

			}
			catch
			{
				Trace.TraceError("{0}: Could not connect to '{1}'", DisplayName, LDAP);
				throw;

			}
			return addressbooks;
		}
		#endregion
		/// <summary>
		/// The unprotected key is disposed when the using block ends; the decrypted values remain
		/// only on the DirectoryEntry.
		/// </summary>
		internal void SetUserAndPw(DirectoryEntry ldapConnection)
		{
			using (var unprotected = KeyContainerEx.SymmetricKey.GetUnprotected())
			{
				ldapConnection.Username = Secure.DecryptSecretString(unprotected, UserName);
				ldapConnection.Password = Secure.DecryptSecretString(unprotected, Password);
			}
		}
	}
}
