using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;
using Xunit;

namespace AddressProvider.CobraAddressProvider.Tests
{
    /// <summary>
    /// No Microsoft SQL Server runs here, so the search is followed from the DataSet its query gives on: the
    /// columns named as SearchCommand names them, then the conversion of SearchMaskViewModel.Search.
    /// </summary>
    public class CobraAddressProviderTests
    {
        private static readonly string[] Columns = { "ID", "COMPANY1", "DEPARTMENT0", "LASTNAME0", "FIRSTNAME0", "STREET0", "ZIP0", "CITY0", "COUNTRY0", "PHONE0", "EMAIL0" };

        /// <summary>A result of "SELECT TOP (100) * FROM ADDRESSES ..." as DataSet.Load reads it into the "Contact" table.</summary>
        private static DataSet QueryResult(params object[][] rows)
        {
            var table = new DataTable("Contact");
            foreach (var column in Columns)
                table.Columns.Add(column);
            foreach (var row in rows)
                table.Rows.Add(row);
            var ds = new DataSet();
            ds.Load(table.CreateDataReader(), LoadOption.OverwriteChanges, "Contact");

            var translator = new Translator();
            foreach (DataColumn column in ds.Tables["Contact"].Columns)
                column.ColumnName = translator.TranslateToUsername(column);
            return ds;
        }

        /// <summary>The part's own conversion, as Search runs it: its embedded stylesheet over the DataSet's XML.</summary>
        private static ContactList Contacts(DataSet ds)
        {
            var stylesheet = XDocument.Load(typeof(Translator).Assembly.GetManifestResourceStream("AddressProvider.CobraAddressProvider.ViewModels.CobraToContactList.xsl"));
            var compiledStylesheet = new XslCompiledTransform();
            compiledStylesheet.SafeLoadWithEmbeddedImportFiles(stylesheet.CreateReader());
            using (var memoryStream = new MemoryStream())
            {
                compiledStylesheet.Transform(XDocument.Parse(ds.GetXml()).CreateReader(), new XmlTextWriter(memoryStream, new UTF8Encoding()));
                memoryStream.Position = 0;
                return XmlHelper.DeserializeNotStrict<ContactList>(memoryStream);
            }
        }

        [Fact]
        public void TheRowsOfTheQueryBecomeContacts()
        {
            var contacts = Contacts(QueryResult(
                new object[] { "17", "Muster AG", "Einkauf", "Vogel", "Daniel", "Gartenstrasse 17", "8002", "Zürich", "CH", "044 123 45 67", "d.vogel@muster.ch" },
                new object[] { "18", null, null, "Zeller", "Monika", "Birkenweg 5", "80331", "München", "DE", null, null })).ContactItems;

            Assert.Equal(2, contacts.Count);
            var vogel = contacts[0];
            Assert.Equal(("17", AddressTypEnum.CompanyAndPersonData), (vogel.Id, vogel.AddressType));
            Assert.Equal(("Muster AG", "Einkauf"), (vogel.Company.CompanyName.Lines.Single(), vogel.Company.Department));
            Assert.Equal(("Daniel", "Vogel"), (vogel.Person.FirstName, vogel.Person.LastName));
            Assert.Equal(("Gartenstrasse 17", "8002", "Zürich", "CH"),
                (vogel.Company.Address.Street, vogel.Company.Address.City.ZipCode, vogel.Company.Address.City.Name, vogel.Company.Address.Country.ShortCode));
            Assert.Equal(CompanyCommunicationTypeEnum.Phone_central, vogel.Company.Communication.Single().Type);
            Assert.Equal("d.vogel@muster.ch", vogel.Person.Communication.Single(c => c.Type == PersonCommunicationTypeEnum.Email_direct).Value);

            var zeller = contacts[1];
            Assert.Equal(AddressTypEnum.PersonData, zeller.AddressType);
            Assert.Equal(("Monika", "Zeller", "München", "DE"), (zeller.Person.FirstName, zeller.Person.LastName, zeller.Person.Address.City.Name, zeller.Person.Address.Country.ShortCode));
        }

        [Fact]
        public void AnEmptyResultGivesNoContacts()
        {
            Assert.Empty(Contacts(QueryResult()).ContactItems);
        }

        [Fact]
        public void ACustomSearchWithoutAFieldIsRefusedBeforeConnecting()
        {
            Assert.Throws<ArgumentException>(() => new CobraCommand().Search(null, "Vogel"));
        }
    }
}
