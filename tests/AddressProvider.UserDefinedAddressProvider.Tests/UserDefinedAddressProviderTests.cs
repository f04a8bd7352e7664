using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using AddressProvider.UserDefinedAddressProvider.ViewModels;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using JalneTro.Shared;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;
using JalneTro.Shared.Helper;
using Xunit;

namespace AddressProvider.UserDefinedAddressProvider.Tests
{
    /// <summary>
    /// The provider class does not load under Mono (IAddressSearchProvider names WPF's BitmapSource and Control), so
    /// these tests drive the search mask's view model beneath it, made without the provider: the selected data source
    /// loads its file (SelectedConfiguration, LoadDataTable), UpdateDataFilter filters the rows by the search fields,
    /// and the rows left are mapped to contacts as RefreshContactList does it.
    /// </summary>
    public class UserDefinedAddressProviderTests : IDisposable
    {
        private static readonly string[][] Rows =
        {
            new[] { "Typ", "Firma", "Name", "Vorname", "Strasse", "PLZ", "Ort" },
            new[] { "CompanyAndPerson", "Muster AG", "Muster", "Hans", "Bahnhofstrasse 1", "8001", "Zürich" },
            new[] { "Person", "", "Muster", "Anna", "Seeweg 5", "6003", "Luzern" },
            new[] { "CompanyAndPerson", "Beispiel GmbH", "Beispiel", "Peter", "Hauptgasse 3", "3011", "Bern" }
        };

        private readonly string folder = Path.Combine(Path.GetTempPath(), "UserDefinedAddressProvider.Tests", Guid.NewGuid().ToString("N"));

        static UserDefinedAddressProviderTests()
        {
            // The view model saves the selected data source in the user's settings.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "UserDefinedAddressProvider.Tests", "config"));
        }

        public UserDefinedAddressProviderTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private string WriteCsv()
        {
            var path = Path.Combine(folder, "adressen.csv");
            // A line of empty fields is dropped as an empty row.
            File.WriteAllText(path, string.Join("\r\n", Rows.Select(r => string.Join(";", r))) + "\r\n;;;;;;\r\n", Encoding.UTF8);
            return path;
        }

        private string WriteXlsx(string extension)
        {
            var path = Path.Combine(folder, "adressen." + extension);
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(new SheetData(Rows.Select(r => new Row(r.Select(v => v == ""
                    ? new Cell()
                    : new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(v)) })))));
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Adressen" }));
            }
            return path;
        }

        /// <summary>
        /// A data source as the settings dialog makes it: the blank entry's clone with each contact field mapped to its
        /// column, and the contact items found by the table's name.
        /// </summary>
        private static DataSourceConfiguration Configuration(string file, string tableName)
        {
            var columns = new Dictionary<string, string>
            {
                { "ContactType", "Typ" }, { "Company_Name", "Firma" }, { "Person_LastName", "Name" }, { "Person_FirstName", "Vorname" },
                { "Person_Street", "Strasse" }, { "Person_ZipCode", "PLZ" }, { "Person_City", "Ort" }, { "ID", "" }
            };
            var configuration = DataSourceConfiguration.CreateEmptyConfiguration(columns.Keys.Select(id => new ContactElement(id, id)).ToList()).Clone();
            foreach (var contact in configuration.Mapping.ContactMapping)
            {
                new MappingElement(contact, new Pair<string, string>(columns[contact.Id], columns[contact.Id]));
            }
            configuration.DataSourceName = "Adressen";
            configuration.SourceFileName = file;
            configuration.FirstRowAsHeaders = true;
            configuration.Mapping.ContactItemXPath = "//" + tableName;
            return configuration;
        }

        private static SearchMaskViewModel ViewModel(DataSourceConfiguration configuration)
        {
            // Its constructor needs the provider, which does not load here.
            var viewModel = (SearchMaskViewModel)FormatterServices.GetUninitializedObject(typeof(SearchMaskViewModel));
            viewModel.Configurations = new System.Collections.ObjectModel.ObservableCollection<DataSourceConfiguration> { configuration };
            viewModel.SelectedConfiguration = configuration;
            return viewModel;
        }

        private static List<ContactItem> Search(SearchMaskViewModel viewModel)
        {
            typeof(SearchMaskViewModel).GetMethod("UpdateDataFilter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            var input = (DataTable)typeof(SearchMaskViewModel).GetProperty("InputData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewModel);
            var filteredData = input.Clone();
            foreach (DataRowView row in input.DefaultView)
            {
                filteredData.ImportRow(row.Row);
            }
            var writer = new StringWriter();
            filteredData.WriteXml(writer);
            return ContactMappingConverter.Convert(XDocument.Parse(writer.ToString()), XElement.Parse(XmlHelper.Serialize(viewModel.SelectedConfiguration.Mapping)),
                new Dictionary<string, object> { { "Provider_ID", "UserDefined" }, { "Provider_Name", "UserDefinedAddressProvider" } }).ContactItems;
        }

        [Theory]
        [InlineData("csv")]
        [InlineData("xlsx")]
        [InlineData("XLSX")]
        public void SearchFindsTheRowsMatchingAllSearchFieldsMappedToContacts(string type)
        {
            var viewModel = ViewModel(type == "csv" ? Configuration(WriteCsv(), "CSV") : Configuration(WriteXlsx(type), "Adressen"));
            Assert.True(viewModel.IsDatasourceReady);
            Assert.True(viewModel.IsLastNameAvailable);
            Assert.False(viewModel.IsCustomerIdAvailable);

            viewModel.LastName = "muster";
            var contacts = Search(viewModel);

            Assert.Equal(new[] { "Hans", "Anna" }, contacts.Select(c => c.Person.FirstName));
            var hans = contacts[0];
            Assert.Equal(AddressTypEnum.CompanyAndPersonData, hans.AddressType);
            Assert.Equal(new[] { "Muster AG", "Muster", "Bahnhofstrasse 1", "8001", "Zürich" },
                new[] { hans.Company.CompanyName.Lines.Single(), hans.Person.LastName, hans.Person.Address.Street, hans.Person.Address.City.ZipCode, hans.Person.Address.City.Name });
            Assert.Equal("UserDefinedAddressProvider", hans.AddressProviderData.Single().Name);
            Assert.Equal(AddressTypEnum.PersonData, contacts[1].AddressType);

            viewModel.City = "Bern";
            Assert.Empty(Search(viewModel));
        }

        /// <summary>
        /// The settings dialog maps a column whose header has a space by its XML-encoded name, which the contact
        /// mapping reads; searching by that field filters the rows by the column itself.
        /// </summary>
        [Fact]
        public void AColumnWithASpaceInItsHeaderCanBeSearched()
        {
            var file = WriteCsv();
            File.WriteAllText(file, File.ReadAllText(file).Replace("Typ;Firma;", "Typ;Firmen Name;"), Encoding.UTF8);
            var configuration = Configuration(file, "CSV");
            configuration.Mapping.ContactMapping.Single(c => c.Id == "Company_Name").Path = "Firmen_x0020_Name";
            var viewModel = ViewModel(configuration);

            viewModel.Company = "beispiel";
            var contacts = Search(viewModel);

            Assert.Equal("Beispiel GmbH", contacts.Single().Company.CompanyName.Lines.Single());
        }

        /// <summary>
        /// A file that is missing or not readable as its type leaves the data source not ready, so nothing can be
        /// searched in it.
        /// </summary>
        [Theory]
        [InlineData("missing.csv")]
        [InlineData("invalid.xlsx")]
        public void AFileThatCannotBeReadLeavesTheDataSourceNotReady(string file)
        {
            var path = Path.Combine(folder, file);
            if (file.StartsWith("invalid"))
            {
                File.WriteAllText(path, "Typ;Firma\r\nPerson;Muster AG\r\n");
            }

            var viewModel = ViewModel(Configuration(path, "Adressen"));

            Assert.False(viewModel.IsDatasourceReady);
            Assert.False(viewModel.IsLastNameAvailable);
        }
    }
}
