using System;
using System.Windows;
using System.Windows.Interop;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// Reads a window's native handle from any thread: the handle is read on the window's
	/// dispatcher thread.
	/// </summary>
	public class ThreadSafeWindowInteropHelper
	{
		private readonly Window _window;

		public ThreadSafeWindowInteropHelper(Window window)
		{
			_window = window;
		}

		public IntPtr Handle
		{
			get { return _window.Dispatcher.Invoke(() => new WindowInteropHelper(_window).Handle); }
		}
	}
}
