using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Shows WPF dialogs owned by a native window and Win32 message boxes.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// Win32 MessageBox flags (MB_*).
        /// </summary>
        [Flags]
        public enum MessageBoxOptions : uint
        {
            OkOnly = 0x000000,
            IconError = 0x000010,
            Modal = 0x002000
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "MessageBoxW")]
        private static extern int NativeMessageBox(IntPtr hWnd, string text, string caption, uint type);

        /// <summary>
        /// Shows a message box owned by the given window; returns the Win32 button id.
        /// </summary>
        public static int MessageBox(IntPtr owner, string text, string caption, MessageBoxOptions options)
        {
            return NativeMessageBox(owner, text, caption, (uint)options);
        }

        /// <summary>
        /// Shows the window modally, owned by the native window handle.
        /// </summary>
        public static bool? ShowDialog(Window window, IntPtr owner, bool center = false)
        {
            new WindowInteropHelper(window).Owner = owner;
            if (center)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            return window.ShowDialog();
        }

        /// <summary>
        /// Shows the window modally, owned by another WPF window.
        /// </summary>
        public static bool? ShowDialog(Window window, Window owner)
        {
            window.Owner = owner;
            return window.ShowDialog();
        }

        /// <summary>
        /// The active window of the application, the owner of the dialogs it opens; null when none is active.
        /// </summary>
        public static Window GetActiveUiWindow()
        {
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
        }
    }
}
