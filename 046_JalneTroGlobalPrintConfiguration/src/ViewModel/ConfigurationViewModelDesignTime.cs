/*
 * Supplies sample data for the visual designer through the protected parameterless base
 * constructor. No service is resolved, no printers are enumerated and InitializeLists never runs,
 * so only Configuration is set: one blank paper and one printer with one tray. PrinterItems, the
 * lookup dictionaries and PapersItemSource stay null.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class ConfigurationViewModelDesignTime : ConfigurationViewModel
    {
        /// <summary>
        /// The sample printer already has priority 0, which matches its index as the real
        /// constructor would leave it.
        /// </summary>
        public ConfigurationViewModelDesignTime()
        {
            this.Configuration = new GlobalPrintConfiguration
                                     {
                                         Papers = new ObservableCollection<Paper> { new Paper() },
                                         Printers =
                                             new ObservableCollection<Printer>
                                                 {
                                                     new Printer
                                                         {
                                                             DeviceId = "Printer 1",
                                                             Priority = 0,
                                                             Trays =
                                                                 new List<PrinterTray>
                                                                     {
                                                                         new PrinterTray
                                                                             {
                                                                                 // A sample tray id, only shown in the designer.
                                                                                 Id = 250,
                                                                                 Invalid = false,
                                                                                 Name = "Tray 1",
                                                                                 Paper = Guid.Empty
                                                                             }
                                                                     }
                                                         }
                                                 }
                                     };
        }
    }
}
