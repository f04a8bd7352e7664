using System.ComponentModel.Composition.Hosting;
using System.Linq;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentFunction.Debugger.ViewModel;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.DocumentFunction.Debugger.Tests
{
    /// <summary>
    /// "InitialData" and "DebuggerInvoke" open the WPF dialog, which Mono cannot load: the view model beneath it,
    /// whose answer Execute turns into OK or Cancelled, and the commands that open no dialog are tested.
    /// </summary>
    public class DebuggerTests
    {
        // Composed from its type: the assembly's other types (the dialog, its converter) need WPF.
        private static readonly IDocumentFunction Module = (IDocumentFunction)new CompositionContainer(new TypeCatalog(typeof(DebuggerModule))).GetExportedValues<IFunctionModule>().Single();

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheDialogsAnswerIsItsResult(bool ok)
        {
            var viewModel = new DialogViewModel();
            var closed = false;
            viewModel.ClosingRequest += (s, e) => closed = true;

            (ok ? viewModel.OkCommand : viewModel.CancelCommand).Execute(null);

            Assert.Equal(ok, viewModel.DialogResult);
            Assert.True(closed);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("RefreshData")]
        public void OtherCommandsPassTheDocumentUnchanged(string command)
        {
            var docx = ClientPipeline.Docx();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(docx, "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(Module, null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = command == null ? null : new[] { command } });

            chain.Execute(context);

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType(true));
            Assert.Equal(docx, context.ResultData.Data.GetCurrentTemplateData<byte[]>());
        }
    }
}
