using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using JalneTro.AddIn.Shared.Wpf;

namespace JalneTro.AddIn.Word
{
    /// <summary>
    /// ElementHost control that displays the TaskPaneUserControl.
    /// </summary>
    [ComVisible(true)]
    [ProgId("JalneTro.AddIn.Word.TaskPane.TaskPaneHost")]
    [Guid("6d78ce1a-e9c8-49ce-a646-a247f5724492")]
    public class WordPanelHost : UserControl, IWpfPanelHost
    {
        private ElementHost host;

        /// <summary>
        /// The WPF host is set up in the constructor, so host is set before Child is first used.
        /// </summary>
        public WordPanelHost()
        {
            DoubleBuffered = true;
            WpfPanelHostHelper.InitalizeWpfHost(this);
        }

        public UIElement Child
        {
            get => host.Child;
            set
            {
                host.Child = value;

                // The width change alone makes the WPF child resize; filling the dock then
                // restores the layout.
                host.Width++; // By Resizing the Host, the WPF child resizes too (to work around issue when setting a saved WPF-Panel after design-mode).
                host.Dock = DockStyle.Fill;
            }
        }

        public ElementHost Host
        {
            get => host;
            set => host = value;
        }
    }
}
