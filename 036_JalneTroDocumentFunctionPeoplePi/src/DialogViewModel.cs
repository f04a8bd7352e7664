/*
 * Backs a people-picker dialog that fills document fields from directory data. Init queries LDAP
 * through DirectorySearcher using the settings in Config. It turns each result into an entry
 * holding the first value of every configured attribute, sorts the entries and shows them all.
 * Setting Filter narrows the shown list. OkCommand maps the selected entry's values through
 * Config's mappings onto data nodes of DocumentPart, so Config and DocumentPart must be assigned
 * first. Both commands report completion through DialogResult and ClosingRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Input;
using JalneTro.DocumentFunction.PeoplePicker.Configuration;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Wpf;
using Microsoft.Practices.Prism.Commands;
using System.Diagnostics;
using System.Xml.Linq;
using JalneTro.Shared.Document;

namespace JalneTro.DocumentFunction.PeoplePicker.ViewModel
{
	public class DialogViewModel : INotifyPropertyChanged
	{
		private string _filter;
		private bool _isNormalProfile;
		private bool _isPeoplePickerProfile;
		private PeopleEntryViewModel _selectedEntry;

		public DialogViewModel()
		{
			AllPeople = new ObservableCollection<PeopleEntryViewModel>();
			FilteredPeople = new ObservableCollection<PeopleEntryViewModel>();
			// Starts in the normal profile; selecting an entry later sets IsPeoplePickerProfile,
			// but nothing here clears this flag.
			IsNormalProfile = true;
		}

		public bool IsNormalProfile
		{
			set
			{
				_isNormalProfile = value;
				this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsNormalProfile)));
			}
			get { return _isNormalProfile; }
		}

		public bool IsPeoplePickerProfile
		{
			set
			{
				_isPeoplePickerProfile = value;
				this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPeoplePickerProfile)));
			}
			get { return _isPeoplePickerProfile; }
		}

		public string Filter
		{
			set
			{
				_filter = value;
				// Each assignment re-filters at once; no change notification is raised for Filter
				// itself.
				DoFilteringOnPeople(_filter);
			}
			get { return _filter; }
		}

		public void DoFilteringOnPeople(string filter = "")
		{
			// "*" or an empty filter shows everything, and FilteredPeople then refers to the same
			// collection instance as AllPeople.
			if (filter == "*" || filter == string.Empty)
			{
				this.FilteredPeople = this.AllPeople;
			}
			else
			{
				// An entry is kept when any of its values contains the filter, ignoring case; for
				// example, "mei" matches a value "Meier".
				var filteredEntries = this.AllPeople.Where(x => x.Properties.Any(t => t.Value.ToLowerInvariant().Contains(filter.ToLowerInvariant())));
				this.FilteredPeople = new ObservableCollection<PeopleEntryViewModel>(filteredEntries);
			}

			// Raised every time because the FilteredPeople reference is replaced rather than its
			// contents changed.
			this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(FilteredPeople)));
		}

		/// <summary>
		///     Liste aller DirectorySearcherResults
		/// </summary>
		public ObservableCollection<PeopleEntryViewModel> AllPeople { set; get; }

		/// <summary>
		///     Gefilterte Liste der Kontakte
		/// </summary>
		public ObservableCollection<PeopleEntryViewModel> FilteredPeople { set; get; }

		/// <summary>
		///     Der vom User ausgewählte Kontakt
		/// </summary>
		public PeopleEntryViewModel SelectedEntry
		{
			set
			{
				_selectedEntry = value;
				// Choosing an entry sets the flag that OkCommand checks before overwriting any
				// document fields.
				this.IsPeoplePickerProfile = true;
			}
			get { return _selectedEntry; }
		}

		#region INotify

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			var handler = PropertyChanged;
			handler?.Invoke(this, e);
		}

		#region CommandBindingLists

		/// <summary>
		/// The getter builds a new DelegateCommand on every read.
		/// </summary>
		public ICommand CancelCommand => new DelegateCommand(() =>
		{
			this.DialogResult = false;
			this.OnClosingRequest();
		});

		public ICommand OkCommand => new DelegateCommand(() =>
		{
			// Without a selection or the flag, Ok only closes with DialogResult true and leaves
			// the document untouched.
			if (SelectedEntry != null && IsPeoplePickerProfile)
			{
				Trace.TraceInformation("PeoplePicker - overwrite Profile Information started.");

				XDocument allFields = UserFieldMappingConverter.BuildMappingSource(SelectedEntry.Properties);
				XElement mappingXml = Config.FieldMapping;

				Dictionary<string, string> convertedFields = UserFieldMappingConverter.Convert(allFields, mappingXml);

				// Sections are created before they are enumerated below.
				DocumentPart.CreateSections();

				foreach (CustomContentSection customContentSection in this.DocumentPart.Sections)
				{
					foreach (FieldsToProfileMappingMapEntry map in Config.FieldsToProfileMapping.Mappings)
					{
						string cxmlProfileElement = map.Target;
						string sourceElement = map.Source;

						// Matches source names ignoring case; when none matches, FirstOrDefault
						// yields a default pair with null key and value.
						KeyValuePair<string, string> value = convertedFields.FirstOrDefault(x => x.Key.ToLowerInvariant() == sourceElement.ToLowerInvariant());

						// SingleOrDefault throws if one section holds two nodes whose ids differ
						// only in case.
						CustomDataNode elementToChange = customContentSection.DataNodes.SingleOrDefault(x => x.Id.ToLowerInvariant() == cxmlProfileElement.ToLowerInvariant());
						if (elementToChange != null)
						{
							// Comparing with a default pair detects "no converted field found", so
							// the node keeps its current value.
							if (!value.Equals(new KeyValuePair<string, string>()))
							{
								Trace.TraceInformation($"PeoplePicker replaced CustomData-Field '{elementToChange.Id}' with new value: '{value.Value}'");
								elementToChange.SetValue(value.Value);
							}
						}
					}
				}
			}
			this.DialogResult = true;
			this.OnClosingRequest();
		});

		#endregion CommandBindingLists

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion INotify

		#region IViewModel

		public event EventHandler ClosingRequest;

		public Config Config { set; get; }
		public JalneTroDocumentPart DocumentPart { set; get; }

		public bool DialogResult { set; get; }

		protected void OnClosingRequest()
		{
			this.ClosingRequest?.Invoke(this, EventArgs.Empty);
		}

		#endregion IViewModel

		#region Business

		public void Init()
		{
			var people = new List<PeopleEntryViewModel>();

			try
			{
				// Returning here leaves the method entirely, so AllPeople stays as it was and no
				// filtering runs.
				if (this.Config == null || this.Config.Provider == null || this.Config.Provider.Ldap == null)
				{
					return;
				}

				DirectorySearcher search;

				// With no connection string, the parameterless searcher uses its default search
				// root.
				if (!string.IsNullOrWhiteSpace(this.Config.Provider.Ldap.Connection))
				{
					var entry = new DirectoryEntry();

					entry.Path = this.Config.Provider.Ldap.Connection;
					// Credentials are applied only when both user and password are non-blank.
					if (!string.IsNullOrWhiteSpace(this.Config.Provider.Ldap.User) && !string.IsNullOrWhiteSpace(this.Config.Provider.Ldap.Password))
					{
						entry.Username = this.Config.Provider.Ldap.User;
						entry.Password = this.Config.Provider.Ldap.Password;
					}

					if (!string.IsNullOrWhiteSpace(this.Config.Provider.Ldap.AuthType))
					{
						AuthenticationTypes authNType = AuthenticationTypes.Secure;
						// TryParse always overwrites the initial Secure; an unrecognised name
						// yields the zero value, None.
						Enum.TryParse(this.Config.Provider.Ldap.AuthType, out authNType);
						entry.AuthenticationType = authNType;
					}

					search = new DirectorySearcher(entry);
				}
				else
				{
					search = new DirectorySearcher();
				}

				if (!string.IsNullOrWhiteSpace(this.Config.Provider.Ldap.Filter))
				{
					search.Filter = this.Config.Provider.Ldap.Filter;
				}
				else
				{
					// Without a configured filter, the search returns objects that are both person
					// category and user class.
					search.Filter = "(&(objectCategory=person)(objectClass=user))";
				}

				var propertiesToLoad = Config.Provider.Ldap.GetSplittedPropertiesToLoad();

				// Attributes are requested only when the configured string is non-blank; the loop
				// below still reads the split list either way.
				if (!string.IsNullOrWhiteSpace(this.Config.Provider.Ldap.PropertiesToLoad))
				{
					foreach (string propertyToLoad in propertiesToLoad)
					{
						search.PropertiesToLoad.Add(propertyToLoad);
					}
				}

				var searchResults = search.FindAll();
				foreach (SearchResult result in searchResults)
				{
					var person = new PeopleEntryViewModel();

					foreach (string propertyToLoad in propertiesToLoad)
					{
						if (result.Properties.Contains(propertyToLoad))
						{
							// Only the first value of a multi-valued attribute is used.
							object propertyValue = result.Properties[propertyToLoad][0];
							if (propertyValue != null)
							{
								person.Properties.Add(new KeyValuePair<string, string>(propertyToLoad, propertyValue.ToString()));
							}
						}
					}

					// Results that carry none of the configured attributes are dropped.
					if (person.Properties.Any())
					{
						people.Add(person);
					}
				}
			}
			catch (Exception e)
			{
				// Errors are only traced; people collected before the failure are still shown.
				Trace.TraceError("PeoplePicker failed with: {0}", e.ToString());
			}

			var orderdPeople = people.OrderBy(x => x.PrimaryPropertyValue);

			AllPeople = new ObservableCollection<PeopleEntryViewModel>(orderdPeople);
			// AllPeople is replaced without notification; the view picks up the new list through
			// the FilteredPeople change raised here.
			DoFilteringOnPeople("");
		}

		#endregion Business
	}
}
