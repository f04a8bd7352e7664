using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.DocumentEngine.Tests
{
    public class HelperTests
    {
        public HelperTests() => Docs.InstallFeatures();

        private static byte[] WithDocumentPart(byte[] docx, JalneTroDocumentPart part)
        {
            var content = new ContentContainer(docx, "Word Template");
            content.UpdateOrCreateCustomXmlPart(part);
            return content.GetCurrentTemplateData<byte[]>();
        }

        [Fact]
        public void ConvertsHtmlToWordMarkup()
        {
            var body = new HtmlToWordprocessingOpenXmlConverter().ToOpenXml("<p>Hello <b>World</b></p><p>Second</p>").Body;

            var paragraphs = body.Elements<Paragraph>().ToList();
            Assert.Equal(new[] { "Hello World", "Second" }, paragraphs.Select(p => p.InnerText));
            var bold = paragraphs[0].Elements<Run>().Single(r => r.InnerText == "World");
            Assert.NotNull(bold.RunProperties.Bold);
        }

        [Fact]
        public void IdentifiesTheTemplateOfADocument()
        {
            var templateId = Guid.NewGuid();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
            File.WriteAllBytes(path, WithDocumentPart(Docs.Word("x"), new JalneTroDocumentPart { TemplateId = templateId, MetaTemplateId = WordTemplate.ID }));
            try
            {
                var result = new DocumentParser().Parse(path);

                Assert.Equal(templateId, result.TemplateId);
                Assert.Equal(WordTemplate.ID, result.MetaTemplateId);
                Assert.Equal(SenderType.Word, result.SenderType);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ParsingAMissingDocumentThrows()
        {
            Assert.Throws<FileNotFoundException>(() => new DocumentParser().Parse(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx")));
        }

        [Fact]
        public void BindsCustomXmlIntoContentControls()
        {
            var control = new SdtRun(
                new SdtProperties(new DataBinding { XPath = "/Person/Name" }),
                new SdtContentRun(new Run(new Text("placeholder"))));
            var part = new JalneTroDocumentPart { Content = XElement.Parse("<Content><Person><Name>Anna</Name></Person></Content>") };
            var docx = WithDocumentPart(Docs.Word(false, new Paragraph(control)), part);

            var result = new WordBinder().BindToBindingMarkup(docx);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(false));
            Assert.Equal("Anna", Docs.Text(result.Value));
        }

        [Fact]
        public void TestsOneFunctionInIsolation()
        {
            var content = DocumentFunctionTestHelper.Create("InitialData", Docs.Word("Start"), "Word Template")
                .WithConfiguration("<Text>Tested</Text>")
                .Test(new AppendText(), ExecutionResult.OK());

            Assert.Equal("Start|Tested", Docs.Text(content.GetCurrentTemplateData<byte[]>()));
        }

        [Fact]
        public void IsolatedTestThrowsWhenTheResultTypeDiffers()
        {
            var helper = DocumentFunctionTestHelper.Create("InitialData", Docs.Word("Start"), "Word Template").WithConfiguration("<Text>x</Text>");

            Assert.Throws<Exception>(() => helper.Test(new AppendText(), ExecutionResult.Error("expected", "expected")));
        }
    }
}
