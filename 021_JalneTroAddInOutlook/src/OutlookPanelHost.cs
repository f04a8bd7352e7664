/*
 * A COM-visible WinForms control that hosts WPF content inside an ElementHost. The host is
 * assigned through the Host property, and Child reads and writes content through that host.
 */
using JalneTro.AddIn.Shared.Wpf;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace JalneTro.AddIn.Outlook
{
	[ComVisible(true)]
	[ProgId("JalneTro.AddIn.Outlook.TaskPane.TaskPaneHost")]
	[Guid("c4a0a032-2d7d-46e5-a8f5-30c4e7dfeca9")]
	public class OutlookPanelHost : UserControl, IWpfPanelHost
	{
		private ElementHost host;

		public OutlookPanelHost()
		{
			DoubleBuffered = true;

			WpfPanelHostHelper.InitalizeWpfHost(this);
		}


		public UIElement Child
		{
			get
			{
				return host.Child;
			}
			set
			{
				host.Child = value;
				// Changing the width raises a size change, which makes the new WPF child lay out.
				host.Width++; // Ensure Size Changed
				host.Dock = DockStyle.Fill; // only needed once
			}
		}
		public ElementHost Host
		{
			get
			{
				return host;
			}
			set
			{
				host = value;
			}
		}
	}

}
