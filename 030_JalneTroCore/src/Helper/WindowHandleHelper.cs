using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using NetOffice;
using NetOffice.WordApi;
using Application = System.Windows.Application;
using Window = System.Windows.Window;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Native window handles of Office windows and WPF windows, used as dialog owners and to move
    /// the focus.
    /// </summary>
    public static class WindowHandleHelper
    {
        private const int SwShow = 5;
        private const uint GaRoot = 2;

        /// <summary>
        /// IOleWindow, which Outlook's inspectors and explorers implement.
        /// </summary>
        [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleWindow
        {
            void GetWindow(out IntPtr phwnd);

            void ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr window);

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr window);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr window, int command);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr window, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr window, StringBuilder className, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        public static string GetWindowClassName(IntPtr window)
        {
            var className = new StringBuilder(256);
            GetClassName(window, className, className.Capacity);
            return className.ToString();
        }

        /// <summary>
        /// The window of an Office object: a Word document gives its active window (Hwnd, Word 2013
        /// and later), Outlook inspectors and explorers give theirs through IOleWindow. Zero when
        /// the object has no window handle.
        /// </summary>
        public static IntPtr GetWindowHandle(COMObject officeObject)
        {
            var window = (officeObject as Document)?.ActiveWindow ?? officeObject;
            var comObject = window.UnderlyingObject;
            if (comObject is IOleWindow oleWindow)
            {
                oleWindow.GetWindow(out var handle);
                return handle;
            }

            try
            {
                return new IntPtr(Convert.ToInt64(comObject.GetType().InvokeMember("Hwnd", BindingFlags.GetProperty, null, comObject, null)));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// The window reached from the parent through child windows of the given classes, separated
        /// by '\', e.g. "_WwF\_WwB" for the document pane of a Word window. Throws when one is
        /// missing.
        /// </summary>
        public static IntPtr GetSubWindowHandle(IntPtr parent, string classPath)
        {
            var window = parent;
            foreach (var className in classPath.Split('\\'))
            {
                window = FindWindowEx(window, IntPtr.Zero, className, null);
                if (window == IntPtr.Zero)
                {
                    throw new Win32Exception($"No child window of class '{className}'");
                }
            }

            return window;
        }

        /// <summary>
        /// Gives the window the keyboard focus, brings its top-level window to the foreground and
        /// shows it.
        /// </summary>
        public static void FocusActivateAndShow(IntPtr window)
        {
            SetFocus(window);
            SetForegroundWindow(GetAncestor(window, GaRoot));
            ShowWindow(window, SwShow);
        }

        public static void BringToFront(COMObject officeWindow)
        {
            SetForegroundWindow(GetWindowHandle(officeWindow));
        }

        /// <summary>
        /// The handle of the active window of the WPF application, else of its main window; zero
        /// without either (e.g. inside an Office add-in).
        /// </summary>
        public static IntPtr GetActiveWpfWindow()
        {
            var application = Application.Current;
            var window = application?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) ?? application?.MainWindow;
            return window == null ? IntPtr.Zero : GetWpfWindowHandle(window);
        }

        public static IntPtr GetWpfWindowHandle(Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }
    }
}
