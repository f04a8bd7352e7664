/*
 * A single sample tray for the designer, valid and with no paper.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;

    public class PrinterTrayDesignTime : PrinterTray
    {
        public PrinterTrayDesignTime()
        {
            this.Id = 255;
            this.Name = "Tray 1";
            this.Invalid = false;
            this.Paper = Guid.Empty;
        }
    }
}
