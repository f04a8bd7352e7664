/*
 * Backs a search form over a user-chosen Excel or semicolon-separated file. The selected
 * configuration's file is loaded into a DataTable, and the entered search strings become a row
 * filter over the mapped columns. The matching rows are then turned into contacts by the mapping
 * converter and handed to the provider. Configurations live in an observable list that starts with
 * a blank entry at index 0, which is never stored or deleted; the other entries are stored as XML
 * strings in the settings together with the selected index. DefaultContactElements must be set
 * before InitializeConfigurations, and changing SelectedConfiguration reloads the file and
 * renotifies every availability flag. Searches run on a worker task.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Commands;
using JalneTro.Controls;
using JalneTro.Core.DialogService;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;
using System.Data;
using ExcelDataReader;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.Practices.Prism.Logging;

namespace AddressProvider.UserDefinedAddressProvider.ViewModels
{
    internal class SearchMaskViewModel : BaseModel
    {
        private readonly UserDefinedAddressProvider provider;
        private readonly IDialogService dialogService;
        private string company;
        private string lastName;
        private string firstName;
        private string street;
        private string zip;
        private string city;
        private string country;
        private string customerId;
        /// <summary>
        /// Set to false by the provider's BeginSearchEvent handler and back to true by its
        /// EndSearchEvent handler. CanSearch and Search read it.
        /// </summary>
        private bool canSearch = true;

        private DataSourceConfiguration selectedConfiguration;
        /// <summary>
        /// Used by InitializeConfigurations both to build the blank entry and to update each loaded
        /// configuration, so it must be assigned first.
        /// </summary>
        internal List<ContactElement> DefaultContactElements { get; set; }

        /// <summary>
        /// Null while no file is loaded. IsDatasourceReady and every availability flag depend on
        /// it.
        /// </summary>
        private DataTable InputData { get; set; }

        //Search String:
        public string Company
        {
            get
            {
                return this.company;
            }
            set
            {
                this.company = value;
                this.RaisePropertyChanged(() => this.Company);
            }
        }

        /// <summary>
        /// True only when a file is loaded and the selected mapping gives the Company_Name element
        /// a column path.
        /// </summary>
        public bool IsCompanyAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Company_Name");
            }
        }

        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                this.lastName = value;
                this.RaisePropertyChanged(() => this.LastName);
            }
        }

        public bool IsLastNameAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Person_LastName");
            }
        }

        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                this.firstName = value;
                this.RaisePropertyChanged(() => this.FirstName);
            }
        }

        public bool IsFirstNameAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Person_FirstName");
            }
        }

        public string Street
        {
            get
            {
                return this.street;
            }
            set
            {
                this.street = value;
                this.RaisePropertyChanged(() => this.Street);
            }
        }

        /// <summary>
        /// Street is offered when either the person or the company element is mapped. Both elements
        /// are filtered with the same Street text (see GetSearchString).
        /// </summary>
        public bool IsStreetAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Person_Street") || this.IsSearchStringAvailable("Company_Street");
            }
        }

        public string Zip
        {
            get
            {
                return this.zip;
            }
            set
            {
                this.zip = value;
                this.RaisePropertyChanged(() => this.Zip);
            }
        }

        public bool IsZipAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Person_ZipCode") || this.IsSearchStringAvailable("Company_ZipCode");
            }
        }

        public string City
        {
            get
            {
                return this.city;
            }
            set
            {
                this.city = value;
                this.RaisePropertyChanged(() => this.City);
            }
        }

        public bool IsCityAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Person_City") || this.IsSearchStringAvailable("Company_City");
            }
        }

        public string Country
        {
            get
            {
                return this.country;
            }
            set
            {
                this.country = value;
                this.RaisePropertyChanged(() => this.Country);
            }
        }

        public bool IsCountryAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("Person_CountryShortCode") || this.IsSearchStringAvailable("Company_CountryShortCode");
            }
        }

        public string CustomerId
        {
            get
            {
                return this.customerId;
            }
            set
            {
                this.customerId = value;
                this.RaisePropertyChanged(() => this.CustomerId);
            }
        }

        public bool IsCustomerIdAvailable
        {
            get
            {
                return this.IsSearchStringAvailable("ID");
            }
        }

        public ObservableCollection<DataSourceConfiguration> Configurations { get; set; }

        public DataSourceConfiguration SelectedConfiguration
        {
            get
            {
                return this.selectedConfiguration;
            }

            set
            {
                if (this.selectedConfiguration == value)
                {
                    return;
                }
                this.selectedConfiguration = value;
                // The list index is persisted so that InitializeConfigurations can reselect the
                // same entry on the next start. Null is stored as 0, the blank entry.
                JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.Settings.SelectedConfiguration = this.selectedConfiguration == null ? 0 : Configurations.IndexOf(this.selectedConfiguration);
                JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.SaveSettings();
                // The file is read synchronously on every change of selection, including after the
                // settings dialog is accepted. A failed read leaves InputData null.
                this.InputData = LoadDataTable(this.selectedConfiguration);
                this.RaisePropertyChanged(() => this.SelectedConfiguration);
                // The availability flags are computed properties, so the view only rereads them
                // when these notifications are raised.
                this.RaisePropertyChanged(() => this.IsDatasourceReady);
                this.RaisePropertyChanged(() => this.IsLastNameAvailable);
                this.RaisePropertyChanged(() => this.IsFirstNameAvailable);
                this.RaisePropertyChanged(() => this.IsStreetAvailable);
                this.RaisePropertyChanged(() => this.IsCityAvailable);
                this.RaisePropertyChanged(() => this.IsZipAvailable);
                this.RaisePropertyChanged(() => this.IsCountryAvailable);
                this.RaisePropertyChanged(() => this.IsCompanyAvailable);
                this.RaisePropertyChanged(() => this.IsCustomerIdAvailable);
            }
        }

        /// <summary>
        /// Indicates if the datatable has been loaded successfully
        /// </summary>
        public bool IsDatasourceReady
        {
            get { return this.InputData != null; }
        }

        public ContactList ContactList { get; set; }

        #region SearchCommand

        public DelegateCommand SearchCommand { get; set; }

        #endregion SearchCommand

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchMaskViewModel"/> class.
        /// </summary>
        /// <param name="provider">The given provider</param>
        /// <param name="dialogService">The given dialog service</param>
        public SearchMaskViewModel(UserDefinedAddressProvider provider, IDialogService dialogService)
        {
            this.provider = provider;
            // The command checks CanSearch, and Search checks the same flag again itself.
            this.SearchCommand = new DelegateCommand(this.Search, this.CanSearch);
            this.dialogService = dialogService;
            this.ContactList = new ContactList();
            // These handlers keep canSearch false between the provider's begin and end search
            // events.
            provider.EndSearchEvent += (o, args) => { this.canSearch = true; };
            provider.BeginSearchEvent += (o, args) => { this.canSearch = false; };
        }

        /// <summary>
        /// Opens the settings dialog window
        /// </summary>
        internal void OpenSettingsWindow()
        {
            if (SelectedConfiguration == null)
            {
                return;
            }
            // The dialog edits a clone, so cancelling leaves the listed configuration unchanged.
            // The table already loaded is passed along instead of being read again.
            var settingsViewModel = new SettingsDlgViewModel(this, dialogService)
            {
                Configuration = SelectedConfiguration.Clone(),
                InputData = this.InputData
            };
            var result = dialogService.ShowDialog(settingsViewModel, DialogHelper.GetActiveUiWindow());
            // ShowDialog returns a nullable bool; only an explicit true counts as accepted.
            if (result == true)
            {
                //Remove old configuration and replace with the new
                if (settingsViewModel.Configuration.Id != Guid.Empty)
                {
                    // An edited saved entry is replaced by matching Id. Editing the blank entry
                    // (empty Id) produces a new entry with a fresh Guid, and the blank one stays
                    // at index 0. Either way the edited entry is appended at the end of the list.
                    Configurations.Remove(Configurations.First(x => x.Id == settingsViewModel.Configuration.Id));
                }
                else
                {
                    settingsViewModel.Configuration.Id = Guid.NewGuid();
                }
                Configurations.Add(settingsViewModel.Configuration);
                // Selecting the edited entry saves its index and reloads the file with the edited
                // settings before the list is written.
                SelectedConfiguration = settingsViewModel.Configuration;
                SaveConfigurations();
            }
        }

        /// <summary>
        /// Loads the available configurations from the JalneTroSettingsProvider
        /// </summary>
        internal void InitializeConfigurations()
        {
            // The blank entry is created first so it sits at index 0, which is what
            // DeleteSelectedConfiguration and SaveConfigurations rely on.
            Configurations = new ObservableCollection<DataSourceConfiguration>() { DataSourceConfiguration.CreateEmptyConfiguration(DefaultContactElements) };
            foreach (var xmlConfig in JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.Settings.UserDefinedAddressProviderConfiguration)
            {
                // A stored entry that fails to deserialize or update is skipped with a trace
                // warning instead of stopping the whole load.
                try
                {
                    DataSourceConfiguration configuration = XmlHelper.DeserializeNotStrict<DataSourceConfiguration>(xmlConfig);
                    //Make sure, that the configuration has the newest contacts
                    configuration.UpdateContactMapping(DefaultContactElements);
                    Configurations.Add(configuration);
                }
                catch (Exception)
                {
                    Trace.TraceWarning("Error loading UserDefinedAddressProvider configuration: {0}", xmlConfig);
                }
            }
            // The stored index is used only when it lies below Count and is not -1; otherwise the
            // first entry, the blank one, is chosen. Example: a stored 3 with two loaded entries
            // gives Count 3, so index 0 is selected.
            if (JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.Settings.SelectedConfiguration < Configurations.Count && JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.Settings.SelectedConfiguration != -1)
            {
                SelectedConfiguration = Configurations[JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.Settings.SelectedConfiguration];
            }
            else
            {
                SelectedConfiguration = Configurations.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns null when the file is missing or unreadable, and the error is only traced.
        /// Extensions are compared without regard to case.
        /// </summary>
        internal static DataTable LoadDataTable(DataSourceConfiguration configuration)
        {
            // No selection or no file name gives null, which marks the data source as not ready.
            if (configuration == null || string.IsNullOrEmpty(configuration.SourceFileName))
            {
                return null;
            }
            try
            {
                // A missing file also falls through to the final return null.
                if (File.Exists(configuration.SourceFileName))
                {
                    DataTable inputData;
                    // Any extension other than .xls or .xlsx, including no extension at all, is
                    // read as semicolon-separated text.
                    string extension = Path.GetExtension(configuration.SourceFileName).ToLowerInvariant();
                    using (FileStream stream = File.Open(configuration.SourceFileName, FileMode.Open, FileAccess.Read))
                    {
                        if (extension == ".xls")
                        {
                            var excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                            // Only the first sheet is used. With UseHeaderRow the first row
                            // supplies the column names; otherwise that row stays as data.
                            inputData = excelReader.AsDataSet(new ExcelDataSetConfiguration
                            {
                                ConfigureDataTable = (_) => new ExcelDataTableConfiguration
                                {
                                    UseHeaderRow = configuration.FirstRowAsHeaders
                                }
                            }).Tables[0];
                            excelReader.Close();
                        }
                        else if (extension == ".xlsx")
                        {
                            var excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                            inputData = excelReader.AsDataSet(new ExcelDataSetConfiguration
                            {
                                ConfigureDataTable = (_) => new ExcelDataTableConfiguration
                                {
                                    UseHeaderRow = configuration.FirstRowAsHeaders
                                }
                            }).Tables[0];
                            excelReader.Close();
                        }
                        else
                        {
                            //Assume the file is csv
                            var csv = new CsvReader(stream, (int)stream.Length);
                            csv.Delimiter = ';';
                            inputData = new DataTable("CSV"); //create a datatable for lookup data
                            //Read first line to get the number of columns
                            var numCols = 0;
                            // The first record fixes the column count. With headers its fields
                            // become the column names; otherwise columns are named "0", "1" and so
                            // on, formatted with the invariant culture.
                            if (csv.Read())
                            {
                                numCols = csv.FieldCount;
                                for (int j = 0; j < numCols; j++)
                                {
                                    string columnName = configuration.FirstRowAsHeaders ? csv[j] : j.ToString(CultureInfo.InvariantCulture);
                                    inputData.Columns.Add(columnName);
                                }
                            }
                            //The first row is also data
                            if (!configuration.FirstRowAsHeaders)
                            {
                                // Without headers, the first record already read above is added as
                                // the first row.
                                inputData.Rows.Add(csv.Values);
                            }
                            while (csv.Read())
                            {
                                // Records whose field count differs from the first record are
                                // skipped with a warning, for example a 5-field line in a 4-column
                                // file.
                                if (csv.FieldCount != numCols)
                                {
                                    Trace.TraceWarning("CSV read error: Wrong number of columns");
                                    continue;
                                }
                                inputData.Rows.Add(csv.Values); //add rows to the data table
                            }
                            csv.Close(); // close the reader
                        }
                    }

                    // Example: a header " Street. " becomes "Street", and "..Nr" becomes "Nr".
                    foreach (DataColumn inputDataColumn in inputData.Columns)
                    {
                        //Remove whitespace+dots in the columns to allow searching in the filters
                        inputDataColumn.ColumnName = inputDataColumn.ColumnName.Trim().Trim('.');
                    }

                    // Rows are collected first and removed afterwards, because removing from Rows
                    // inside the foreach would break the enumeration.
                    ICollection<DataRow> emptyRows = new Collection<DataRow>();
                    foreach (var item in inputData.Rows)
                    {
                        DataRow row = item as DataRow;
                        if (row != null)
                        {
                            bool empty = true;
                            object[] fragment = row.ItemArray;
                            foreach (var element in fragment)
                            {
                                string cellText = element as string;
                                if (cellText != null)
                                {
                                    // Non-string cells such as DBNull or numbers do not count as
                                    // content. A row is removed when each of its string cells is
                                    // null, empty or whitespace.
                                    empty &= string.IsNullOrWhiteSpace(cellText);
                                }
                            }
                            if (empty)
                            {
                                emptyRows.Add(row);
                            }
                        }
                    }
                    foreach (var emptyRow in emptyRows)
                    {
                        inputData.Rows.Remove(emptyRow);
                    }
                    return inputData;
                }
            }
            catch (Exception ex)
            {
                // Any read error, from the file system or from a parser, is traced and turns into
                // a null result.
                Trace.TraceWarning("Datasource read error from file {0}: {1}", configuration.SourceFileName, ex);
            }
            return null;
        }

        /// <summary>
        /// Deletes the selected configuration from the list of available configurations.
        /// </summary>
        public void DeleteSelectedConfiguration()
        {
            if (SelectedConfiguration == null || Configurations == null || Configurations.Count == 0)
            {
                return;
            }
            // cannot delete blank configuration
            if (Configurations.IndexOf(SelectedConfiguration) == 0)
            {
                return;
            }
            // The blank entry at index 0 is then selected, which also saves that index.
            Configurations.Remove(SelectedConfiguration);
            SelectedConfiguration = Configurations.FirstOrDefault();
            SaveConfigurations();
        }

        private void SaveConfigurations()
        {
            var configs = new List<string>();
            // not blank configuration
            for (int i = 1; i < Configurations.Count; i++)
            {
                // Stored entry k is Configurations[k+1]. InitializeConfigurations rebuilds the
                // same order behind a new blank entry, so the saved selection index keeps pointing
                // at the same configuration.
                configs.Add(XmlHelper.Serialize(Configurations[i]));
            }
            JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.Settings.UserDefinedAddressProviderConfiguration = configs;
            JalneTroSettingsProvider<UserDefinedAddressProviderSettings>.SaveSettings();
        }

        /// <summary>
        /// Refreshes the ContactList with the results from the data source
        /// </summary>
        private void RefreshContactList()
        {
            // Runs on the worker task started by Search.
            if (!this.IsDatasourceReady)
            {
                return;
            }
            // rowfilter to only search the primary values:
            this.UpdateDataFilter();
            // clone with application of filter
            DataTable filteredData = this.InputData.Clone();
            foreach (DataRowView row in this.InputData.DefaultView)
            {
                filteredData.ImportRow(row.Row);
            }
            // The filtered rows are written as XML and the mapping is serialized as well, because
            // ContactMappingConverter takes both as XML. The static values add Provider_ID and
            // Provider_Name to the input.
            StringWriter sw = new StringWriter();
            filteredData.WriteXml(sw);
            var inputXml = XDocument.Parse(sw.ToString());
            
            var mappingXml = XElement.Parse(XmlHelper.Serialize(SelectedConfiguration.Mapping));
            var staticValues = new Dictionary<string, object>() { { "Provider_ID", "UserDefined" }, { "Provider_Name", "UserDefinedAddressProvider" } };

            ContactList = ContactMappingConverter.Convert(inputXml, mappingXml, staticValues);
            // The converted items are passed to the provider as the search results.
            this.provider.RaiseSearchResults(ContactList.ContactItems);

            // The filter is cleared so that InputData's DefaultView is left unfiltered once the
            // results are built.
            this.ResetDataFilter();
        }

        /// <summary>
        /// Updates the primary rowfilter for the data table, which searches are enabled and what is the value of the search strings
        /// </summary>
        private void UpdateDataFilter()
        {
            if (this.InputData == null)
            {
                return;
            }
            string newFilter = "";
            // Builds one LIKE term for each mapped element that has both a column path and a
            // non-empty search string, joined by AND. Example: Zip "12" on column PLZ and City
            // "Ber" on column Ort give CONVERT([PLZ], System.String) LIKE '%12%' AND
            // CONVERT([Ort], System.String) LIKE '%Ber%'. If both the person and the company
            // element of a field are mapped, both columns must contain the text.
            foreach (ContactElement contact in this.SelectedConfiguration.Mapping.ContactMapping)
            {
                var fieldSearchString = this.GetSearchString(contact.Id);
                if (string.IsNullOrEmpty(contact.Path) || string.IsNullOrEmpty(fieldSearchString))
                {
                    continue;
                }
                fieldSearchString = EscapeLikeValue(fieldSearchString);
                // Path is the XML-encoded column name the contact mapping reads
                // ("Firmen_x0020_Name"); the filter names the column itself ("Firmen Name").
                var column = XmlConvert.DecodeName(contact.Path);
                if (string.IsNullOrEmpty(newFilter))
                {
                    // The column is placed inside [] without escaping. CONVERT makes the LIKE
                    // comparison work on numeric columns too.
                    newFilter += string.Format("CONVERT([{0}], System.String) LIKE '%{1}%'", column, fieldSearchString);
                }
                else
                {
                    newFilter += string.Format(" AND CONVERT([{0}], System.String) LIKE '%{1}%'", column, fieldSearchString);
                }
            }
            // An empty filter string shows all rows, so a search with no fields filled in returns
            // every row.
            this.InputData.DefaultView.RowFilter = newFilter;
        }

        /// <summary>
        /// Escapes a value so it is matched literally inside a LIKE expression of a row filter
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            // Wildcards and brackets are wrapped in brackets so they lose their special meaning,
            // and a single quote is doubled so it cannot close the quoted literal. Example: 50%'s
            // becomes 50[%]''s.
            var escaped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        escaped.Append('[').Append(c).Append(']');
                        break;

                    case '\'':
                        escaped.Append("''");
                        break;

                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }

        private void ResetDataFilter()
        {
            if (this.InputData == null)
            {
                return;
            }
            InputData.DefaultView.RowFilter = null;
        }

        private string GetSearchString(string field)
        {
            // Maps a contact element Id to the form field that searches it; person and company
            // variants share one field. Unknown Ids give null, which UpdateDataFilter skips.
            switch (field)
            {
                case "Person_LastName":
                    return this.LastName;

                case "Person_FirstName":
                    return this.FirstName;

                case "Person_Street":
                case "Company_Street":
                    return this.Street;

                case "Person_City":
                case "Company_City":
                    return this.City;

                case "Person_ZipCode":
                case "Company_ZipCode":
                    return this.Zip;

                case "Company_Name":
                    return this.Company;

                case "Person_CountryShortCode":
                case "Company_CountryShortCode":
                    return this.Country;

                case "ID":
                    return this.CustomerId;

                default:
                    return null;
            }
        }

        private bool IsSearchStringAvailable(string contactElementId)
        {
            // Requires a loaded file as well as a mapped path, so every flag is false until the
            // data source is ready.
            if (this.SelectedConfiguration == null || !this.IsDatasourceReady)
            {
                return false;
            }
            var contact = this.SelectedConfiguration.Mapping.ContactMapping.FirstOrDefault(x => x.Id == contactElementId);
            return contact != null && !string.IsNullOrEmpty(contact.Path);
        }

        #region Search Methods

        /// <summary>
        /// Determines whether this instance can search.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance can search; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSearch()
        {
            return this.canSearch;
        }

        /// <summary>
        /// Search the contact with the given attributes.
        /// </summary>
        private void Search()
        {
            // The flag is checked again here so that a call bypassing the command's CanExecute
            // does not start a second search.
            if (!this.CanSearch())
            {
                return;
            }
            // RaiseBeginSearch is called on the calling thread before the task is queued, so it
            // precedes any work the task does. Filtering and conversion then run off that thread.
            this.provider.RaiseBeginSearch();
            Task.Factory.StartNew(this.SearchRequest);
        }

        /// <summary>
        /// Retrieves the data, processes it and publishes the changes
        /// </summary>
        private void SearchRequest()
        {
            // Any failure is logged and reported through RaiseErrorResults. The finally block
            // calls RaiseEndSearch in every case, errors included.
            try
            {
                this.RefreshContactList();
            }
            catch (Exception e)
            {
                this.provider.Logger.Log("UserDefinedAddressProvider search exception: " + e, Category.Exception, Priority.None);
                this.provider.RaiseErrorResults(Resource.SearchErrorNotKnown);
            }
            finally
            {
                this.provider.RaiseEndSearch();
            }
        }

        #endregion Search Methods
    }
}
