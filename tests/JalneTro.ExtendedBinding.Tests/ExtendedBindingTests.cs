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

namespace JalneTro.ExtendedBinding.Tests
{
    public class ExtendedBindingTests
    {
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private static byte[] Docx()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Muster"))),
                        new SdtBlock(new SdtProperties(new Tag { Val = "Greeting" }), new SdtContentBlock(new Paragraph(new Run(new Text("placeholder")))))));
                }

                var container = new WordProcessingDocContainer(stream.ToArray());
                var part = new JalneTroExtendedBindingPart();
                part.ExtendedBindings.Add(new ExtendedBindingNode
                {
                    Tag = "Greeting",
                    Body = XElement.Parse("<w:p xmlns:w='" + W + "' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><w:r><w:t>Dear <xsl:value-of select='//w:body/w:p[1]/w:r/w:t' /></w:t></w:r></w:p>")
                });
                container.UpdateOrCreateCustomXmlPart(part);
                return container.ToArray();
            }
        }

        /// <summary>The client's one IFunctionModule export in one document-function step, with the module's own default configuration.</summary>
        private static CreationContext Run(string command)
        {
            var module = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(typeof(ExtendedBindingModule).Assembly)).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = command == null ? new string[0] : new[] { command } });
            return chain.Execute(context);
        }

        private static string ControlText(CreationContext run)
        {
            using (var document = WordprocessingDocument.Open(new MemoryStream(run.ResultData.Data.GetCurrentTemplateData<byte[]>()), false))
                return document.MainDocumentPart.Document.Body.Elements<SdtBlock>().Single().SdtContentBlock.InnerText;
        }

        [Fact]
        public void NextRecipientAddressActionFillsTheTaggedControl()
        {
            var run = Run("NextRecipientAddressAction");

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal("Dear Muster", ControlText(run));
        }

        [Theory]
        [InlineData("ChangeProfileData")]
        [InlineData(null)]
        public void OtherOrMissingCommandsLeaveTheControl(string command)
        {
            var run = Run(command);

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal("placeholder", ControlText(run));
        }
    }
}
