/*
 * Prepares a WinForms UserControl that implements IWpfPanelHost to carry WPF content by giving it
 * a new ElementHost that fills the whole control.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace JalneTro.AddIn.Shared.Wpf
{
	public static class WpfPanelHostHelper
	{
		public static void InitalizeWpfHost(UserControl control)
		{
			var wpfPanelHost = control as IWpfPanelHost;
			if (wpfPanelHost == null)
			{
				throw new System.NotSupportedException("The given control does not implement IWpfPanelHost!");
			}

			// Any earlier host is replaced; its Child stays null until WPF content is assigned.
			wpfPanelHost.Host = new ElementHost();

			// WpfHost
			wpfPanelHost.Host.Dock = System.Windows.Forms.DockStyle.Fill;
			wpfPanelHost.Host.Location = new System.Drawing.Point(0, 0);
			wpfPanelHost.Host.Name = "elementHost";
			wpfPanelHost.Host.Size = new System.Drawing.Size(150, 150);
			wpfPanelHost.Host.TabIndex = 0;
			wpfPanelHost.Host.Text = "elementHost";
			wpfPanelHost.Host.Child = null;

			// WpfPanelHost
			control.AutoScaleDimensions =
				new System.Drawing.SizeF(6F, 13F);
			control.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			control.Controls.Add(wpfPanelHost.Host);
			control.Name = "WpfPanelHost";
			// Passing false resumes layout without forcing a pending layout pass now.
			control.ResumeLayout(false);
		}
	}
}
