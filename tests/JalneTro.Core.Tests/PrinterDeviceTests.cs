using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using JalneTro.Core.Print;
using Xunit;

namespace JalneTro.Core.Tests
{
    /// <summary>
    /// The tray choice that IsAbleToPrint makes for each section's paper; the print definition itself names a
    /// type of WPF's printing and does not load under Mono.
    /// </summary>
    public class PrinterDeviceTests
    {
        [Theory]
        [InlineData("Drucker Büro")]
        [InlineData("DRUCKER BÜRO")]
        public void TheConfiguredPrintersTrayOfADefaultPaperIsChosen(string deviceId)
        {
            var configuration = XDocument.Parse("<Configuration><Papers><Paper Default='true' /><Paper Id='letter' Default='true' /></Papers>"
                + "<Printer DeviceId='" + deviceId + "'><Tray Id='7' Paper='letter' /></Printer></Configuration>");
            var printer = new PrinterDevice { Name = "Drucker Büro", Trays = new List<Tray> { new Tray { Id = 9 }, new Tray { Id = 7 } } };
            var arguments = new object[] { configuration, null, null, 0 };

            var score = typeof(PrinterDevice).GetMethod("SelectTray", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(printer, arguments);

            Assert.Equal(99, score);
            Assert.Equal(7, arguments[3]);
        }
    }
}
