using System.Linq;
using System.Xml.Linq;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.DocumentEngine.Pipeline.Tests
{
    public class ChainTests
    {
        private static CreationContext Run(CreationChain chain)
            => chain.Execute(new CreationContext(chain.SourceTemplate, chain.Version));

        [Fact]
        public void ChainRunsDocumentFunctionOverDocx()
        {
            var loader = new FakeLoader();
            loader.Configurations["cfg"] = "World";
            var tree = new TemplateTree(PipelineVersion.V2, Template.Create("root", "meta", null)
                .WithDocumentFunctions(new DocumentFunction("append", 0).WithConfigurations(Configuration.Create("cfg"))));

            var context = Run(ChainBuilder.CreateChain(tree, new ChainBuildingContext(loader, PipelineVersion.V2)));

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType());
            Assert.Equal("Hello|World", Docs.BodyText(context.ResultData.Data.GetCurrentTemplateData<byte[]>()));
        }

        [Fact]
        public void V2ChainMergesByXdtOrdersFunctionsAndMovesSubTemplatesLast()
        {
            var loader = new FakeLoader();
            loader.Configurations["base"] = "<cfg><item key=\"a\" value=\"1\" /></cfg>";
            loader.Configurations["xdt"] = "<cfg xmlns:xdt=\"http://schemas.microsoft.com/XML-Document-Transform\"><item key=\"a\" value=\"2\" xdt:Transform=\"SetAttributes\" xdt:Locator=\"Match(key)\" /></cfg>";
            var child = Template.Create("child", "meta", null)
                .WithDocumentFunctions(new DocumentFunction("late", 5).WithConfigurations(Configuration.Create("base")));
            var root = Template.Create("root", "meta", null)
                .WithMergedTemplates(child)
                .WithSubTemplates(new SubTemplate("sub", Template.Create("subT", "meta", null)))
                .WithDocumentFunctions(new DocumentFunction("late", 5).WithConfigurations(Configuration.Create("xdt")), new DocumentFunction("early", 1));

            var chain = ChainBuilder.CreateChain(new TemplateTree(PipelineVersion.V2, root), new ChainBuildingContext(loader, PipelineVersion.V2));

            Assert.Equal(new[] { "Merge_FakeMeta", "early", "late", "MergeSubTemplateStep" }, chain.Steps.Select(s => s.ShortReadableIdentifier));
            var steps = chain.Steps.OfType<DocumentFunctionStep>().ToArray();
            Assert.Equal("default:early", steps[0].Configuration);
            Assert.Equal("2", XDocument.Parse(steps[1].Configuration).Root.Element("item").Attribute("value").Value);
        }

        [Theory]
        [InlineData(PipelineVersion.V1, "d|a|b")]
        [InlineData(PipelineVersion.V2, "a|b|d")]
        public void ConfigurationsMergeInVersionOrder(PipelineVersion version, string expected)
        {
            var tree = new TemplateTree(version, Template.Create("root", "meta", null).WithDocumentFunctions(
                new DocumentFunction("f", 0).WithConfigurations(Configuration.Create("a"), Configuration.Create("b"), Configuration.Create("d"))));

            var chain = ChainBuilder.CreateChain(tree, new ChainBuildingContext(new FakeLoader(), version));

            Assert.Equal(expected, chain.Steps.OfType<DocumentFunctionStep>().Single().Configuration);
        }

        [Fact]
        public void FailedConfigurationMergeAbortsChainBuilding()
        {
            var loader = new FakeLoader();
            loader.Functions["f"] = new AppendFunction("f") { FailMerge = true };
            var tree = new TemplateTree(PipelineVersion.V1, Template.Create("root", "meta", null).WithDocumentFunctions(
                new DocumentFunction("f", 0).WithConfigurations(Configuration.Create("a"), Configuration.Create("b"))));

            var ex = Assert.Throws<ExecutionResultException>(() => ChainBuilder.CreateChain(tree, new ChainBuildingContext(loader, PipelineVersion.V1)));
            Assert.True(ex.ExecutionResult.HasError("BadConfig"));
        }

        private class ThrowingStep : CreationChainStep
        {
            public override string ShortReadableIdentifier => "throwing";
            public override ExecutionResult Execute(CreationContext context, ContentContainer content) => throw new System.InvalidOperationException("boom");
        }

        [Fact]
        public void ThrownStepIsRecordedAndCancelStopsTheChain()
        {
            var loader = new FakeLoader();
            var function = new AppendFunction("f");
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = loader.GetTemplateData(Template.Create("root", "meta", null)) };
            chain.Steps.Add(new ThrowingStep());
            chain.Steps.Add(new DocumentFunctionStep(function, "ran"));
            chain.Steps.Add(new CancelStep());
            chain.Steps.Add(new DocumentFunctionStep(function, "after cancel"));

            var result = Run(chain).Result;

            Assert.True(result.IsCancelled);
            Assert.Equal(new[] { "ran" }, function.Runs);
            var error = result.GetMessages(LogMessageType.Error).Single();
            Assert.Equal("CreationChain.Execute.UnexpectedError", error.InternalMessage);
            Assert.StartsWith("An unexpected error occurred.\r\nboom", error.Message);
        }

        [Fact]
        public void SubTemplatesMergeByConditionAndRelationType()
        {
            var loader = new FakeLoader();
            var root = Template.Create("root", "meta", null).WithSubTemplates(
                new SubTemplate("always", Template.Create("t1", "meta", null), 2),
                new SubTemplate("unknownCondition", Template.Create("t2", "meta", null), 1, SubTemplateRelationTypes.Composition, "x", "Custom"),
                new SubTemplate("additional", Template.Create("t3", "meta", null), 0, SubTemplateRelationTypes.AdditionalContent));

            var result = Run(ChainBuilder.CreateChain(new TemplateTree(PipelineVersion.V2, root), new ChainBuildingContext(loader, PipelineVersion.V2))).Result;

            Assert.Equal(new[] { "always:2" }, loader.Meta.MergedSubs);
            Assert.True(result.HasError("SubConditionEvalutorMissing"));
        }
    }
}
