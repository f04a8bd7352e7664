using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace JalneTro.Core.WaitDialog
{
    /// <summary>
    /// Shows one "please wait" dialog per process on a thread of its own, so it stays responsive
    /// while the caller's thread works. Start and Stop nest: the dialog closes when every Start
    /// has had its Stop, or at once with forceStop.
    /// </summary>
    public static class WaitDialogController
    {
        private static readonly object s_lock = new object();
        private static WaitDialogWindow s_window;
        private static int s_startCount;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr window);

        /// <summary>
        /// True while the dialog is shown; false once it was closed, also by its button.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                lock (s_lock)
                {
                    return s_window != null;
                }
            }
        }

        public static void Start(string message, IntPtr owner, bool showProgress = true)
        {
            Start(null, owner, message, null, showProgress);
        }

        /// <summary>
        /// With a button text the dialog has a button that closes it (e.g. "Skip").
        /// </summary>
        public static void Start(string title, IntPtr owner, string message, string buttonText, bool showProgress)
        {
            lock (s_lock)
            {
                s_startCount++;
                if (s_window != null)
                {
                    SetMessage(message, showProgress);
                    return;
                }

                using (var shown = new ManualResetEventSlim())
                {
                    var thread = new Thread(() =>
                    {
                        var window = new WaitDialogWindow(title, message, buttonText, showProgress);
                        if (owner != IntPtr.Zero)
                        {
                            new WindowInteropHelper(window).Owner = owner;
                        }
                        window.Closed += (sender, args) =>
                        {
                            lock (s_lock)
                            {
                                if (s_window == window)
                                {
                                    s_window = null;
                                    s_startCount = 0;
                                }
                            }
                            window.Dispatcher.InvokeShutdown();
                        };
                        s_window = window;
                        window.Show();
                        shown.Set();
                        Dispatcher.Run();
                    })
                    {
                        IsBackground = true,
                        Name = "WaitDialog"
                    };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    shown.Wait();
                }
            }
        }

        public static void SetMessage(string message, bool showProgress = true)
        {
            var window = s_window;
            window?.Dispatcher.BeginInvoke(new Action(() => window.SetMessage(message, showProgress)));
        }

        /// <summary>
        /// Ends one Start; with forceStop the dialog closes whatever the count. Calling it when no
        /// dialog runs does nothing.
        /// </summary>
        public static void Stop(bool forceStop = true, bool activateOwner = true)
        {
            WaitDialogWindow window;
            lock (s_lock)
            {
                window = s_window;
                if (window == null)
                    return;
                s_startCount = forceStop ? 0 : Math.Max(0, s_startCount - 1);
                if (s_startCount > 0)
                    return;
                s_window = null;
            }

            window.Dispatcher.Invoke(new Action(() =>
            {
                var owner = new WindowInteropHelper(window).Owner;
                window.Close();
                if (activateOwner && owner != IntPtr.Zero)
                {
                    SetForegroundWindow(owner);
                }
            }));
        }

        /// <summary>
        /// Stops the dialog shown over the given window.
        /// </summary>
        public static void Stop(IntPtr owner, bool forceStop, bool activateOwner)
        {
            Stop(forceStop, activateOwner);
        }

        /// <summary>
        /// Runs the method on the dialog's thread (so a message box it shows belongs to the
        /// dialog) and returns its result; without a dialog on the calling thread.
        /// </summary>
        public static object Invoke(Delegate method, params object[] args)
        {
            var window = s_window;
            return window == null ? method.DynamicInvoke(args) : window.Dispatcher.Invoke(method, args);
        }
    }
}
