/*
 * Builds SELECT statements against the ADDRESSES table and runs them through SqlClient. Each
 * statement is a fixed "TOP (n) … WHERE " prefix followed by a configured condition template whose
 * named placeholders are substituted. The connection string is stored encrypted and is decrypted
 * on every call. Search results come back as a DataSet with one table named "Contact", whose
 * columns are renamed by Translator. The query properties and ConnectionString must be set before
 * any Search call. IsServerAvailable sets ConnectionString itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Diagnostics;
using JalneTro.Shared.Helper;
using JalneTro.Security.Cryptography;

namespace AddressProvider.CobraAddressProvider
{
    class CobraCommand
    {
        /// <summary>
        /// With 100 the prefix becomes "SELECT TOP (100) * FROM ADDRESSES WHERE ", and then the
        /// configured condition is appended.
        /// </summary>
        private const int MaxRows = 100;
        private const string Where = "WHERE ";
        private const string QuerySearchStart = "SELECT TOP ({0}) * FROM ADDRESSES ";

        #region Querys
        public string QuerySearchNormal { get; set; }
        public string QuerySearchCustom { get; set; }
        public string QuerySearchPhone { get; set; }
        public string ConnectionString { get; set; }
        #endregion

        #region Search Methods
        /// <summary>
        /// Each {name} placeholder in QuerySearchNormal is replaced with its value after quote
        /// doubling, and a placeholder that is absent from the template is left alone. For example,
        /// company O'Neil becomes O''Neil.
        /// </summary>
        public DataSet Search(string company, string lastName, string firstName, string street, string plz,
                           string city, string country, string companyNumber)
        {
            var sb = new StringBuilder().AppendFormat(QuerySearchStart, MaxRows).Append(Where).Append(this.QuerySearchNormal);
            sb.Replace("{company}", EscapeValue(company));
            sb.Replace("{lastName}", EscapeValue(lastName));
            sb.Replace("{firstName}", EscapeValue(firstName));
            sb.Replace("{street}", EscapeValue(street));
            sb.Replace("{plz}", EscapeValue(plz));
            sb.Replace("{city}", EscapeValue(city));
            sb.Replace("{country}", EscapeValue(country));
            sb.Replace("{companyNumber}", EscapeValue(companyNumber));

            return SearchCommand(sb.ToString());
        }

        public DataSet Search(string columnName, string searchText)
        {
            // An empty column name is rejected before any translation or database access.
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentException("Not custom Field is selected");
            }           

            Translator translator = new Translator();
            // The name from the user interface is mapped to a database column name before it is
            // substituted into the template.
            columnName = translator.TranslateToColumnName(columnName);
            var sb = new StringBuilder().AppendFormat(QuerySearchStart, MaxRows).Append(Where).Append(this.QuerySearchCustom);
            sb.Replace("{columnName}", columnName);
            sb.Replace("{searchText}", EscapeValue(searchText));

            return SearchCommand(sb.ToString());
        }


        public DataSet Search(string phoneNumber)
        {
            var sb = new StringBuilder().AppendFormat(QuerySearchStart, MaxRows).Append(Where).Append(this.QuerySearchPhone);
            sb.Replace("{phoneNumber}", EscapeValue(phoneNumber));

            return SearchCommand(sb.ToString());
        }

        /// <summary>
        /// Doubling each single quote keeps the value inside a quoted SQL literal, as in a'b
        /// becoming a''b. A null value passes through as null.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The DataSet is fully loaded before the connection is disposed, so the returned data does
        /// not depend on the connection. Open and execute errors are not caught here and reach the
        /// caller.
        /// </summary>
        private DataSet SearchCommand(string query)
        {
            string conn = GetUnprotectedConnectionString();
            using (SqlConnection sqlConn = new SqlConnection(conn))
            {
                sqlConn.Open();

                var cmd = sqlConn.CreateCommand();
                cmd.CommandText = query;
                var cmdReader = cmd.ExecuteReader();
                var ds = new DataSet();
                ds.Load(cmdReader, LoadOption.OverwriteChanges, new string[] { "Contact" });

                Translator translator = new Translator();
                // Each column is renamed from its database name to the name produced by
                // TranslateToUsername, which reverses the mapping used by the custom search.
                foreach (DataColumn column in ds.Tables["Contact"].Columns)
                {
                    column.ColumnName = translator.TranslateToUsername(column);
                }

                return ds;
            }
        }
        #endregion
        private string GetUnprotectedConnectionString()
        {
            // The key is disposed right after the decryption, so only the plaintext string remains
            // in use.
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
            {
                return Secure.DecryptSecretString(key, this.ConnectionString);
            }
        }
        #region Custom Search
        public bool IsServerAvailable(string connString)
        {
            // Storing connString is a side effect: later calls on this instance use the same
            // connection string.
            this.ConnectionString = connString;
            string conn = GetUnprotectedConnectionString();
            using (SqlConnection sqlConn = new SqlConnection(conn))
            {
                try
                {
                    sqlConn.Open();
                    return true;
                }
                catch (Exception e)
                {
                    // Open failures are logged with the full message stack and reported as false
                    // instead of being thrown.
                    Trace.TraceError("Couldn't connect to Cobra because of: " + e.ToMessageStack());
                    return false;
                }
            }
        }

        public List<DataColumn> GetColumns()
        {
            string conn = GetUnprotectedConnectionString();
            using (SqlConnection sqlConn = new SqlConnection(conn))
            {
                try
                {
                    sqlConn.Open();

                    var cmd = sqlConn.CreateCommand();
                    // TOP (0) returns no rows, only the column schema of ADDRESSES.
                    cmd.CommandText = string.Format(QuerySearchStart, 0);
                    var cmdReader = cmd.ExecuteReader();
                    var ds = new DataSet();
                    ds.Load(cmdReader, LoadOption.OverwriteChanges, new string[] { "Contact" });

                    // These columns keep their database names and are not translated, unlike the
                    // columns in search results.
                    return ds.Tables["Contact"].Columns.Cast<DataColumn>().ToList();
                }
                catch
                {
                    // Any failure, including an unset ConnectionString, yields an empty list.
                    return new List<DataColumn>();
                }
            }
        }
        #endregion
    }
}
