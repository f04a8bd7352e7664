using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Connect;
using JalneTro.DocumentEngine.Connect.Wizard;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Connect.Wizard;
using JalneTro.Shared.Document;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;
using CreationContext = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.CreationContext;
using ContentContainer = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.ContentContainer;
using PipelineVersion = JalneTro.DocumentEngine.Pipeline.TemplatePipeline.PipelineVersion;
using Profile = JalneTro.Shared.DocumentFunction.Profile;

namespace JalneTro.DocumentEngine.Tests
{
    public class ConnectTests
    {
        public ConnectTests() => Docs.InstallFeatures();

        private class TestCommander : ConnectCommander
        {
        }

        private class TestExecuter : ConnectExecuter
        {
            private readonly TestPipeline pipeline;

            public TestExecuter(TestPipeline pipeline) : base(null) => this.pipeline = pipeline;

            protected override Task<ExecutionResult<CreationContext>> UpdateDocument(string inputFilePath, ConnectCommander commander, JalneTroConnectAnalyser.ConnectAnalysis entry) => throw new NotSupportedException();
            protected override ConnectCommander GetConnectCommander() => new TestCommander();
            protected override IntPtr? GetOwnerHandle() => null;
            protected override int GetLanguageForTemplate(TemplateIds templateId, int? languageLcid, CreationMode mode) => 1031;
            protected override JalneTroPipelineHelper GetPipelineHelper() => this.pipeline;
            protected override bool ValidateTemplateId(TemplateIds templateIds) => this.pipeline.Templates.ContainsKey(templateIds.TemplateId.Value);
            protected override Task<ExecutionResult<Guid?>> ResolveOrganizationIdAsync(string organization) => Task.FromResult(ExecutionResult<Guid?>.OK(null));
            protected override ExecutionResult<Guid?> ValidateProfileId(Guid specifiedProfile) => ExecutionResult<Guid?>.OK(specifiedProfile);
            protected override ExecutionResult<Guid?> ResolveProfile(string profileId) => ExecutionResult<Guid?>.OK(null);
            protected override Task<(bool didWork, TemplateIds? templateIds)> ResolveTagFilterAsync(List<string> templateTagFilter, int? lcid) => Task.FromResult((false, (TemplateIds?)null));
        }

        /// <summary>A function that reports a problem with its wizard page, or fails building it.</summary>
        private class WizardFunction : AppendText
        {
            public static readonly Guid ReportsId = new Guid("6a1d0c1e-0000-4000-8000-000000000002");
            public static readonly Guid ThrowsId = new Guid("6a1d0c1e-0000-4000-8000-000000000003");
            private readonly bool throws;

            public WizardFunction(bool throws) => this.throws = throws;

            public override Guid Id => this.throws ? ThrowsId : ReportsId;

            public override bool TryGetWizardUI(string configuration, Profile profile, int lcid, ConnectWizardTargetPlatform platform, JalneTro.Security.Cryptography.KeyContainer keyContainer, IList<ConnectWizardError> errors, out IEnumerable<ConnectWizardPage> pages)
            {
                if (this.throws)
                    throw new InvalidOperationException("broken");
                errors.Add(ConnectWizardError.Warning(null, "Reported", "reported"));
                pages = new[] { new ConnectWizardPage() };
                return true;
            }
        }

        private static JalneTroConnectAnalyser.ConnectAnalysis Entry(Guid templateId, int index) => new JalneTroConnectAnalyser.ConnectAnalysis
        {
            Connect = new JalneTroConnect { Arguments = { TemplateId = templateId } },
            Action = JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.CreateNewDocument,
            EntryIndex = index,
        };

        private static ConnectCommandContext Context(byte[] data, SenderType sender = SenderType.Word) =>
            new ConnectCommandContext { Data = new ContentContainer(data, "Word Template"), Sender = sender, DocumentCreationResult = ExecutionResult.OK() };

        private static ExecutionResult Run(string command, ConnectCommandContext context, params Command[] more) =>
            new TestCommander().Delegate(new[] { new Command { Name = command, Parameters = new List<SettingValue>() } }.Concat(more), context).ConnectCommandResult;

        [Fact]
        public async Task BatchCreatesEachEntryAndMergesThemIntoOneDocument()
        {
            var pipeline = new TestPipeline();
            var first = pipeline.Add("One", default, (AppendText.FunctionId, "<Text>A</Text>"));
            var second = pipeline.Add("Two", default, (AppendText.FunctionId, "<Text>B</Text>"));
            var analysis = new JalneTroConnectAnalyser.ConnectBatchAnalysis
            {
                ConnectAnalyses = { Entry(first, 0), Entry(second, 1) },
                BatchCommands = { new Command { Name = "Merge" } },
            };

            var result = await new TestExecuter(pipeline).HandleConnectAsync(analysis);

            Assert.True(result.ConnectCommandResult.GetResultType(false) == ExecutionResultType.OK, result.ConnectCommandResult.ToString());
            Assert.Equal("One|A|Two|B", Docs.Text(result.Data.GetCurrentTemplateData<byte[]>()));
        }

        [Fact]
        public async Task UnknownTemplateIdEndsTheEntryAsError()
        {
            var analysis = new JalneTroConnectAnalyser.ConnectBatchAnalysis { ConnectAnalyses = { Entry(Guid.NewGuid(), 0) } };

            var result = await new TestExecuter(new TestPipeline()).HandleConnectAsync(analysis);

            Assert.Equal(ExecutionResultType.Error, result.DocumentCreationResult.GetResultType(false));
        }

        [Fact]
        public void WizardCarriesTheErrorsOfItsFunctions()
        {
            var pipeline = new TestPipeline(new WizardFunction(false), new WizardFunction(true));
            var template = pipeline.Add("Body", default, (WizardFunction.ReportsId, "<Text>A</Text>"), (WizardFunction.ThrowsId, "<Text>B</Text>"));

            var wizard = pipeline.CreateWizard(TemplateIds.Published(template), CreationMode.Published, new Profile(Guid.Empty), 1031, 1031, null, ConnectWizardTargetPlatform.Wpf, PipelineVersion.V2);

            Assert.Single(wizard.Pages);
            Assert.Equal(new[] { "Reported", "TryGetWizardUI_Exception" }, wizard.Errors.Select(e => e.ErrorId));
            Assert.Equal(new[] { WizardFunction.ReportsId.ToString(), WizardFunction.ThrowsId.ToString() }, wizard.Errors.Select(e => e.DocumentFunction));
        }

        [Fact]
        public void MergeFailsWhenAnEntryHasNoContent()
        {
            var result = new Merge().Execute(new[] { Context(Docs.Word("x")), new ConnectCommandContext() });

            Assert.Equal(ExecutionResultType.Error, result.GetResultType(false));
        }

        [Fact]
        public void MergeKeepsBindingDoneWhenEveryEntryIsBound()
        {
            var entries = new[] { Context(Docs.Word("a")), Context(Docs.Word("b")) };
            foreach (var entry in entries)
            {
                entry.BindingIsDone = true;
                entry.ConnectCommandResult = ExecutionResult.OK();
            }

            Assert.True(new Merge().Execute(entries).Value.BindingIsDone);
        }

        [Fact]
        public void ConvertToDocumentTurnsTheTemplateIntoADocument()
        {
            var context = Context(Docs.Word(true));
            context.IsTemplate = true;

            Run("ConvertToDocument", context);

            using (var doc = WordprocessingDocument.Open(new MemoryStream(context.Data.GetCurrentTemplateData<byte[]>()), false))
                Assert.Equal(WordprocessingDocumentType.Document, doc.DocumentType);
            Assert.False(context.IsTemplate);
        }

        [Fact]
        public void UpdateFieldsOnOpenSetsTheWordSetting()
        {
            var context = Context(Docs.Word("x"));

            Run("UpdateFieldsOnOpen", context);

            using (var doc = WordprocessingDocument.Open(new MemoryStream(context.Data.GetCurrentTemplateData<byte[]>()), false))
                Assert.True(doc.MainDocumentPart.DocumentSettingsPart.Settings.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.UpdateFieldsOnOpen>().Val.Value);
        }

        [Fact]
        public void ConvertToPdfReplacesWordDataWithPdf()
        {
            var context = Context(Docs.Word("x"));
            context.BindingIsDone = true;

            Run("ConvertToPdf", context);

            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(context.Data.GetCurrentTemplateData<byte[]>()));
            Assert.Equal(".pdf", context.DocumentExtension);
        }

        [Fact]
        public void ConvertToPdfOnlyWarnsForOtherSenders()
        {
            var data = Docs.Word("x");
            var context = Context(data, SenderType.Excel);

            Assert.Equal(LogMessageType.Warning, Run("ConvertToPdf", context).GetAllMessages().Single().Type);
            Assert.Same(data, context.Data.GetCurrentTemplateData<byte[]>());
        }

        [Fact]
        public void ConvertToFlatOOXmlWritesThePackageAsOneXmlDocument()
        {
            var context = Context(Docs.Word("Flat"));

            Run("ConvertToFlatOOXml", context);

            var xml = System.Xml.Linq.XDocument.Parse(Encoding.UTF8.GetString(context.Data.GetCurrentTemplateData<byte[]>()));
            Assert.Equal("package", xml.Root.Name.LocalName);
            Assert.Contains(xml.Root.Elements(), p => (string)p.Attribute(xml.Root.Name.Namespace + "name") == "/word/document.xml" && p.Value.Contains("Flat"));
            Assert.Equal(".xml", context.DocumentExtension);
        }

        [Fact]
        public void UnknownCommandIsSkippedAndTheNextOneRuns()
        {
            var context = Context(Docs.Word("x"));

            Run("NoSuchCommand", context, new Command { Name = "ConvertToFlatOOXml" });

            Assert.Equal(".xml", context.DocumentExtension);
        }
    }
}
