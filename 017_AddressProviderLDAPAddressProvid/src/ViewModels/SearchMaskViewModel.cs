/*
 * Backs the LDAP search form by holding the entered field values and the address-book list. Its
 * Search command builds an LDAP filter from the provider's SearchFilter, queries the directory,
 * and turns each hit into XML that the provider's contact mapping converts into contact items.
 * Connection, paging and mapping settings are read from the provider on every search, and results
 * or errors go back through the provider's Raise methods. The provider's begin and end events
 * toggle the flag that decides whether the command may execute. The address-book list arrives
 * through UpdateAddressbooks, which also picks the initial selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml;

using JalneTro.Controls.Prism;

using System.Windows.Media.Imaging;
using System.DirectoryServices;
using System.Xml.Linq;
using JalneTro.Controls;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;

namespace AddressProvider.LDAPAddressProvider.ViewModels
{
    public class SearchMaskViewModel : BaseModel
    {
	    private readonly LDAPAddressProvider provider;
	    /// <summary>
	    /// Holds (id, display name) pairs. The view sees only the display names, while the search
	    /// uses the id of the selected pair.
	    /// </summary>
	    private List<Tuple<string, string >> addressbooks;
	    private Tuple<string,string> selectedAddressbook;

	    private string searchLabel;
	    private string company;
	    private string lastName;
	    private string firstName;
	    private string street;
	    private string zip;
	    private string city;
	    private string userId;
	    /// <summary>
	    /// Set to false between the provider's begin and end events; CanSearch returns this value.
	    /// </summary>
	    private bool canSearch = true;

	    public SearchMaskViewModel(LDAPAddressProvider provider)
		{
			this.provider = provider;

		    SearchCommand = new DelegateCommand(Search, CanSearch);

		    // Begin is raised at the start of Search and End in its finally block, so the flag is
		    // restored even when a search fails.
		    provider.EndSearchEvent += (s, e) => { canSearch = true; };
		    provider.BeginSearchEvent += (s, e) => { canSearch = false; };
		}

        public Control SearchMask
        {
            get { return provider.SearchMask; }
            // These setters only notify; the assigned value is ignored and the getters read from
            // the provider.
            set { RaisePropertyChanged(() => SearchMask); }
        }
        public BitmapSource Icon
        {
            get { return provider.Icon; }
            set { RaisePropertyChanged(() => Icon); }
        }
        public string DisplayName
        {
            get { return provider.DisplayName; }
            set
            {
                RaisePropertyChanged(() => DisplayName);
            }
        }

        #region Properties

        public DelegateCommand SearchCommand { get; set; }

        public string SearchLabel
        {
            get { return searchLabel; }
            set
            {
                if (searchLabel != value)
                {
                    searchLabel = value;
                    RaisePropertyChanged(() => SearchLabel);
                }
            }
        }

        public string Company
        {
            get { return company; }
            set
            {
                company = value;
                RaisePropertyChanged(() => Company);
                // Every input setter re-queries CanSearch so that bound buttons refresh.
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Enabled only when the provider's filter uses this field's placeholder, {1} here. The
        /// other *Enabled properties do the same for {2} to {7}, in the argument order used by
        /// Search.
        /// </summary>
        public bool CompanyEnabled
        {
            get
            {
                return provider.SearchFilter.Contains("{1}");
            }
        }

        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                RaisePropertyChanged(() => LastName);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        public bool LastNameEnabled
        {
            get
            {
                return provider.SearchFilter.Contains("{3}");
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                RaisePropertyChanged(() => FirstName);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        public bool FirstNameEnabled
        {
            get
            {
                return provider.SearchFilter.Contains("{2}");
            }
        }

        public string Street
        {
            get { return street; }
            set
            {
                street = value;
                RaisePropertyChanged(() => Street);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        public bool StreetEnabled
        {
            get
            {
                return provider.SearchFilter.Contains("{4}");
            }
        }

        public string Zip
        {
            get { return zip; }
            set
            {
                zip = value;
                RaisePropertyChanged(() => Zip);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        public bool ZipEnabled
        {
            get
            {
                return provider.SearchFilter.Contains("{5}");
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                city = value;
                RaisePropertyChanged(() => City);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        public bool CityEnabled
        {
            get 
            { 
                return provider.SearchFilter.Contains("{6}"); 
            }
        }

        public string UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                RaisePropertyChanged(() => UserId);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }
        public bool UserIdEnabled
        {
            get
            {
                return provider.SearchFilter.Contains("{7}");
            }
        }

        /// <summary>
	    /// Displaynames of adressbooks
	    /// </summary>
	    public List<string> Addressbooks
	    {
            get
            {
                // Null until UpdateAddressbooks has supplied a list.
                return addressbooks != null ? addressbooks.Select(t => t.Item2).ToList() : null;
            }
	    }
	    public string SelectedAddressbook
	    {
            get
            {
                // Empty string when the last assigned name matched no entry.
                return selectedAddressbook == null ? string.Empty : selectedAddressbook.Item2;
            }
		    set
		    {
			    // Looks the entry up by display name. An unknown name clears the selection, and
			    // with duplicate names the first match wins.
			    selectedAddressbook = addressbooks.FirstOrDefault(t => t.Item2==value);
			    RaisePropertyChanged(() => SelectedAddressbook);
		    }
	    }
	    /// <summary>
	    /// The configured default name is tried first. If it matches no entry, the selection is
	    /// empty and the first entry is taken instead, which is the global one when it was added.
	    /// For example, a default of 'Alle' with the global entry also named 'Alle' selects the '*'
	    /// id.
	    /// </summary>
	    public void UpdateAddressbooks(List<Tuple<string, string>> newAddressbooks)
	    {
		    addressbooks = newAddressbooks;
		    RaisePropertyChanged(() => Addressbooks);
		    if (addressbooks.Count > 0)
		    {
				if (!string.IsNullOrWhiteSpace(provider.DefaultSelectedAddressBookName))
				{
					SelectedAddressbook = provider.DefaultSelectedAddressBookName;					
				}
				if (string.IsNullOrWhiteSpace(SelectedAddressbook))
				{
					SelectedAddressbook = newAddressbooks[0].Item2;
				}
		    }
	    }

        #endregion

        #region Commands

        private bool CanSearch()
        {
            return canSearch;
        }

        /// <summary>
        /// Escapes the filter's special characters as backslash-hex codes, with the backslash done
        /// first so that the added backslashes are not escaped again; 'A(B)' becomes 'A\28B\29'. An
        /// asterisk is left as it is and acts as a wildcard, so the '*' global id yields
        /// (memberOf=*).
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("\\", "\\5c").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        private void Search()
        {
	        // Returning before RaiseBeginSearch means that neither the begin nor the end event
	        // fires in this case.
	        if (selectedAddressbook == null)
	        {
				Trace.TraceWarning("LDAP address provider: There is no selected address book");
				return;
	        }

	        DirectoryEntry ldapConnection = null;
	        DirectorySearcher searcher = null;
	        SearchResultCollection searchResults = null;
	        try
            {
				provider.RaiseBeginSearch();
				ldapConnection = new DirectoryEntry(provider.LDAP);
				ldapConnection.AuthenticationType = provider.AuthenticationType;
				if (!string.IsNullOrWhiteSpace(provider.UserName)) {
					provider.SetUserAndPw(ldapConnection);
				}

				// The arguments follow the placeholder order: address-book id, company, first
				// name, last name, street, zip, city, user id. A null field stays null and formats
				// as empty, so a null company gives (company=*).
				searcher = new DirectorySearcher(ldapConnection,
					string.Format(provider.SearchFilter, 
						EscapeFilterValue(selectedAddressbook != null ? selectedAddressbook.Item1 : "*"), 
						EscapeFilterValue(company), EscapeFilterValue(firstName), EscapeFilterValue(lastName),
						EscapeFilterValue(street), EscapeFilterValue(zip), EscapeFilterValue(city), EscapeFilterValue(userId)));
				// Same paging rule as the provider's GetAddressbooks.
				if (provider.MaxResults > 0)
				{
					if (provider.MaxResults <= 1000)
					{
						searcher.SizeLimit = provider.MaxResults;
						searcher.PageSize = 0;
					}
					else
					{
						searcher.SizeLimit = 0;
						searcher.PageSize = provider.MaxResults;
					}
				}
				else
				{
					searcher.SizeLimit = 0;
					searcher.PageSize = 1000;
				}
				
				searchResults = searcher.FindAll();
				// With no hits no result event is raised; only the begin and end events fire.
				if (searchResults.Count > 0)
				{
					// Each hit becomes a Contact element under ContactList, with one child per
					// attribute holding only that attribute's first value. This XML is the input
					// the contact mapping reads.
					var contactList = new XDocument(new XElement("ContactList"));
					foreach (SearchResult sr in searchResults)
					{
						var contact = new XElement("Contact");
						var props = sr.Properties;
						// ReSharper disable once PossibleNullReferenceException
						if (props != null && props.PropertyNames != null)
						{
							foreach (string pName in props.PropertyNames)
							{
								try
								{
									// An attribute name that is not a valid XML element name, or
									// any other failure, is traced and only that attribute is
									// skipped.
									var propValues = props[pName];
									if (propValues.Count > 0)
									{
										// ReSharper disable once PossibleNullReferenceException
										var pXEle = new XElement(pName);
										var value = Convert.ToString(propValues[0]);

										//ADSI may return a binary array of chars where contact mapping does not expect them
										var binaryEncodedString = propValues[0] as byte[];
										// Binary values other than objectGUID are decoded as UTF-8
										// text.
										if (binaryEncodedString != null)
										{
											// objectGUID holds the 16 bytes of a GUID, not text.
											value = string.Equals(pName, "objectGUID", StringComparison.OrdinalIgnoreCase)
												? new Guid(binaryEncodedString).ToString()
												: Encoding.UTF8.GetString(binaryEncodedString);
										}
										DateTime tmpTime;
										// Values that parse as a date under the current culture
										// are rewritten in the yyyy-MM-ddTHH:mm:ss form.
										if (DateTime.TryParse(value, out tmpTime))
										{
											value = tmpTime.ToString("yyyy-MM-dd") + "T" + tmpTime.ToString("HH:mm:ss");
										}
										// ReSharper disable once PossibleNullReferenceException
										pXEle.Value = value;
										// ReSharper disable once AssignNullToNotNullAttribute
										if (value.All(XmlConvert.IsXmlChar))
										{
											// The element is added only if every character is
											// legal in XML; otherwise the attribute is dropped.
											contact.Add(pXEle);
										}
									}
								}
								catch (Exception exc)
								{
									Trace.TraceError(string.Format("Parent property '{0}' could not be read with exception: {1}", pName, exc.ToMessageStack()));
								}
							}
							// Attributes of the containing directory object are added with a
							// prefix so they cannot clash with the entry's own attributes, so l
							// becomes parent_l. The same conversions as above are applied to them.
							if (provider.LoadParentData)
							{
								var parProps = sr.GetDirectoryEntry().Parent.Properties;
								foreach (string pName in parProps.PropertyNames)
								{
									try
									{
										var propValues = parProps[pName];
										if (propValues.Count > 0)
										{
											// ReSharper disable once PossibleNullReferenceException
											var pXEle = new XElement("parent_" + pName);
											var value = Convert.ToString(propValues[0]);
											//ADSI may return a binary array of chars where contact mapping does not expect them
											var binaryEncodedString = propValues[0] as byte[];
											if (binaryEncodedString != null)
											{
												value = string.Equals(pName, "objectGUID", StringComparison.OrdinalIgnoreCase)
													? new Guid(binaryEncodedString).ToString()
													: Encoding.UTF8.GetString(binaryEncodedString);
											}
											DateTime tmpTime;
											if (DateTime.TryParse(value, out tmpTime))
											{
												value = tmpTime.ToString("yyyy-MM-dd") + "T" + tmpTime.ToString("HH:mm:ss");
											}
											// ReSharper disable once PossibleNullReferenceException
											pXEle.Value = value;
											// ReSharper disable once AssignNullToNotNullAttribute
											if (value.All(XmlConvert.IsXmlChar))
											{
												contact.Add(pXEle);
											}
										}
									}
									catch (Exception exc)
									{
										Trace.TraceError(string.Format("Parent property '{0}' could not be read with exception: {1}", pName, exc.ToMessageStack()));
									}
								} 
							}
							if (contactList.Root != null) contactList.Root.Add(contact);
						}
					}
					// The converted contact items, not the raw XML, are passed to the provider's
					// result event.
					var outCards = ContactMappingConverter.Convert(contactList, provider.ContactMapping, null);
					provider.RaiseSearchResults(outCards.ContactItems);
				}
	        }
            catch(Exception e)
            {
	            Trace.TraceError(e.ToString());
				// Any failure in connecting, searching or converting is traced in full, while the
				// user sees only the localized error text.
				provider.RaiseErrorResults(Resource.MessageBoxTextSearchError);
            }
            finally
            {
				// Runs on success, on failure and in the empty case alike. The result collection,
				// the searcher and the connection are disposed in reverse order of creation.
				provider.RaiseEndSearch();
				if (searchResults != null) searchResults.Dispose();
				if (searcher != null) searcher.Dispose();
				if (ldapConnection != null) ldapConnection.Dispose();
            }
        }

        #endregion
    }
}
