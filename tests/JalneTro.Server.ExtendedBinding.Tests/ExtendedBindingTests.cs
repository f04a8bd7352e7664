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
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Server.ExtendedBinding.Tests
{
    public class ExtendedBindingTests
    {
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private static readonly XElement Body = XElement.Parse(
            "<w:p xmlns:w='" + W + "' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><w:r><w:t>Dear <xsl:value-of select='//w:body/w:p[1]/w:r/w:t' /></w:t></w:r></w:p>");

        private static SdtBlock Control(string tag) =>
            new SdtBlock(new SdtProperties(new Tag { Val = tag }, new ShowingPlaceholder()),
                         new SdtContentBlock(new Paragraph(new Run(new Text("placeholder")))));

        private static ContentContainer NewContent()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Muster"))), Control("Greeting"), Control("Other")));
                }

                var container = new WordProcessingDocContainer(stream.ToArray());
                var part = new JalneTroExtendedBindingPart();
                part.ExtendedBindings.Add(new ExtendedBindingNode { Tag = "Greeting", Body = Body });
                container.UpdateOrCreateCustomXmlPart(part);
                return new ContentContainer(container.ToArray(), "Word Template");
            }
        }

        private static ExecutionResult Run(ContentContainer content, string command, string configuration)
        {
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            // Composed through MEF, as the host finds its server function modules.
            var module = new CompositionContainer(new AssemblyCatalog(typeof(ExtendedBindingModule).Assembly)).GetExportedValues<IServerFunctionModule>().OfType<ExtendedBindingModule>().Single();
            return module.Execute(context, content, configuration);
        }

        private static SdtBlock[] Controls(ContentContainer content) =>
            content.GetCurrentTemplateData<WordProcessingDocContainer>().Document.MainDocumentPart.Document.Body.Elements<SdtBlock>().ToArray();

        [Fact]
        public void InitialDataFillsTheTaggedControlWithTheTransformedBody()
        {
            var content = NewContent();

            var result = Run(content, "InitialData", null);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType());
            var controls = Controls(content);
            Assert.Equal("Dear Muster", controls[0].SdtContentBlock.InnerText);
            Assert.Null(controls[0].SdtProperties.GetFirstChild<ShowingPlaceholder>());
            Assert.Equal("placeholder", controls[1].SdtContentBlock.InnerText);
            Assert.NotNull(content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroExtendedBindingPart>().StyleSheet);
        }

        [Theory]
        [InlineData("ChangeProfileData", null)]
        [InlineData("InitialData", "<xsl:stylesheet")]
        public void OtherCommandsAndUnreadableConfigurationsLeaveTheControls(string command, string configuration)
        {
            var content = NewContent();

            Run(content, command, configuration);

            Assert.All(Controls(content), c => Assert.Equal("placeholder", c.SdtContentBlock.InnerText));
        }

        [Fact]
        public void FailingStylesheetKeepsTheBodyWithAWarning()
        {
            var part = new JalneTroExtendedBindingPart { StyleSheet = XElement.Parse("<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><xsl:value-of select='((' /></xsl:template></xsl:stylesheet>") };

            var result = new ExtendedBindingModule().TransformBody("<root />", Body, part);

            Assert.Same(Body, result.Value);
            Assert.NotEmpty(result.GetMessages(LogMessageType.Warning));
        }
    }
}
