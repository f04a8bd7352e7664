using System;
using System.Collections.Generic;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.DocumentEngine.Tests
{
    public class PipelineTests
    {
        public PipelineTests() => Docs.InstallFeatures();

        [Fact]
        public void GeneratesDocumentFromTemplateChainWithItsFunctions()
        {
            var pipeline = new TestPipeline();
            var template = pipeline.Add("Body", default, (AppendText.FunctionId, "<Text>Added</Text>"));

            var context = pipeline.Generate(template);

            Assert.True(context.Result.GetResultType(false) == ExecutionResultType.OK, context.Result.ToString());
            Assert.Equal("Body|Added", Docs.Text(context.ResultData.Data.GetCurrentTemplateData<byte[]>()));
        }

        [Fact]
        public void RunsTheFunctionsAgainOnAnExistingDocument()
        {
            var pipeline = new TestPipeline();
            var template = pipeline.Add("Body", default, (AppendText.FunctionId, "<Text>Again</Text>"));
            var args = new DocumentFunctionArgs
            {
                TemplateId = TemplateIds.Published(template),
                Profile = new Profile(Guid.Empty),
                DocumentLanguageId = 1031,
                UILanguageId = 1031,
                Commands = new[] { "Refresh" },
                Settings = new Dictionary<string, string>(),
            };

            var context = pipeline.ExecuteDocumentFunctions(new ContentContainer(Docs.Word("Existing"), "Word Template"), args, null);

            Assert.True(context.Result.GetResultType(false) == ExecutionResultType.OK, context.Result.ToString());
            Assert.Equal("Existing|Again", Docs.Text(context.ResultData.Data.GetCurrentTemplateData<byte[]>()));
            // What a function sets is handed back in the caller's settings (the client returns them to the add-ins).
            Assert.Equal("Again", args.Settings["Appended"]);
        }

        [Fact]
        public void UnknownFunctionIdIsLeftOutOfTheChain()
        {
            var pipeline = new TestPipeline();
            var template = pipeline.Add("Body", default, (Guid.NewGuid(), "<Text>Never</Text>"), (AppendText.FunctionId, "<Text>Added</Text>"));

            var context = pipeline.Generate(template);

            Assert.Equal("Body|Added", Docs.Text(context.ResultData.Data.GetCurrentTemplateData<byte[]>()));
        }

        [Fact]
        public void CyclicTemplateDependenciesAreRejected()
        {
            var pipeline = new TestPipeline();
            var first = pipeline.Add("First");
            var second = pipeline.Add("Second", first);
            pipeline.Templates[first].BaseTemplateId = second;

            Assert.Throws<NotSupportedException>(() => pipeline.Generate(first));
        }

        [Fact]
        public void TryCreateRejectsCyclicTemplateDependencies()
        {
            var pipeline = new TestPipeline();
            var first = pipeline.Add("First");
            var second = pipeline.Add("Second", first);
            pipeline.Templates[first].BaseTemplateId = second;

            Assert.Throws<NotSupportedException>(() => pipeline.TryCreateTreeFromTemplate(TemplateIds.Published(first), CreationMode.Published, PipelineVersion.V2, out _));
        }

        [Fact]
        public void GeneratesDocumentFromAnUnpublishedTemplateInDraftMode()
        {
            var pipeline = new TestPipeline();
            var template = pipeline.Add("Draft", default, (AppendText.FunctionId, "<Text>Added</Text>"));
            pipeline.Templates[template].IsPublished = false;

            var context = pipeline.Generate(template, CreationMode.Draft);

            Assert.Equal("Draft|Added", Docs.Text(context.ResultData.Data.GetCurrentTemplateData<byte[]>()));
        }
    }
}
