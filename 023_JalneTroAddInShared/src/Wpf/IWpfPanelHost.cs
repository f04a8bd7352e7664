/*
 * Pairs a WPF UIElement with the Windows Forms ElementHost that displays it.
 */
using System.Windows;
using System.Windows.Forms.Integration;

namespace JalneTro.AddIn.Shared.Wpf
{
    public interface IWpfPanelHost
    {
        UIElement Child { get; set; }

        ElementHost Host { get; set; }
    }
}
