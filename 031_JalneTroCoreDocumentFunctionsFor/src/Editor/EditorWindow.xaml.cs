/*
 * Code-behind for the editor window: it themes the window's resources and forwards list-box wheel
 * input to the list box's parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.Editor
{
	public partial class EditorWindow
	{
		public EditorWindow()
		{
			InitializeComponent();

			new JalneTroThemeHelper(Resources).ApplyActiveTheme();
		}

		private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Stops the list box from consuming the wheel and raises a fresh MouseWheel event on
			// its parent, so an enclosing element can scroll instead. If the parent is not a
			// UIElement, the wheel input is swallowed.
			e.Handled = true;
			if (((Control)sender).Parent is UIElement oldParent)
			{
				var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
				{
					RoutedEvent = MouseWheelEvent,
					Source = sender
				};

				oldParent.RaiseEvent(eventArg);
			}
		}
	}
}
