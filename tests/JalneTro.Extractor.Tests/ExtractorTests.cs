using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Extractor.Tests
{
    public class ExtractorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "extractor-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>An XSLT configuration that writes the document's text and the Connect arguments into a companion file.</summary>
        private string Configuration(bool active) =>
            "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'>" +
            "<xsl:param name='ConnectArgs' /><xsl:template match='/'><Extractor><Settings><Active>" + (active ? "true" : "false") + "</Active>" +
            "<Path>" + Path.Combine(folder, "sub", "doc") + "</Path><Extension>xml</Extension></Settings>" +
            "<FileContent><Data args='{$ConnectArgs}'><xsl:value-of select='//w:t' /></Data></FileContent></Extractor></xsl:template></xsl:stylesheet>";

        /// <summary>Runs the module as the client does on DocumentSaved: its IFunctionModule export in one document-function step over a .docx.</summary>
        private static ExecutionResult Run(string configuration, JalneTroDocumentModeEnum? mode, string command = "DocumentSaved")
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
                docx = stream.ToArray();
            }

            var container = new WordProcessingDocContainer(docx);
            if (mode != null)
                container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart { BindingMode = mode.Value });

            var module = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(typeof(ExtractorModule).Assembly)).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(container.ToArray(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command }, FileName = "letter.docx" });
            context.AddService("Arguments_" + module.Id, XElement.Parse("<Arguments><Value key='a'>1</Value><Value>skipped</Value><Value key='b' type='int'>2</Value></Arguments>"));
            return chain.Execute(context).Result;
        }

        [Fact]
        public void SavingABoundDocumentWritesTheCompanionFile()
        {
            var result = Run(Configuration(true), JalneTroDocumentModeEnum.NewDocument);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal("<Data args=\"a|string:1;b|int:2\">Hello</Data>", File.ReadAllText(Path.Combine(folder, "sub", "doc.xml")));
        }

        [Theory]
        [InlineData(JalneTroDocumentModeEnum.EditTemplate, "DocumentSaved")]
        [InlineData(null, "DocumentSaved")]
        [InlineData(JalneTroDocumentModeEnum.NewDocument, "InitialData")]
        public void UnboundDocumentsAndOtherCommandsWriteNothing(JalneTroDocumentModeEnum? mode, string command)
        {
            Assert.Equal(ExecutionResultType.OK, Run(Configuration(true), mode, command).GetResultType(true));
            Assert.False(Directory.Exists(folder));
        }

        [Theory]
        [InlineData("<Extractor />", LogMessageType.Warning)]
        [InlineData("<Extractor><Settings><Active>true</Active><Path> </Path></Settings></Extractor>", LogMessageType.Information)]
        [InlineData("<Extractor><Settings><Active>false</Active><Path>x</Path></Settings><FileContent><Data /></FileContent></Extractor>", LogMessageType.Information)]
        [InlineData("<Extractor><Settings><Active>true</Active><Path>{0}</Path></Settings><FileContent><Data /></FileContent></Extractor>", LogMessageType.Warning)]
        public void SettingsThatWriteNothingAreReported(string extractor, LogMessageType expected)
        {
            // The last case points Path at an existing folder, so writing fails.
            Directory.CreateDirectory(folder);
            var result = new ExtractorModule().WriteFileIfNeeded(string.Format(extractor, folder).DeserializeNotStrict<Extractor>(), "letter.docx");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(false));
            Assert.Single(result.GetMessages(expected));
            Assert.Empty(Directory.EnumerateFileSystemEntries(folder));
        }

        [Theory]
        [InlineData("<xsl:stylesheet")]
        [InlineData("<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><Other /></xsl:template></xsl:stylesheet>")]
        public void ABrokenStylesheetOrOutputGivesNoExtractor(string configuration)
        {
            Assert.Null(new ExtractorModule().Transform(new XDocument(new XElement("x")), null, configuration));
        }
    }
}
