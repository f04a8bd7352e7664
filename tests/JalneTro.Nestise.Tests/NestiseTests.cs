using System;
using System.IO;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Nestise.Tests
{
    public class NestiseTests
    {
        private static readonly byte[] DocumentData = { 1, 2, 3 };

        /// <summary>Runs the composed module in one document-function step, as the client does for a command.</summary>
        private static (ExecutionResult Result, ContentContainer Content) Run(byte[] docx, string command, XElement arguments = null)
        {
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(docx, "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep((IDocumentFunction)ClientPipeline.Module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = command == null ? null : new[] { command }, DocumentData = DocumentData });
            if (arguments != null)
                context.AddService("Arguments_" + ClientPipeline.Module.Id, arguments);
            chain.Execute(context);
            return (context.Result, context.ResultData.Data);
        }

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("NESTISE_TEST", folder);
            return folder;
        }

        [Fact]
        public void TheStoredPathReceivesTheDocumentOnTheProcessCommand()
        {
            var folder = NewFolder();

            var (_, content) = Run(ClientPipeline.Docx(), "InitialData", new XElement("Arguments", new XElement("Nest", new XElement("PATH", "%NESTISE_TEST%/out.docx"))));
            var part = content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroNestisePart>();
            Assert.Equal(Path.Combine(folder, "out.docx"), part.Configuration.Value);

            var (result, _) = Run(content.GetCurrentTemplateData<byte[]>(), Nestise.NestProcessCommand);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal(DocumentData, File.ReadAllBytes(Path.Combine(folder, "out.docx")));
        }

        [Fact]
        public void OnlyDocxAndPdfTargetsAreWritten()
        {
            var folder = NewFolder();
            var (_, content) = Run(ClientPipeline.Docx(), "InitialData", new XElement("Arguments", new XElement("Path", "%NESTISE_TEST%/out.txt")));

            var (result, _) = Run(content.GetCurrentTemplateData<byte[]>(), Nestise.NestProcessCommand);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Theory]
        [InlineData(null, ExecutionResultType.Cancelled)]
        [InlineData("InitialData", ExecutionResultType.OK)]
        public void WithoutCommandOrPathNoPartIsStored(string command, ExecutionResultType expected)
        {
            var (result, content) = Run(ClientPipeline.Docx(), command, new XElement("Arguments", new XElement("File", "x.docx")));

            Assert.Equal(expected, result.GetResultType(true));
            Assert.False(content.GetCurrentTemplateData<ICustomXmlStore>().TryGetCustomXmlPart<JalneTroNestisePart>(out _));
        }
    }
}
