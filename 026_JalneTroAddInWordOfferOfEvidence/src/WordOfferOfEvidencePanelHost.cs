using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using JalneTro.AddIn.Shared.Wpf;
using System.Windows.Forms.Integration;

namespace JalneTro.AddIn.Word.OfferOfEvidence
{
	[ComVisible(true)]
	[ProgId("JalneTro.AddIn.Word.OfferOfEvidence.TaskPane.TaskPaneHost")]
	[Guid("d6548f3e-4c54-4081-a673-d91f47fac582")]
	public class WordOfferOfEvidencePanelHost : UserControl, IWpfPanelHost
	{
		private ElementHost host;

		public WordOfferOfEvidencePanelHost()
		{
			DoubleBuffered = true;
			WpfPanelHostHelper.InitalizeWpfHost(this);
		}

		public UIElement Child
		{
			get
			{
				// host must be assigned, normally by WpfPanelHostHelper through Host, before Child
				// is read or written.
				return host.Child;
			}
			set
			{
				host.Child = value;

				// the tab control of WPF does not render its content until a resize event is thrown. We simply throw on
				host.Width += 1;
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
