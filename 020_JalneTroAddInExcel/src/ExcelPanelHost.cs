/*
 * A COM-visible WinForms user control that Office can host as a task pane surface and that carries
 * WPF content through an ElementHost, exposed both as the host itself and as its Child.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using JalneTro.AddIn.Shared.Wpf;

namespace JalneTro.AddIn.Excel
{
    [ComVisible(true)]
    [Guid("d3f74713-5d36-47e0-9d02-93fe74ab0e6c")]
    [ProgId("JalneTro.AddIn.Excel.TaskPane.TaskPaneHost")]
    public class ExcelPanelHost : UserControl, IWpfPanelHost
    {
        private ElementHost host;

        /// <summary>
        /// Construct
        /// </summary>
        public ExcelPanelHost()
        {
            // Double buffering draws the control off screen first, which cuts flicker while the
            // pane resizes.
            DoubleBuffered = true;
            WpfPanelHostHelper.InitalizeWpfHost(this);
        }

        /// <summary>
        /// Accessor for the ElementHosts child element. 
        /// </summary>
        public UIElement Child
        {
            get => host.Child;
            set
            {
                host.Child = value;
                // The host's width changes by one before it is docked, and Fill then sizes it to
                // this control.
                host.Width++;
                host.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Accessor for ElementHost
        /// </summary>
        public ElementHost Host
        {
            get => host;
            set => host = value;
        }
    }
}
