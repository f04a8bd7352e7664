using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Xsl;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Security.Cryptography;
using JalneTro.Server.DocumentParameter.CustomXmlHandling;
using JalneTro.Server.DocumentParameter.DataSourceComponents;
using JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Xunit;

namespace JalneTro.Server.DocumentParameter.Tests
{
    public class DocumentParameterTests
    {
        private const string Section =
            "<CustomContentSection><DataNodes><Text Id='Customer' Label='Customer' /><Text Id='Greeting' Label='Greeting' /></DataNodes>" +
            "<Arguments><Value key='Customer'>O'Neil</Value></Arguments></CustomContentSection>";

        private static byte[] NewDocx()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Offer")))));
                }
                return stream.ToArray();
            }
        }

        /// <remarks>Without SafeQuery the values go in as parameters too (a quoted text holding a placeholder as one), so the apostrophe of the value is kept.</remarks>
        [Theory]
        [InlineData(true, "SELECT 'Dear ' || {Customer} AS Salutation")]
        [InlineData(false, "SELECT 'Dear {Customer}' AS Salutation")]
        [InlineData(false, "SELECT 'Dear ' || {Customer} AS Salutation")]
        public void InitialDataWritesTheParametersFromConnectArgumentsAndSqlDataSource(bool safeQuery, string query)
        {
            // The SQL data source runs against SQLite in memory (Mono's provider); its connection
            // string is stored encrypted with the symmetric key.
            var keyContainer = KeyContainer.UnprotectedKeyContainer("SymmetricEncryptionKey", Secure.GetStrongRandom(32));
            string connectionString;
            using (var key = keyContainer.GetUnprotected())
                connectionString = Secure.EncryptSecretString(key, "Data Source=:memory:").Value;
            var configuration =
                "<Configuration><CustomContentSection><DataNodes><Text Id='Customer' Label='Customer' /><Text Id='Greeting' Label='Greeting' /></DataNodes></CustomContentSection>" +
                "<DataSources><SqlDataSource Id='Db'><ConnectionString>" + connectionString + "</ConnectionString><ConnectionProvider>Mono.Data.Sqlite</ConnectionProvider><SafeQuery>" + (safeQuery ? "true" : "false") + "</SafeQuery>" +
                "<Selector LoadBehavior='OnlyOnce'><Query>" + query + "</Query>" +
                "<Result><SingleMap><Map Source='Salutation' Target='Greeting' /></SingleMap></Result></Selector></SqlDataSource></DataSources></Configuration>";

            var module = new DocumentParameterModule();
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" }, DocumentLanguageId = 1033 });
            context.AddService("Arguments_" + module.Id, XElement.Parse("<Arguments><Value key='Customer'>O'Neil</Value></Arguments>"));
            var content = new ContentContainer(NewDocx(), "Word Template");

            module.Execute(context, content, configuration);

            var part = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            var nodes = part.Sections.Single(s => s.Name == "Parameter").DataNodes;
            Assert.Equal("O'Neil", nodes.Single(n => n.Id == "Customer").GetValue());
            Assert.Equal("Dear O'Neil", nodes.Single(n => n.Id == "Greeting").GetValue());
        }

        [Fact]
        public void AComputedXPathValueIsWrittenToItsNode()
        {
            var module = new DocumentParameterModule();
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" }, DocumentLanguageId = 1033 });
            var content = new ContentContainer(NewDocx(), "Word Template");
            var store = content.GetCurrentTemplateData<ICustomXmlStore>();
            var stored = store.GetCustomXmlPart<JalneTroDocumentPart>();
            stored.CreateContent();
            store.UpdateOrCreateCustomXmlPart(stored);
            content.SetCurrentTemplateData(store);

            module.Execute(context, content, "<Configuration><CustomContentSection><DataNodes><XPath Id='Greeting' XPath=\"concat('Dear ', 'Anna')\" /></DataNodes></CustomContentSection></Configuration>");

            var part = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            Assert.Equal("Dear Anna", ((XPathNode)part.Sections.Single(s => s.Name == "Parameter").DataNodes.Single()).Value);
        }

        [Theory]
        [InlineData("GetInitialData", "O'Neil")]
        [InlineData("GetDesignData", " ")]
        public void ConfigurationSectionIsNamedByPrefixAndTakesArgumentsExceptInDesign(string command, string expected)
        {
            var parameters = new Dictionary<string, object> { { "Cmd", command }, { "Prefix", "Parameter" } };

            var section = (CustomContentSection)new DocumentParameterConverter().Convert(Section, typeof(CustomContentSection), parameters, CultureInfo.InvariantCulture);

            Assert.Equal("Parameter", section.Name);
            Assert.Equal(new[] { "Customer", "Greeting" }, section.DataNodes.Select(n => n.Id));
            Assert.Equal(expected, section.DataNodes[0].GetValue());
        }

        [Fact]
        public void SerializedSectionKeepsItsNodesThroughTheStylesheet()
        {
            var input = new CustomContentSection { Name = "Parameter" };
            input.DataNodes.Add(new TextNode { Id = "Subject", Text = "Offer" });
            input.DataNodes.Add(new CheckBoxNode { Id = "Urgent", IsChecked = true });
            var arguments = new XsltArgumentList();
            arguments.AddParam("Cmd", string.Empty, "ChangeDocumentParameter");

            var section = (CustomContentSection)new DocumentParameterConverter().Convert(input, typeof(CustomContentSection), arguments, CultureInfo.InvariantCulture);

            Assert.Equal("Parameter", section.Name);
            Assert.Equal(new[] { "Offer", "true" }, section.DataNodes.Select(n => n.GetValue()));
        }

        [Fact]
        public void SafeQueryTurnsPlaceholdersIntoParameters()
        {
            var query = "SELECT Name FROM Person WHERE City = {Address.City} AND Remark = 'Dear {Customer}!'";
            var source = new SqlDataSource();

            Assert.Equal("SELECT Name FROM Person WHERE City = @AddressCity AND Remark = 'Dear ' + @Customer + '!'",
                source.ReplaceQueryPlaceHolder(query, new CustomContentSection()));
            Assert.Equal(new[] { "@AddressCity", "@Customer" }, source.AssembleParameter(query).Select(p => p.Item2));
            // A placeholder between two quoted texts stays outside them.
            Assert.Equal("SELECT Name FROM Person WHERE Type = 'A' AND City = @AddressCity AND State = 'open'",
                source.ReplaceQueryPlaceHolder("SELECT Name FROM Person WHERE Type = 'A' AND City = {Address.City} AND State = 'open'", new CustomContentSection()));
        }

        [Fact]
        public void ARepeatedPlaceholderIsOneParameter()
        {
            Assert.Equal(new[] { "@Customer" }, new SqlDataSource().AssembleParameter("SELECT {Customer} || ' ' || {Customer}").Select(p => p.Item2));
        }

        [Fact]
        public void PlaceholderWithoutDataNodeIsAConfigurationError()
        {
            var input = new CustomContentSection();
            input.DataNodes.Add(new TextNode { Id = "Customer", Text = "Muster" });

            var ex = Assert.Throws<ConfigurationException>(() => new SqlDataSource().ReplaceQueryPlaceHolder("SELECT {Customer}, {City}", input, false, new SqlCommand()));

            Assert.Contains("'City'", ex.Message);
        }

        [Theory]
        [InlineData("SilentInitialData", "OnlyOnce,Always")]
        [InlineData("ChangeDocumentParameter", "Always")]
        public void FirstLoadRunsOnlyOnceSelectorsBeforeAlwaysOnes(string command, string expected)
        {
            var arguments = new DocumentFunctionArgs { Commands = new[] { command } };

            Assert.Equal(expected, string.Join(",", DataSourceLoader.GetCurrentLoadBehavior(arguments)));
        }
    }
}
