using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    public class MemoryManagement
    {
        public static void FlushMemory(bool waitforPendingFinalizers = false, bool setProcessWorkingSize = true)
        {
            // The second collection reclaims objects whose finalizers ran after the first; that
            // only helps when waiting for finalizers.
            GC.Collect();
            if (waitforPendingFinalizers)
            {
                GC.WaitForPendingFinalizers();
            }
            GC.Collect();
            if (waitforPendingFinalizers)
            {
                GC.WaitForPendingFinalizers();
            }

            // set processes working size to minimum
            // see https://www.codeproject.com/Articles/1030999/How-to-Clear-Memory-in-WPF-NET
            if (setProcessWorkingSize && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to trim the working set. Pages are moved
                // out rather than freed, so later use brings them back in.
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }

        }

        /// <summary>
        /// Set processes working size to minimum. This method can be invoked at desired intervals to keep the memory size down, i.e. each time a window is closed.
        /// </summary>
        /// <remarks>see https://www.codeproject.com/Articles/1030999/How-to-Clear-Memory-in-WPF-NET </remarks>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);
    }
}
