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

namespace JalneTro.DocumentFunction.DrabeVan.Tests
{
    public class DrabeVanTests
    {
        private const string Ns = DrabeVanPart.Namespace;

        /// <summary>Runs the module as the client does: its IFunctionModule export in one document-function step over a .pptx whose document part holds a title.</summary>
        private static (ExecutionResult Result, ICustomXmlStore Store) Run(string configuration, string command = "InitialData")
        {
            byte[] pptx;
            using (var stream = new MemoryStream())
            {
                using (var document = PresentationDocument.Create(stream, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
                    document.AddPresentationPart().Presentation = new DocumentFormat.OpenXml.Presentation.Presentation();
                pptx = stream.ToArray();
            }

            var documentPart = new JalneTroDocumentPart();
            var section = new CustomContentSection { Name = "Document" };
            section.DataNodes.Add(new TextNode { Id = "Document.Title", Text = "Quarterly report" });
            documentPart.Sections.Add(section);
            documentPart.CreateContent();
            var content = new ContentContainer(pptx, "PowerPoint Template");
            content.UpdateOrCreateCustomXmlPart(documentPart);

            var module = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(typeof(DrabeVanModule).Assembly)).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", content) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { command } });
            chain.Execute(context);
            return (context.Result, context.ResultData.Data.GetCurrentTemplateData<ICustomXmlStore>());
        }

        [Fact]
        public void InitialDataStoresTheSettingsWithMappedValues()
        {
            var (result, store) = Run($"<DrabeVan xmlns='{Ns}'><Mapping><Map Source='Document.Title' Target='Title' /></Mapping><Footer1>Confidential</Footer1><FirstSlideNumber>3</FirstSlideNumber></DrabeVan>");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.True(store.TryGetCustomXmlPart<DrabeVanPart>(out var part));
            Assert.Equal(("Quarterly report", "Confidential", 3), (part.Title, part.Footer1, part.FirstSlideNumber));
        }

        [Fact]
        public void TheDefaultConfigurationIsStoredAsIs()
        {
            var module = new DrabeVanModule();
            var (result, store) = Run(module.DefaultConfiguration, "DesignData");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.True(store.TryGetCustomXmlPart<DrabeVanPart>(out var part));
            Assert.True(part.ShowSlideNumber);
            Assert.Contains("DrabeVan", module.ConfigurationSchema);
        }

        [Theory]
        [InlineData("<Other xmlns='" + Ns + "' />", "InitialData", ExecutionResultType.Error)]
        [InlineData("<DrabeVan xmlns='urn:other' />", "InitialData", ExecutionResultType.Error)]
        [InlineData("<DrabeVan xmlns='" + Ns + "' />", "RefreshData", ExecutionResultType.OK)]
        public void WrongRootsAndOtherCommandsStoreNothing(string configuration, string command, ExecutionResultType expected)
        {
            var (result, store) = Run(configuration, command);

            Assert.Equal(expected, result.GetResultType(true));
            Assert.False(store.TryGetCustomXmlPart<DrabeVanPart>(out _));
        }
    }
}
