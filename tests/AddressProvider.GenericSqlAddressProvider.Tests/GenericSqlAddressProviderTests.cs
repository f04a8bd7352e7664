using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using JalneTro.Extensions.AddressProvider;
using JalneTro.Security.Cryptography;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;
using Npgsql;
using Xunit;
using static JalneTro.Loopback;

namespace AddressProvider.GenericSqlAddressProvider.Tests
{
    /// <summary>
    /// A PostgreSQL server of its own, in a temporary folder on 127.0.0.1 and a free port, with a table of contacts.
    /// initdb refuses root, so as root the server runs as the postgres user.
    /// </summary>
    public sealed class PostgresServer : IDisposable
    {
        public const string User = "jalnetro";
        public const string Password = "secret";

        private static readonly bool AsRoot = Environment.UserName == "root";
        private readonly string bin = Directory.GetDirectories("/usr/lib/postgresql").OrderBy(d => int.Parse(Path.GetFileName(d))).Last() + "/bin/";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "jalnetro-pg-" + Guid.NewGuid().ToString("N"));

        public int Port { get; } = FreePort();

        public PostgresServer()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "pw"), Password);
            if (AsRoot)
                Run("chown", $"-R postgres {dir}");
            Run(bin + "initdb", $"-D {dir}/data -U {User} --pwfile={dir}/pw --auth=scram-sha-256 -E UTF8 --locale=C --no-sync");
            Run(bin + "pg_ctl", $"start -w -D {dir}/data -l {dir}/log -o \"-h 127.0.0.1 -p {Port} -k {dir}\"");

            using (var connection = new NpgsqlConnection(ConnectionString(Password, Port)))
            {
                connection.Open();
                new NpgsqlCommand("CREATE TABLE contacts (company text, \"firstName\" text, \"lastName\" text, street text, plz text, city text, country text)", connection).ExecuteNonQuery();
                foreach (var row in new[]
                {
                    new[] { "Muster AG", "Hans", "Muster", "Bahnhofstrasse 1", "8001", "Zürich", "Schweiz" },
                    new[] { "", "Anna", "Muster", "Marktgasse 5", "3011", "Bern", "Schweiz" },
                    new[] { "", "Sean", "O'Neill", "Seestrasse 9", "6003", "Luzern", "Schweiz" },
                    new[] { "Keller GmbH", "Peter", "Keller", "Hauptstrasse 3", "4051", "Basel", "Schweiz" }
                })
                {
                    var insert = new NpgsqlCommand("INSERT INTO contacts VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", connection);
                    for (var i = 0; i < row.Length; i++)
                        insert.Parameters.AddWithValue("p" + i, row[i]);
                    insert.ExecuteNonQuery();
                }
            }
        }

        public static string ConnectionString(string password, int port) =>
            $"Host=127.0.0.1;Port={port};Username={User};Password={password};Database=postgres;Pooling=false";

        public void Dispose()
        {
            Run(bin + "pg_ctl", $"stop -w -m fast -D {dir}/data");
            Directory.Delete(dir, true);
        }

        private static void Run(string program, string arguments)
        {
            var start = AsRoot && program != "chown"
                ? new ProcessStartInfo("runuser", $"-u postgres -- {program} {arguments}")
                : new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (var process = Process.Start(start))
            {
                // The server pg_ctl starts may hold the pipes open: wait for the exit, not for the end of the output.
                var error = process.StandardError.ReadToEndAsync();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"{program} failed: {error.Result}");
            }
        }
    }

    /// <summary>
    /// The provider class does not load under Mono (IAddressSearchProvider names WPF's Control and BitmapSource), so the
    /// search runs here as its DoSearch does it: the statement from the configured query and the search parameters,
    /// the connection of the configured DbProviderFactory (Npgsql, registered in App.config) with the decrypted
    /// connection string, the result table as DataSet XML and its conversion with the provider's embedded default mapping.
    /// </summary>
    public class GenericSqlAddressProviderTests : IClassFixture<PostgresServer>
    {
        private static readonly PinnedArray Key = new PinnedArray(Secure.GetStrongRandom(32));
        private readonly PostgresServer server;

        static GenericSqlAddressProviderTests()
        {
            // The client's symmetric key, which decrypts the configured connection string.
            KeyContainer.FromUnprotected("SymmetricEncryptionKey", (byte[])Key.Array.Clone());
        }

        public GenericSqlAddressProviderTests(PostgresServer server)
        {
            this.server = server;
        }

        /// <summary>The default search parameters of Init, with the values of the search.</summary>
        private static List<SearchParameter> Parameters(string lastName, string city = null) =>
            new[] { "company", "firstName", "lastName", "street", "plz", "city", "country" }
                .Select(name => new SearchParameter { Name = name, Value = name == "lastName" ? lastName : name == "city" ? city : null }).ToList();

        /// <summary>DoSearch with GetConnection and ConvertToContactList.</summary>
        private static List<ContactItem> Search(string connectionProvider, string connectionString, string query, bool safeQuery, List<SearchParameter> parameters)
        {
            var texts = new List<SearchParameter>();
            var statement = new StringBuilder().Append(safeQuery ? query : Regex.Replace(query, @"'(?:[^']|'')*'", m =>
            {
                var placeholders = parameters.Where(x => !string.IsNullOrEmpty(x.Name) && m.Value.Contains("{" + x.Name + "}")).ToList();
                if (!placeholders.Any())
                    return m.Value;

                var text = new StringBuilder(m.Value.Substring(1, m.Length - 2).Replace("''", "'"));
                foreach (var sp in placeholders)
                    text.Replace("{" + sp.Name + "}", sp.Value == null ? "" : sp.Value.ToString());
                texts.Add(new SearchParameter { Name = "text" + texts.Count, Value = text.ToString() });
                return "@" + texts.Last().Name;
            }));
            foreach (var sp in parameters.Where(x => !string.IsNullOrEmpty(x.Name)))
                statement.Replace("{" + sp.Name + "}", "@" + sp.Name);

            var result = new DataSet();
            using (var cnn = GetConnection(connectionProvider, connectionString))
            {
                cnn.Open();
                var command = cnn.CreateCommand();
                command.CommandText = statement.ToString();
                foreach (var sp in parameters.Where(x => !string.IsNullOrEmpty(x.Name)).Concat(texts))
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + sp.Name;
                    parameter.Value = sp.Value == null ? "" : sp.Value.ToString();
                    command.Parameters.Add(parameter);
                }
                using (var reader = command.ExecuteReader())
                    result.Load(reader, LoadOption.OverwriteChanges, "Contact");
            }

            XElement mapping;
            using (var stream = typeof(Resource).Assembly.GetManifestResourceStream("AddressProvider.GenericSqlAddressProvider.Configuration.default_contact_mapping.xml"))
                mapping = XElement.Load(stream);
            return ContactMappingConverter.Convert(XDocument.Parse(result.GetXml()), mapping,
                new Dictionary<string, object> { { "Provider_ID", "GENERIC_SQL" }, { "Provider_Name", "Generic SQL" } }).ContactItems;
        }

        private static DbConnection GetConnection(string connectionProvider, string connectionString)
        {
            if (!DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>().Any(r => r[2].Equals(connectionProvider)))
                return null;

            var connection = DbProviderFactories.GetFactory(connectionProvider).CreateConnection();
            using (var key = KeyContainerEx.SymmetricKey.GetUnprotected())
                connection.ConnectionString = Secure.DecryptSecretString(key, connectionString);
            return connection;
        }

        private string EncryptedConnectionString(string password = PostgresServer.Password, int? port = null) =>
            Secure.EncryptSecretString(Key, PostgresServer.ConnectionString(password, port ?? server.Port)).Value;

        /// <summary>
        /// With SafeQuery the placeholders become parameters; without, a quoted text holding placeholders becomes one
        /// parameter holding the text with the values. Either way a value cannot leave its string literal.
        /// </summary>
        [Theory]
        [InlineData(true, "SELECT * FROM contacts WHERE \"lastName\" ILIKE {lastName} || '%' AND city ILIKE {city} || '%' ORDER BY \"firstName\"")]
        [InlineData(false, "SELECT * FROM contacts WHERE \"lastName\" ILIKE '{lastName}%' AND city ILIKE '{city}%' ORDER BY \"firstName\"")]
        public void SearchFindsTheMatchingRowsAsContacts(bool safeQuery, string query)
        {
            var connectionString = EncryptedConnectionString();

            var contacts = Search("Npgsql", connectionString, query, safeQuery, Parameters("muster"));

            Assert.Equal(new[] { "Anna", "Hans" }, contacts.Select(c => c.Person.FirstName));
            // The address is the company's where the row names one, else the person's.
            var hans = contacts[1];
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, hans.AddressType);
            Assert.Equal(new[] { "Muster AG" }, hans.Company.CompanyName.Lines);
            Assert.Equal(new[] { "Muster", "Bahnhofstrasse 1", "8001", "Zürich", "Schweiz" },
                new[] { hans.Person.LastName, hans.Company.Address.Street, hans.Company.Address.City.ZipCode, hans.Company.Address.City.Name, hans.Company.Address.Country.Name });
            Assert.Equal("Generic SQL", hans.AddressProviderData.Single().Name);
            var anna = contacts[0].Person;
            Assert.Equal(new[] { "Muster", "Marktgasse 5", "3011", "Bern" }, new[] { anna.LastName, anna.Address.Street, anna.Address.City.ZipCode, anna.Address.City.Name });

            Assert.Empty(Search("Npgsql", connectionString, query, safeQuery, Parameters("Muster", "Genf")));
            Assert.Equal(new[] { "Sean" }, Search("Npgsql", connectionString, query, safeQuery, Parameters("O'Neill")).Select(c => c.Person.FirstName));
            Assert.Empty(Search("Npgsql", connectionString, query, safeQuery, Parameters("x' OR 'a'='a")));
        }

        /// <summary>
        /// Without SafeQuery, on a server that reads backslashes in quoted text as escapes (standard_conforming_strings off),
        /// a backslash typed at the end of a search text is matched as typed and ends no quoted text.
        /// </summary>
        [Fact]
        public void WithoutSafeQueryABackslashInTheSearchTextIsMatchedAsTyped()
        {
            var connectionString = Secure.EncryptSecretString(Key, PostgresServer.ConnectionString(PostgresServer.Password, server.Port) + ";Options=-c standard_conforming_strings=off").Value;
            const string query = "SELECT * FROM contacts WHERE \"lastName\" = '{lastName}' OR city = '{city}'";

            Assert.Equal(new[] { "Hans" }, Search("Npgsql", connectionString, query, false, Parameters("Muster\\", "Zürich")).Select(c => c.Person.FirstName));
        }

        /// <summary>
        /// A wrong password, no server at the port, or a provider no application registered fail the search (for the last,
        /// GetConnection gives no connection); DoSearch raises its error for each.
        /// </summary>
        [Theory]
        [InlineData("Npgsql", "wrong password", false)]
        [InlineData("Npgsql", PostgresServer.Password, true)]
        [InlineData("Unregistered.Provider", PostgresServer.Password, false)]
        public void ARefusedLoginNoServerOrAnUnknownProviderFailTheSearch(string provider, string password, bool unreachable)
        {
            var connectionString = EncryptedConnectionString(password, unreachable ? FreePort() : (int?)null);

            Assert.ThrowsAny<Exception>(() => Search(provider, connectionString, "SELECT * FROM contacts", true, Parameters("Muster")));
        }
    }
}
