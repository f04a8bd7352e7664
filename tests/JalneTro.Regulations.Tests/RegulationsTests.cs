using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Regulations.Tests
{
    public class RegulationsTests
    {
        /// <summary>
        /// Runs the module as the client does: its IFunctionModule export, one document-function step over a .docx.
        /// </summary>
        private static ICustomXmlStore Run(string command, JalneTroRegulationsDocumentPart existing = null)
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph()));
                docx = stream.ToArray();
            }

            var container = new WordProcessingDocContainer(docx);
            if (existing != null)
                container.UpdateOrCreateCustomXmlPart(existing);

            var module = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(typeof(RegulationsModule).Assembly)).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(container.ToArray(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = command == null ? new string[0] : new[] { command } });
            context = chain.Execute(context);

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType(true));
            return new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template").GetCurrentTemplateData<ICustomXmlStore>();
        }

        [Theory]
        [InlineData("InitialData")]
        [InlineData("DesignData")]
        [InlineData("Regulations")]
        public void HandledCommandsLeaveARegulationsPartWithItsDefaults(string command)
        {
            var store = Run(command);

            Assert.True(store.HasCustomXmlPart<JalneTroRegulationsDocumentPart>());
            Assert.Equal(50, store.GetCustomXmlPart<JalneTroRegulationsDocumentPart>().MarginWidth);
        }

        [Fact]
        public void AnExistingPartKeepsItsValues()
        {
            var store = Run("InitialData", new JalneTroRegulationsDocumentPart { MarginWidth = 80, FirstSectionOnEnvelope = false });

            var part = store.GetCustomXmlPart<JalneTroRegulationsDocumentPart>();
            Assert.Equal(80, part.MarginWidth);
            Assert.False(part.FirstSectionOnEnvelope);
        }

        [Theory]
        [InlineData("ChangeProfileData")]
        [InlineData(null)]
        public void UnknownOrMissingCommandsWriteNoPart(string command)
        {
            Assert.False(Run(command).HasCustomXmlPart<JalneTroRegulationsDocumentPart>());
        }
    }
}
