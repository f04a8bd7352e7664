using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.OutputManagement.Save.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Runs the module as the client does: composed through MEF with the shared save location, one document-function
        /// step over a .docx. Returns the result, the stored save part (null if none) and the shared save location.
        /// </summary>
        private static (ExecutionResult Result, DocumentFunctionSavePart Part, IDocumentSaveLocation Location) Run(
            string configuration, string arguments = null, SenderType sender = SenderType.Word, string waitingUri = "")
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph()));
                docx = stream.ToArray();
            }

            var container = new CompositionContainer(new AssemblyCatalog(typeof(SaveModule).Assembly));
            var location = container.GetExportedValue<IDocumentSaveLocation>();
            location.Uri = waitingUri;
            var module = (IDocumentFunction)container.GetExportedValues<IFunctionModule>().Single();

            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(docx, "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" }, Sender = sender });
            if (arguments != null)
                context.AddService("Arguments_" + module.Id, XElement.Parse(arguments));
            context = chain.Execute(context);

            var store = new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template").GetCurrentTemplateData<ICustomXmlStore>();
            store.TryGetCustomXmlPart<DocumentFunctionSavePart>(out var part);
            return (context.Result, part, location);
        }

        [Fact]
        public void InitialDataStoresTheTargetFromTheArgumentsAndTheDefaultStylesheet()
        {
            var (result, part, location) = Run(null, @"<Arguments><Value>C:\Offers\Offer.docx</Value><Value>ignored</Value></Arguments>", waitingUri: @"C:\Waiting");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal(@"C:\Offers\Offer.docx", part.Filename);
            Assert.Equal("stylesheet", part.StyleSheet.Name.LocalName);
            Assert.False(part.SaveNewDocumentOnOpen);
            Assert.Equal(@"C:\Waiting", location.Uri);
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData("yes", false)]
        public void WithoutArgumentsTheWaitingTargetIsUsedOnce(string saveOnOpen, bool expected)
        {
            var (_, part, location) = Run($"<Configuration><SaveNewDocumentOnOpen>{saveOnOpen}</SaveNewDocumentOnOpen></Configuration>", waitingUri: @"C:\Waiting\a.docx");

            Assert.Equal(@"C:\Waiting\a.docx", part.Filename);
            Assert.Null(part.StyleSheet);
            Assert.Equal(expected, part.SaveNewDocumentOnOpen);
            Assert.Equal(string.Empty, location.Uri);
        }

        [Theory]
        [InlineData("<Configuration />", SenderType.Excel, 1, "x")]
        [InlineData("<Configuration", SenderType.Outlook, 2, "")]
        public void OtherSendersAndBrokenConfigurationsStoreNothing(string configuration, SenderType sender, int warnings, string waitingAfter)
        {
            var (result, part, location) = Run(configuration, sender: sender, waitingUri: "x");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(false));
            Assert.Equal(warnings, result.GetMessages(LogMessageType.Warning).Count());
            Assert.Null(part);
            Assert.Equal(waitingAfter, location.Uri);
        }
    }
}
