/*
 * Searches contacts in any ADO.NET database for a host that finds it through MEF as an
 * IAddressSearchProvider. Init reads the connection, query, provider and mapping settings from an
 * XML configuration, seeds default search fields and builds the view model that the search mask
 * binds to. The view model calls CanSearch and Search. Search raises BeginSearchEvent and runs
 * DoSearch on a task, which turns {name} placeholders into command parameters, loads the rows into
 * a DataSet table named Contact and maps them to ContactItem objects. Every started search ends
 * with EndSearchEvent, after SearchResultEvent on success or ErrorResultEvent when an exception is
 * caught.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.Logging;
using JalneTro.Controls.Helper;
using JalneTro.Core.AddressProviders;
using JalneTro.Core.Interfaces;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;

namespace AddressProvider.GenericSqlAddressProvider
{
    /// <summary> Search adress provider </summary>
    [Export(typeof(IAddressSearchProvider)), PartCreationPolicy(CreationPolicy.NonShared), ExportMetadata("Id", ID)]
    public class GenericSqlAddressProvider : BaseAddressSearchProvider, IAddressSearchProvider
    {
        #region Constants

        /// <summary>
        /// Used both as the MEF export metadata "Id" and, parsed on each read, as the Id property.
        /// </summary>
        internal const string ID = "8C51B042-81EA-46E3-A429-821641E19A6A";

        #endregion

        #region Private fields

        /// <summary>
        /// Created in Init, so SearchMask binds its view to null until Init has run.
        /// </summary>
        private GenericSearchMaskViewModel viewModel;

        #endregion

        #region Dependencies Injected by MEF

        /// <summary>
        /// Set by MEF composition; IsAvailable, DoSearch and ConvertToContactList all log through
        /// it, so it must be imported before any of them runs.
        /// </summary>
        [Import]
        internal ILoggerFacade Logger { get; set; }

        #endregion

        #region Base properties

        /// <inheritdoc />
        public override bool IsAvailable
        {
            // Each read opens and closes a real connection, so reading it costs a database round
            // trip.
            get { return CheckDatabaseAvailability(); }
        }

        #endregion

        #region Conrete properties

        /// <summary> Guid of the address search provider </summary>
        public Guid Id
        {
            // Parses the ID constant into a new Guid on every call.
            get { return new Guid(ID); }
        }

        /// <summary> Connection string </summary>
        internal string ConnectionString { get; private set; }

        /// <summary> SQL Query string </summary>
        internal string QueryString { get; private set; }

        /// <summary> DB provider string </summary>
        internal string ConnectionProvider { get; private set; }

        /// <summary> Indicates, that the sql query uses params, else a quoted text holding placeholders goes in as one param </summary>
        internal bool SafeQuery { get; private set; }

        /// <summary> Database to contact column mapping </summary>
        internal XElement Mapping { get; private set; }

        /// <summary> User control used for search and address selection </summary>
        public Control SearchMask
        {
            // Each read builds a new view, but every view shares the one view model, so search
            // values entered in one view are the ones Search uses.
            get { return new GenericSearchMaskView { DataContext = viewModel }; }
        }

        /// <summary> Provider name to be diplayed in UI </summary>
        public string DisplayName { get; private set; }

        #endregion

        /// <summary> Constructor </summary>
        public GenericSqlAddressProvider()
        {
            // Default initialisation with resources
            DisplayName = Resource.DisplayName;
        }

        #region Events

        /// <summary> Event indicates the search result is ready </summary>
        public event SeachResultHandler SearchResultEvent;

        /// <summary> Event indicates an error has occoured </summary>
        public event ErrorResultHandler ErrorResultEvent;

        /// <summary> Event indicates, that a search is started </summary>
        public event EventHandler BeginSearchEvent;

        /// <summary> Event indicates, that a search is ended </summary>
        public event EventHandler EndSearchEvent;

        /// <summary> Raise event </summary>
        internal void RaiseBeginSearch()
        {
            // Raised on the caller's thread, before the task starts, unlike the other events,
            // which DoSearch raises on the task's thread.
            if (BeginSearchEvent != null)
                BeginSearchEvent(this, EventArgs.Empty);
        }

        /// <summary> Raises event </summary>
        /// <param name="text">Text to show</param>
        internal void RaiseError(string text)
        {
            if (ErrorResultEvent != null)
            {
                ErrorResultEvent(this, new ErrorResultArgs
                {
                    Text = text
                });
            }
        }

        /// <summary> Raise event </summary>
        internal void RaiseEndSearch()
        {
            if (EndSearchEvent != null)
                EndSearchEvent(this, EventArgs.Empty);
        }

        /// <summary> Raise event </summary>
        internal void RaiseSearchResult(List<ContactItem> items)
        {
            // Properties.DetailsColumnMapping is passed along with the items so subscribers can
            // tell how detail columns are shown.
            if (SearchResultEvent != null)
                SearchResultEvent(this, SearchResultArgs.NewArgs(items, Properties.DetailsColumnMapping));
        }

        #endregion

        #region Address Layout

        /// <summary> Unused in this version </summary>
        public XmlDocument AddressLayout => null;

        #endregion

        #region Configuration

        /// <inheritdoc />
        public override void Init(XElement configuration)
        {
            // Runs first so that Properties and Icon from the base configuration exist before the
            // defaults below are checked.
            base.Init(configuration);

            ConnectionString = GetConfigurationValue(configuration, "ConnectionString", "");
            QueryString = GetConfigurationValue(configuration, "Query", "");
            ConnectionProvider = GetConfigurationValue(configuration, "ConnectionProvider", "");
            // Defaults to false, which makes DoSearch rewrite quoted literals that hold
            // placeholders; see DoSearch.
            SafeQuery = GetConfigurationValue(configuration, "SafeQuery", false);
            Mapping = configuration.XPathSelectElement("ContactMapping");

            // Without a ContactMapping element, the embedded resource named by this type's
            // namespace plus ".Configuration.default_contact_mapping.xml" is parsed instead.
            if (Mapping == null)
            {
                var defaultMapping = GetConfigurationFromResource(GetType().Namespace + ".Configuration." + "default_contact_mapping.xml");
                Mapping = XElement.Parse(defaultMapping);
            }

            DisplayName = GetConfigurationValue(configuration, "Title", Resource.DisplayName);
            // Keeps an icon already set, for example by base.Init, and only falls back to the
            // embedded database image.
            Icon = Icon ?? Resource.database.ConvertGdiToWpf();

            // generate defaults for address parameters if not exist
            viewModel = new GenericSearchMaskViewModel(this, Search, CanSearch);

            // Address parameters are stored in properties
            if (!Properties.SearchParameters.Any())
            {
                // These defaults are added only when the configuration brought no search
                // parameters. firstName and lastName share Sort 2, and plz and city share Sort 4;
                // the second field of each pair has an empty label and a fixed Width.
                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "company",
                    Label = Resource.CompanyLabel,
                    Type = "String",
                    Length = 100,
                    Sort = 1
                });

                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "firstName",
                    Label = Resource.NameLabel,
                    Type = "String",
                    Length = 100,
                    Sort = 2
                });

                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "lastName",
                    Label = "",
                    Type = "String",
                    Length = 100,
                    Sort = 2,
                    Width = 90
                });

                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "street",
                    Label = Resource.StreetLabel,
                    Type = "String",
                    Length = 100,
                    Sort = 3
                });

                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "plz",
                    Label = Resource.CityAndCountryLabel,
                    Type = "String",
                    Length = 6,
                    Sort = 4
                });

                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "city",
                    Label = "",
                    Type = "String",
                    Length = 100,
                    Width = 130,
                    Sort = 4
                });

                Properties.SearchParameters.Add(new SearchParameter
                {
                    Name = "country",
                    Label = Resource.CountryLabel,
                    Type = "String",
                    Length = 100,
                    Sort = 5
                });
            }

            // Assigned after the defaults are added, so the view model sees the full list.
            viewModel.SearchParameters = Properties.SearchParameters;
        }

        #endregion

        #region Logic Methods

        /// <summary> Validates the provider state and returns true on success false on failture </summary>
        /// <returns></returns>
        private bool CheckDatabaseAvailability()
        {
            try
            {
                // sanity check
                if (string.IsNullOrEmpty(ConnectionString) ||
                    string.IsNullOrEmpty(ConnectionProvider)
                    || !IsValidQueryString() || Mapping == null)
                {
                    // With Properties.Debug set, the provider still reports itself available
                    // despite a bad configuration.
                    Logger.Log("GenericSQLAddressProvider: Invalid configuration", Category.Warn, Priority.Medium);
                    return Properties.Debug;
                }

                // When GetConnection returns null, the Open call throws and lands in the catch
                // below.
                using (var connection = GetConnection())
                {
                    connection.Open();
                    connection.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(string.Format("GenericSQLAddressProvider error: {0}", e), Category.Warn, Priority.Medium);
                return Properties.Debug;
            }
        }

        /// <summary> When true, the user control enables the search button. </summary>
        /// <returns></returns>
        internal bool CanSearch()
        {
            // True as soon as one named parameter has a non-null value; an empty string counts,
            // because only null is excluded.
            return Properties.SearchParameters.Any(x => x.Value != null && !string.IsNullOrEmpty(x.Name));
        }

        /// <summary> Do a new search. Returns immediatly, but launches a new async task for the search. </summary>
        internal void Search()
        {
            // Returns without raising any event, so BeginSearchEvent and EndSearchEvent always
            // come in pairs.
            if (!CanSearch()) return;

            RaiseBeginSearch();

            Task.Factory.StartNew(DoSearch);
        }

        /// <summary> Runs the query. Must be async </summary>
        internal void DoSearch()
        {
            try
            {
                // Without SafeQuery, each quoted literal that holds placeholders becomes one
                // parameter. Example: with lastName "Smith", "WHERE name LIKE '%{lastName}%' AND
                // city = {city}" becomes "WHERE name LIKE @text0 AND city = @city", with text0 =
                // "%Smith%".
                if (!SafeQuery)
                {
                    System.Diagnostics.Trace.TraceWarning("GenericSqlAddressProvider: Use SafeQuery true and make sure the placeholders supports the safer sql parameter style.");
                }
                var texts = new List<SearchParameter>();
                // without SafeQuery a quoted text holding placeholders goes in as one param, holding the text with the values
                var statement = new StringBuilder().Append(SafeQuery ? QueryString : Regex.Replace(QueryString, @"'(?:[^']|'')*'", m =>
                {
                    // Only named parameters whose {name} appears inside this literal count; a
                    // literal without any is returned untouched.
                    var placeholders = Properties.SearchParameters.Where(x => !string.IsNullOrEmpty(x.Name) && m.Value.Contains("{" + x.Name + "}")).ToList();
                    if (!placeholders.Any())
                        return m.Value;

                    // Strips the outer quotes and turns doubled quotes back into single ones,
                    // because the value travels as a parameter rather than as SQL text.
                    var text = new StringBuilder(m.Value.Substring(1, m.Length - 2).Replace("''", "'"));
                    foreach (var sp in placeholders)
                        text.Replace("{" + sp.Name + "}", sp.Value == null ? "" : sp.Value.ToString());
                    // Names are numbered by how many literals have been rewritten so far: text0,
                    // text1, and so on.
                    texts.Add(new SearchParameter { Name = "text" + texts.Count, Value = text.ToString() });
                    return "@" + texts.Last().Name;
                }));

                // Runs after the literal rewrite, so only placeholders left outside quotes, or all
                // of them when SafeQuery is on, become @name references.
                foreach (var sp in Properties.SearchParameters.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    statement.Replace("{" + sp.Name + "}", "@" + sp.Name);
                }

                var result = new DataSet();

                using (var cnn = GetConnection())
                {
                    cnn.Open();

                    var command = cnn.CreateCommand();
                    command.CommandText = statement.ToString();


                    // Every named search parameter is added, whether or not the statement refers
                    // to it, followed by the generated text parameters.
                    foreach (var sp in Properties.SearchParameters.Where(x => !string.IsNullOrEmpty(x.Name)).Concat(texts))
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "@" + sp.Name;
                        // Every value goes in as a string, and null becomes "".
                        parameter.Value = sp.Value == null ? "" : sp.Value.ToString();
                        command.Parameters.Add(parameter);
                    }

                    Debug(Logger, "GenericSQLAddressProvider query string: {0}", command.CommandText);
                    using (var reader = command.ExecuteReader())
                    {
                        // The table name "Contact" is the name ConvertToContactList looks for.
                        result.Load(reader, LoadOption.OverwriteChanges, "Contact");
                        cnn.Close();
                    }
                }

                Logger.Log("GenericSQLAddressProvider: SQL query successful", Category.Info, Priority.Medium);
                RaiseSearchResult(ConvertToContactList(result));
            }
            catch (Exception e)
            {
                Logger.Log("GenericSQLAddressProvider search exception: " + e, Category.Exception, Priority.Medium);
                RaiseError(Resource.SearchErrorNotKnown);
            }
            finally
            {
                // Runs after both success and failure, so listeners can always close their busy
                // state.
                RaiseEndSearch();
            }
        }

        /// <summary> Validates, that the statement does not contain keywords to change data </summary>
        /// <returns></returns>
        private bool IsValidQueryString()
        {
            if (string.IsNullOrEmpty(QueryString))
                return false;

            // Matches whole words only, in any case. A column such as UpdateDate or last_update
            // passes, while "; DELETE FROM x" is rejected.
            return !Regex.IsMatch(QueryString, @"\b(update|insert|drop|delete)\b", RegexOptions.IgnoreCase);
        }

        /// <summary> Returns SQL connection </summary>
        /// <returns></returns>
        private DbConnection GetConnection()
        {
            if (string.IsNullOrEmpty(ConnectionProvider) || string.IsNullOrEmpty(ConnectionString))
                return null;

            // Column 2 of the factory table is the invariant name, so ConnectionProvider must hold
            // a registered invariant name.
            if (!DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>().Any(r => r[2].Equals(ConnectionProvider)))
                return null;

            var connection = DbProviderFactories.GetFactory(ConnectionProvider).CreateConnection();

            // The key is disposed right after the configured connection string is passed through
            // Secure.DecryptSecretString.
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                connection.ConnectionString = Secure.DecryptSecretString(key, ConnectionString);
            }

            return connection;
        }

        /// <summary> Converts a result from the command into a list of contacts </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private List<ContactItem> ConvertToContactList(DataSet result)
        {
            // An empty list also results when the query failed to produce the Contact table.
            if (result == null || !result.Tables.Contains("Contact"))
                return new List<ContactItem>();

            try
            {
                // DataSet.GetXml writes one Contact element per row with a child element per
                // column, so mapping paths must match the column names exactly.
                var resultXml = result.GetXml();
                Debug(Logger, "GenericSQLAddressProvider result xml (be aware that the mapping is case sensitive): {0}", resultXml);
                var doc = XDocument.Parse(resultXml);

                // These values are handed to the converter next to the row data, as scope values
                // for the mapping.
                var providerScope = new Dictionary<string, object>();
                providerScope.Add("Provider_ID", "GENERIC_SQL");
                providerScope.Add("Provider_Name", "Generic SQL");

                var converted = ContactMappingConverter.Convert(doc, Mapping, providerScope);

                return converted.ContactItems;
            }
            catch (Exception e)
            {
                Logger.Log(string.Format("GenericSQLAddressProvider error transforming result: {0}", e), Category.Exception, Priority.Medium);
                // Conversion errors are logged and produce an empty result, so DoSearch still
                // raises SearchResultEvent rather than ErrorResultEvent.
                return new List<ContactItem>();
            }
        }

        #endregion
    }
}
