using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Server.MetaData.Tests
{
    public class MetaDataTests
    {
        private static ContentContainer NewContent()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph()));
                }

                var container = new WordProcessingDocContainer(stream.ToArray());
                XNamespace ns = JalneTroDocumentPart.Namespace;
                container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart
                {
                    Content = new XElement(ns + "DataModel", new XElement(ns + "Parameter", new XElement(ns + "Text", new XAttribute("id", "Customer"), "O'Neil")))
                });
                return new ContentContainer(container.ToArray(), "Word Template");
            }
        }

        private static (ExecutionResult Result, WordprocessingDocument Document) Run(string configuration, string arguments = null)
        {
            // Composed through MEF, as the host finds its server function modules.
            var module = new CompositionContainer(new AssemblyCatalog(typeof(MetaDataModule).Assembly)).GetExportedValues<IServerFunctionModule>().OfType<MetaDataModule>().Single();
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" } });
            if (arguments != null)
            {
                context.AddService("Arguments_" + module.Id, XElement.Parse(arguments));
            }

            var content = NewContent();
            var result = module.Execute(context, content, configuration);
            return (result, content.GetCurrentTemplateData<WordProcessingDocContainer>().Document);
        }

        private static string Custom(WordprocessingDocument document, string name) =>
            document.CustomFilePropertiesPart?.Properties.Elements<CustomDocumentProperty>().SingleOrDefault(p => p.Name == name)?.InnerText;

        [Fact]
        public void InitialDataWritesCoreAndCustomPropertiesFromConfigurationDocumentAndArguments()
        {
            var (result, document) = Run(
                "<Configuration><Core><Subject>Offer</Subject><Title XPath=\"//*[@id='Customer']\">Unknown</Title></Core>" +
                "<Meta Name='Amount' Type='double'>12.5</Meta><Meta Name='Customer' XPath=\"//*[@id='Nobody']\">fallback</Meta></Configuration>",
                "<Arguments><Value key='Core.Keywords'>urgent</Value><Value key='Amount' type='int'>3</Value></Arguments>");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal("Offer", document.PackageProperties.Subject);
            Assert.Equal("O'Neil", document.PackageProperties.Title);
            Assert.Equal("urgent", document.PackageProperties.Keywords);
            Assert.Equal("3", Custom(document, "Amount"));
            Assert.Equal("fallback", Custom(document, "Customer"));
        }

        [Fact]
        public void InvalidEntriesAreWarnedAboutAndUnconvertibleValuesStayText()
        {
            var (result, document) = Run("<Configuration><Meta Name='Count' Type='int'>many</Meta><Meta Name='Core.Title'>x</Meta><Meta>nameless</Meta></Configuration>");

            Assert.Equal(3, result.GetMessages(LogMessageType.Warning).Count());
            Assert.Equal("many", Custom(document, "Count"));
            Assert.Null(document.PackageProperties.Title);
        }

        [Fact]
        public void StylesheetConfigurationGetsTheConnectArguments()
        {
            var (_, document) = Run(
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:param name='ConnectArgs' />" +
                "<xsl:template match='/'><Configuration><Meta Name='Args'><xsl:value-of select='$ConnectArgs' /></Meta></Configuration></xsl:template></xsl:stylesheet>",
                "<Arguments><Value key='A' type='int'>5</Value><Value>skipped</Value><Value key='B'>x</Value></Arguments>");

            Assert.Equal("A|int:5;B|string:x", Custom(document, "Args"));
        }
    }
}
