/*
 * One checkbox entry in the printer list. It is available unless the view model marks it as
 * configured but not installed.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    public class PrinterItem
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public bool IsAvailable { get; set; }

        public PrinterItem()
        {
            this.IsAvailable = true;
        }
    }
}
