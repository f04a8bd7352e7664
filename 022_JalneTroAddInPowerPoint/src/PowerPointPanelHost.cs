/*
 * Provides a COM-visible WinForms control that serves as a task-pane surface and shows WPF content
 * through an ElementHost. Child reads and writes the host held in the Host field, so that field
 * must be assigned before Child is used.
 */
using System;

using JalneTro.AddIn.Shared.Wpf;

namespace JalneTro.AddIn.PowerPoint
{
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Forms;
	using System.Windows.Forms.Integration;

	using JalneTro.Shared.Helper;

	[ComVisible(true)]
	[ProgId("JalneTro.AddIn.PowerPoint.TaskPane.TaskPaneHost")]
	[Guid("b1a80b04-8113-451b-95d2-c646a0fdd65f")]
	public class PowerPointPanelHost: UserControl, IWpfPanelHost
	{
		private ElementHost host;
		public PowerPointPanelHost()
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
				// Setting Child also nudges the host width and docks it to fill the control.
				host.Child = value;
				host.Width++;
				host.Dock = DockStyle.Fill;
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
