using System;
using System.Windows;
using System.Windows.Interop;
using JalneTro.Shared.Utilities;
using JalneTro.Shared.Wpf;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// Shows dialogs modally over a WPF window or a native window handle.
	/// </summary>
	public class WpfModalDialogHelper : IDialogHelper
	{
		private readonly Or<IntPtr, Window> _owner;

		public WpfModalDialogHelper(Window owner)
			: this(new Or<IntPtr, Window>(owner))
		{
		}

		public WpfModalDialogHelper(Or<IntPtr, Window> owner)
		{
			_owner = owner;
		}

		public static void ShowModal(Func<Window> dialog, Window owner, Action<bool?> callback, bool invokeCallbackDirectly = false)
		{
			new WpfModalDialogHelper(owner).ShowModal(dialog, callback, invokeCallbackDirectly);
		}

		/// <summary>
		/// The callback gets the DialogResult; unless invokeCallbackDirectly is set it runs after
		/// the dialog's closing has been processed, through the dialog's dispatcher.
		/// </summary>
		public void ShowModal(Func<Window> dialog, Action<bool?> callback, bool invokeCallbackDirectly = false)
		{
			var window = dialog();
			if (_owner.HasT2)
			{
				window.Owner = _owner.Field2;
			}
			else if (_owner.HasT1)
			{
				new WindowInteropHelper(window).Owner = _owner.Field1;
			}

			var result = window.ShowDialog();
			if (callback == null)
			{
				return;
			}

			if (invokeCallbackDirectly)
			{
				callback(result);
			}
			else
			{
				window.Dispatcher.BeginInvoke(new Action(() => callback(result)));
			}
		}
	}
}
