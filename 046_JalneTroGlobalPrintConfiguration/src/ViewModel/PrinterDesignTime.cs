/*
 * A sample printer for the designer with two trays and no paper assigned. Its priority is 1, not
 * the index-based 0.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Collections.Generic;

    public class PrinterDesignTime : Printer
    {
        public PrinterDesignTime()
        {
            this.DeviceId = "Printer 1";
            this.Priority = 1;
            this.Trays = new List<PrinterTray>
                             {
                                 new PrinterTray { Id = 255, Invalid = false, Name = "Tray 1", Paper = Guid.Empty },
                                 new PrinterTray { Id = 212, Invalid = false, Name = "Tray 2", Paper = Guid.Empty }
                             };
        }
    }
}
