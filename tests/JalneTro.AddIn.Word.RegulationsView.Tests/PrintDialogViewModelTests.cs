using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalneTro.AddIn.Word.Regulations.ViewModel;
using JalneTro.Core.Print;
using Xunit;

namespace JalneTro.AddIn.Word.RegulationsView.Tests
{
    public class PrintDialogViewModelTests
    {
        private static PrinterDevice Printer(string name, params string[] trays)
        {
            var printer = new PrinterDevice { Name = name };
            for (int i = 0; i < trays.Length; i++)
            {
                printer.Trays.Add(new Tray { Id = i + 1, Name = trays[i] });
            }
            return printer;
        }

        [Fact]
        public void ChoosingPrinterAndTraysKeepsFirstPageInStepUntilChecked()
        {
            var viewModel = new PrintDialogViewModel();
            Assert.False(viewModel.OkCommand.CanExecute());

            var office = Printer("Office", "Upper", "Lower");
            viewModel.Printers = new ObservableCollection<PrinterDevice>(new List<PrinterDevice> { office, Printer("Plotter") });
            Assert.Same(office, viewModel.SelectedPrinter);
            Assert.Equal("Upper", viewModel.SelectedFirstTray.Name);
            Assert.True(viewModel.OkCommand.CanExecute());

            viewModel.SelectedTray = viewModel.Trays[1];
            Assert.Equal("Lower", viewModel.SelectedFirstTray.Name);

            viewModel.FirstPageChecked = true;
            viewModel.SelectedFirstTray = viewModel.Trays[0];
            viewModel.SelectedTray = viewModel.Trays[1];
            Assert.Equal("Upper", viewModel.SelectedFirstTray.Name);

            viewModel.FirstPageChecked = false;
            Assert.Equal("Lower", viewModel.SelectedFirstTray.Name);

            viewModel.SelectedPrinter = viewModel.Printers[1];
            Assert.Empty(viewModel.Trays);
            Assert.Null(viewModel.SelectedTray);

            viewModel.OkCommand.Execute();
            Assert.True(viewModel.DialogResult);
        }

        [Fact]
        public void ClearedPrinterSelectionLeavesNoTraysAndNoOk()
        {
            var viewModel = new PrintDialogViewModel();
            viewModel.Printers = new ObservableCollection<PrinterDevice>(new List<PrinterDevice> { Printer("Office", "Upper") });

            viewModel.SelectedPrinter = null;

            Assert.Empty(viewModel.Trays);
            Assert.Null(viewModel.SelectedTray);
            Assert.False(viewModel.OkCommand.CanExecute());
        }
    }
}
