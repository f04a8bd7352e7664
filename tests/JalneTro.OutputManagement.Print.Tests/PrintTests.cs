using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using JalneTro.Core.DialogService;
using JalneTro.Core.Print;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.OutputManagement.Print.ViewModel;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.OutputManagement.Print.Tests
{
    /// <summary>
    /// Printing itself (wait dialog, print dialog, Word with the winspool driver settings) goes through WPF
    /// and Win32, which Mono cannot run, so these tests drive the module's command handling and the tray
    /// choice beneath the dialog.
    /// </summary>
    public class PrintTests
    {
        /// <summary>The module as the client composes it, its dialog service imported.</summary>
        private static PrintModule Module()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(PrintModule)));
            container.ComposeExportedValue<IDialogService>(null);
            return (PrintModule)container.GetExportedValues<IFunctionModule>().Single();
        }

        [Theory]
        [InlineData("InitialData")]
        [InlineData("SilentInitialData")]
        [InlineData("DesignData")]
        [InlineData("SendEmail")]
        [InlineData(null)]
        public void CommandsOtherThanPrintLeaveTheDocument(string command)
        {
            var docx = ClientPipeline.Docx();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(docx, "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(Module(), null));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = command == null ? null : new[] { command } });
            context.AddService<DocumentFunctionSettings>(new DocumentFunctionSettings());

            chain.Execute(context);

            Assert.Equal(ExecutionResultType.OK, context.Result.GetResultType(true));
            Assert.Equal(docx, context.ResultData.Data.GetCurrentTemplateData<byte[]>());
        }

        [Fact]
        public void TheFirstPageFollowsTheTrayUntilItIsChosenApart()
        {
            Tray upper = new Tray { Id = 1, Name = "Upper" }, lower = new Tray { Id = 2, Name = "Lower" }, manual = new Tray { Id = 4, Name = "Manual" };
            var viewModel = new TrayControlViewModel { Trays = new ObservableCollection<Tray> { upper, lower, manual } };
            var changes = 0;
            viewModel.TrayChanged += (sender, args) => changes++;

            viewModel.SelectedTray = upper;
            Assert.Same(upper, viewModel.SelectedFirstTray);

            viewModel.FirstPageChecked = true;
            viewModel.SelectedFirstTray = manual;
            viewModel.SelectedTray = lower;
            Assert.Same(manual, viewModel.SelectedFirstTray);

            viewModel.FirstPageChecked = false;
            Assert.Same(lower, viewModel.SelectedFirstTray);
            Assert.Equal(5, changes);
        }
    }
}
