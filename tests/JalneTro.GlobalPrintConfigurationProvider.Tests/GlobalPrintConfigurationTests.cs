using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using JalneTro.Core.Print;
using JalneTro.GlobalPrintConfigurationProvider.ViewModel;
using Xunit;

namespace JalneTro.GlobalPrintConfigurationProvider.Tests
{
    public class GlobalPrintConfigurationTests
    {
        static GlobalPrintConfigurationTests() => WpfPlaceholders.Register();

        /// <summary>The dialog's view model over four printers A0 B1 C2 D3, without the machine's printer list.</summary>
        private class FourPrinters : ConfigurationViewModelDesignTime
        {
            public FourPrinters()
            {
                Configuration = new GlobalPrintConfiguration { Printers = new ObservableCollection<Printer>("ABCD".Select((c, i) => new Printer { DeviceId = c.ToString(), Priority = i })) };
            }
        }

        [Theory]
        [InlineData("A", "C", "BCAD")]
        [InlineData("D", "B", "ADBC")]
        [InlineData("B", "B", "ABCD")]
        public void DroppingAPrinterOnAnotherMovesItThereAndRenumbers(string moved, string target, string expected)
        {
            var viewModel = new FourPrinters();
            var printers = viewModel.Configuration.Printers;

            viewModel.ChangePrinterPriority(printers.Single(p => p.DeviceId == moved), printers.Single(p => p.DeviceId == target));

            Assert.Equal(expected, string.Concat(viewModel.Configuration.Printers.Select(p => p.DeviceId)));
            Assert.Equal(new[] { 0, 1, 2, 3 }, viewModel.Configuration.Printers.Select(p => p.Priority));
        }

        [Theory]
        [InlineData("E", true, "BCDEA")]    // checked: the installed printer E joins at the end
        [InlineData("B", false, "CDA")]     // unchecked: the printers after B move up
        public void CheckingOrUncheckingAPrinterKeepsPrioritiesInStepWithThePlaces(string name, bool selected, string expected)
        {
            var viewModel = new FourPrinters();
            typeof(ConfigurationViewModel).GetField("printerDevices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, new List<PrinterDevice> { new PrinterDevice { Name = "E" } });

            Assert.True(viewModel.SelectPrinter(new PrinterItem { Name = name, IsSelected = selected }));
            var printers = viewModel.Configuration.Printers;
            viewModel.ChangePrinterPriority(printers.First(), printers.Last());

            Assert.Equal(expected, string.Concat(viewModel.Configuration.Printers.Select(p => p.DeviceId)));
            Assert.Equal(Enumerable.Range(0, expected.Length), viewModel.Configuration.Printers.Select(p => p.Priority));
        }

        [Fact]
        public void TheConfigurationXmlReadsPrintersTraysAndPapers()
        {
            var paper = Guid.NewGuid();
            var xml = "<Configuration><Papers><Paper Id='" + paper + "' OrganizationUnit='no guid' Lcid='1031'><Name>Brief</Name></Paper></Papers>" +
                      "<Printer DeviceId='HP 1' Priority='3'><Tray Id='7' Name='Fach 1' Paper='" + paper + "' /><Tray Id='8' Invalid='true' Paper='' /></Printer></Configuration>";

            var configuration = (GlobalPrintConfiguration)new XmlSerializer(typeof(GlobalPrintConfiguration)).Deserialize(new StringReader(xml));

            Assert.Equal(Guid.Empty, configuration.Papers.Single().OrganizationUnit);
            var printer = configuration.Printers.Single();
            Assert.True(printer.IsEqual(" hp 1 "));
            Assert.Equal(new[] { paper, Guid.Empty }, printer.Trays.Select(t => t.Paper));
            Assert.Equal(new[] { true, false }, printer.Trays.Select(t => t.Valid));
            // An empty paper is written back as an empty attribute.
            var writer = new StringWriter();
            new XmlSerializer(typeof(GlobalPrintConfiguration)).Serialize(writer, configuration);
            Assert.Contains("Paper=\"\"", writer.ToString());
        }
    }
}
