using JalneTro.Security.Cryptography;
using JalneTro.Server.DocumentParameter.Resources;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources
{
    /// <summary>
    /// Sql Datasource
    /// </summary>
    public class SqlDataSource : BaseDataSource
    {
        [XmlIgnore]
        private bool _safeQuery = true;

        /// <summary>
        /// If true query placeholders are sent as named @parameters for safe queries
        /// </summary>
        [XmlElement("SafeQuery")]
        public bool SafeQuery
        {
            get { return _safeQuery; }
            set { _safeQuery = value; }
        }
        /// <summary>
        /// Connection string to the database
        /// </summary>
        [XmlElement("ConnectionString")]
        public string ConnectionString { get; set; }
        /// <summary>
        /// Connection provider. The provider must be added to the machines.config.
        /// Can be OLEDB, SQL, ODBC or other depending on the installed providers.
        /// SQL Server : System.Data.SqlClient
        /// SQL Azure : System.Data.SqlClient
        /// OLEDB : System.Data.OleDb
        /// ODBC : System.Data.Odbc
        /// Oracle : Oracle.DataAccess.Client
        /// Example: https://msdn.microsoft.com/de-de/library/dd0w4a2z.aspx
        /// </summary>
        [XmlElement("ConnectionProvider")]
        public string ConnectionProvider { get; set; }

        /// <summary>
        /// Establishes a database connection. If ConnectionProvider or ConnectionString is empty
        /// null is returned.
        /// Finds the data provider in the system, if not available null is returned.
        /// </summary>
        private DbConnection GetConnection()
        {
			if (string.IsNullOrEmpty(ConnectionProvider) || string.IsNullOrEmpty(ConnectionString))
			{
				return null;
			}

			if (!DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>().Any(r => r[2].Equals(ConnectionProvider)))
			{
				return null;
			}

			var connection = DbProviderFactories.GetFactory(ConnectionProvider).CreateConnection();
			if (connection == null)
            {
               throw new NullReferenceException($"SqlDataSource couldn't create a connection, maybe provider not available: '{ConnectionProvider}'.");
            }            

            connection.ConnectionString = GetUnprotectedConnectionString(ConnectionString);
            return connection;          

        }

        private string GetUnprotectedConnectionString(string connectionString)
        {
            using (var unProtectedKey = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                return Secure.DecryptSecretString(unProtectedKey, connectionString);
            }
        }

        /// <summary>
        /// Creates and build the query with the provided values from the available data fields.
        /// The assembled command string is executed and placed in a DataTable. 
        /// The values from the return DataTable are mapped onto the input
        /// and the node IDs are linked to the mapped return values. The property 
        /// ReturnValue.Key == CustomDataNode.Id.Value
        /// </summary>
        public override CustomContentSection ExecuteSelector(Selector selector, CustomContentSection input, XElement viewDataNodes)
        {
            var connection = GetConnection();
            DataTable resultTable = new DataTable();
            using (var command = connection.CreateCommand())
            {
                if (_safeQuery)
                {
                    //replace DataNodes.Id with @param
                    var parameterList = AssembleParameter(selector.Query);
                    foreach (var parameter in parameterList)
                    {
                        var sqlParameter = command.CreateParameter();
                        sqlParameter.ParameterName = parameter.Item2;
                        string documentParameterKey = parameter.Item1.Substring(1, parameter.Item1.Length - 2);
                        CustomDataNode node = input.DataNodes.FirstOrDefault(x => x.Id == documentParameterKey);
                        if (node == null)
                        {
                            throw new ConfigurationException(
                                string.Format(
                                    Resources.Resources.QueryPlaceHolderNotFoundInDataNodes,
                                    documentParameterKey));
                        }
                        sqlParameter.Value = node.GetValue();
                        command.Parameters.Add(sqlParameter);
                    }
                }
                command.CommandText = ReplaceQueryPlaceHolder(selector.Query, input, _safeQuery, command);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    resultTable.Load(reader, LoadOption.OverwriteChanges);
                }
                connection.Close();
            }
            return MapResults(resultTable, selector, input, viewDataNodes);
        }

        /// <summary>
        /// Assembles the with placeholders named parameters
        /// </summary>
        /// <param name="query"></param>
        public List<Tuple<string, string>> AssembleParameter(string query)
        {
            var sqlParameters = new List<Tuple<string, string>>();
            foreach (Match placeHolder in Regex.Matches(query, @"\{.*?\}"))
            {
                string replacement = "@" + placeHolder.Value.Substring(1, placeHolder.Length - 2).Replace(".", string.Empty);
                if (sqlParameters.Any(p => p.Item2 == replacement))
                {
                    continue;
                }
                sqlParameters.Add(new Tuple<string, string>(placeHolder.Value, replacement));
            }
            return sqlParameters;
        }

        /// <summary>
        /// Search for all placeholders in the query and replace them with values from the sessiondata
        /// if safeQueryParam is true they are replaced with @Placeholder,
        /// else the values are added to the command as parameters:
        /// 'input-NodeId' --> @p0 holding 'input-Node.Value', NodeId --> @p1 holding Node.Value
        /// </summary>
        /// <param name="query">query</param>
        /// <param name="input">input</param>        
        /// <param name="safeQueryParam">set sql parameter like @input-NodeId</param>
        /// <param name="command">command that takes the values when safeQueryParam is false</param>
        public string ReplaceQueryPlaceHolder(string query, CustomContentSection input, bool safeQueryParam = true, DbCommand command = null)
        {
            foreach (Match mQuotations in Regex.Matches(query, @"'(?:[^']|'')*'"))
            {
                var placeholder = Regex.Match(mQuotations.Value, @"\{.*?\}").Value;
                if (placeholder.Length == 0)
                {
                    continue;
                }
              
                if (safeQueryParam)
                {
                    string replacement = "@" + placeholder.Substring(1, placeholder.Length - 2)
                        .Replace(".", string.Empty);

                    query = query.Replace(placeholder, "' + " + replacement + " + '");
                }
                else
                {
                    // the quoted text with the values of its placeholders goes in as one parameter
                    string text = Regex.Replace(mQuotations.Value.Substring(1, mQuotations.Length - 2).Replace("''", "'"), @"\{.*?\}", quoted =>
                    {
                        CustomDataNode node = input.DataNodes.FirstOrDefault(x => x.Id == quoted.Value.Substring(1, quoted.Length - 2));
                        if (node == null)
                        {
                            throw new ConfigurationException(
                                string.Format(
                                    Resources.Resources.QueryPlaceHolderNotFoundInDataNodes,
                                    quoted.Value.Substring(1, quoted.Length - 2)));
                        }
                        return node.GetValue();
                    });
                    query = query.Replace(mQuotations.Value, AddParameter(command, text));
                }
            }

            foreach (Match placeHolder in Regex.Matches(query, @"\{.*?\}"))
            {
                if (safeQueryParam)
                {
                    string replacement = "@" + placeHolder.Value.Substring(1, placeHolder.Length - 2)
                        .Replace(".", string.Empty);

                    query = query.Replace(placeHolder.Value, replacement);
                }
                else
                {
                    CustomDataNode node = input.DataNodes.FirstOrDefault(x => x.Id == placeHolder.Value.Substring(1, placeHolder.Length - 2));
                    if (node == null)
                    {
                        throw new ConfigurationException
                        (
                            string.Format(Resources.Resources.QueryPlaceHolderNotFoundInDataNodes,
                                placeHolder.Value.Substring(1, placeHolder.Value.Length - 2))
                        );
                    }
                    query = query.Replace(placeHolder.Value, AddParameter(command, node.GetValue()));
                }
            }
            return query;
        }

        /// <summary>
        /// Adds the value to the command as a parameter and returns the parameter name
        /// </summary>
        private static string AddParameter(DbCommand command, string value)
        {
            var sqlParameter = command.CreateParameter();
            sqlParameter.ParameterName = "@p" + command.Parameters.Count;
            sqlParameter.Value = value;
            command.Parameters.Add(sqlParameter);
            return sqlParameter.ParameterName;
        }
    }
}
