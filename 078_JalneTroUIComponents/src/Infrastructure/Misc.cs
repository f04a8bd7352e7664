using System.Windows;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// Small window helpers.
	/// </summary>
	public static class Misc
	{
		/// <summary>
		/// Activates the window and brings it in front of the other programs' windows: it is made
		/// topmost for a moment, which Windows honours even when another program has the focus.
		/// </summary>
		public static void ActivateWithTopmost(this Window window)
		{
			window.Activate();
			window.Topmost = true;
			window.Topmost = false;
			window.Focus();
		}
	}
}
