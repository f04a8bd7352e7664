using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.Formatting.Tests
{
    public class FormattingTests
    {
        private static byte[] Docx()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello")))));
                return stream.ToArray();
            }
        }

        /// <summary>The client's one IFunctionModule export in one document-function step.</summary>
        private static CreationContext Run(string command, string configuration)
        {
            var module = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(typeof(FormattingModule).Assembly)).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(Docx(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            return chain.Execute(context);
        }

        private static ICustomXmlStore Store(CreationContext run)
            => new ContentContainer(run.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template").GetCurrentTemplateData<ICustomXmlStore>();

        [Fact]
        public void InitialDataPutsTheConfigurationIntoTheFormattingPart()
        {
            var run = Run("InitialData", "<Configuration><Group name=\"Styles\"><Definition type=\"Bold\" style=\"Strong\" /></Group></Configuration>");

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            var part = Store(run).GetCustomXmlPart<JalneTroFormattingPart>();
            Assert.Equal("Strong", (string)part.Configuration.Element("Group").Element("Definition").Attribute("style"));
        }

        [Theory]
        [InlineData("ChangeProfileData", "<Configuration />", 0)]
        [InlineData("DesignData", "<Configuration>", 1)]
        public void OtherCommandsAndUnreadableConfigurationsLeaveAnEmptyPart(string command, string configuration, int warnings)
        {
            var run = Run(command, configuration);

            Assert.Equal(ExecutionResultType.OK, run.Result.GetResultType());
            Assert.Equal(warnings, run.Result.GetMessages(LogMessageType.Warning).Count());
            Assert.True(Store(run).HasCustomXmlPart<JalneTroFormattingPart>());
            Assert.Null(Store(run).GetCustomXmlPart<JalneTroFormattingPart>().Configuration);
        }
    }
}
