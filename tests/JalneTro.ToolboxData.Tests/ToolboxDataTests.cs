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
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.ToolboxData.Tests
{
    public class ToolboxDataTests
    {
        private static ContentContainer NewContent(XElement toolbox)
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph()));
                }

                var container = new WordProcessingDocContainer(stream.ToArray());
                XNamespace ns = JalneTroDocumentPart.Namespace;
                container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart { Content = new XElement(ns + "DataModel", toolbox) });
                return new ContentContainer(container.ToArray(), "Word Template");
            }
        }

        private static (ExecutionResult Result, CustomContentSection[] Toolbox) Run(DocumentFunctionArgs arguments, DocumentFunctionSettings settings = null, XElement toolbox = null)
        {
            // Composed through MEF, as the client finds its function modules.
            var module = new CompositionContainer(new AssemblyCatalog(typeof(ToolboxDataModule).Assembly)).GetExportedValues<IFunctionModule>().OfType<ToolboxDataModule>().Single();
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(arguments);
            context.AddService<DocumentFunctionSettings>(settings ?? new DocumentFunctionSettings());

            var content = NewContent(toolbox);
            var result = ((IDocumentFunction)module).Execute(context, content, null);
            var part = content.GetCurrentTemplateData<WordProcessingDocContainer>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return (result, part.Sections.Where(s => s.Name == "Toolbox").ToArray());
        }

        [Fact]
        public void SavedDocumentGetsItsPathNameAndSaveDateInOneToolboxSection()
        {
            var settings = new DocumentFunctionSettings();
            settings.GetViewFor(new ToolboxDataModule())[JalneTroDocumentPart.NodeIdSaveTimestamp] = "2021-03-04T00:00:00";
            XNamespace ns = JalneTroDocumentPart.Namespace;
            var old = new XElement(ns + "Toolbox", new XElement(ns + "Text", new XAttribute("id", JalneTroDocumentPart.NodeIdSavePath), "old"));
            var fileName = Path.Combine(Path.GetTempPath(), "Offer.docx");

            var (result, toolbox) = Run(new DocumentFunctionArgs { Commands = new[] { "DocumentSaved" }, FileName = fileName }, settings, old);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            var nodes = Assert.Single(toolbox).DataNodes;
            Assert.Equal(3, nodes.Count);
            Assert.Equal(fileName, nodes.OfType<TextNode>().Single(n => n.Id == JalneTroDocumentPart.NodeIdSavePath).Text);
            Assert.Equal("Offer.docx", nodes.OfType<TextNode>().Single(n => n.Id == JalneTroDocumentPart.NodeIdDocumentName).Text);
            Assert.Equal(new DateTime(2021, 3, 4), nodes.OfType<DateTimeNode>().Single().DateTime);
        }

        [Fact]
        public void SavingKeepsTheToolNodesOfTheToolboxSection()
        {
            XNamespace ns = JalneTroDocumentPart.Namespace;
            var old = new XElement(ns + "Toolbox", new XElement(ns + "Tool", new XAttribute("id", "Logo")));

            var (_, toolbox) = Run(new DocumentFunctionArgs { Commands = new[] { "DocumentSaved" } }, toolbox: old);

            Assert.Contains("Logo", Assert.Single(toolbox).DataNodes.Select(n => n.Id));
        }

        [Fact]
        public void UnsavedDocumentGetsBlankPathAndNameAndToday()
        {
            var (_, toolbox) = Run(new DocumentFunctionArgs { Commands = new[] { "InitialData" } });

            var nodes = Assert.Single(toolbox).DataNodes;
            Assert.All(nodes.OfType<TextNode>(), n => Assert.Equal(" ", n.Text));
            Assert.Equal(DateTime.Today, nodes.OfType<DateTimeNode>().Single().DateTime);
        }

        [Theory]
        [InlineData(SenderType.Client, "Logo,DraftMode,FaxStamper,VectorSignature,Campaign," + "DocumentProperties.SavePath,DocumentProperties.DocumentName,DocumentProperties.SaveTimestamp")]
        [InlineData(SenderType.Server, "VectorSignature,Campaign,Disclaimer,Signature")]
        [InlineData(SenderType.Word, "")]
        public void DesignDataDependsOnTheSender(SenderType sender, string ids)
        {
            var (_, toolbox) = Run(new DocumentFunctionArgs { Commands = new[] { "DesignData" }, Sender = sender });

            Assert.Equal(ids, string.Join(",", Assert.Single(toolbox).DataNodes.Select(n => n.Id)));
        }

        [Fact]
        public void WithoutCommandNothingIsWritten()
        {
            var (result, toolbox) = Run(new DocumentFunctionArgs());

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Empty(toolbox);
        }
    }
}
