using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace JalneTro.Core.Print
{
    /// <summary>
    /// The Win32 calls PrinterHelper reads printer drivers with.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilitiesA", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int DeviceCapabilitiesNative(string device, string port, short capability, IntPtr output, IntPtr devMode);

        /// <summary>
        /// The driver's answer in <paramref name="result"/>; false when the driver reports an error
        /// (-1) or the call itself fails.
        /// </summary>
        public static bool DeviceCapabilities(string device, string port, DeviceCapabilitiesFlags capability, IntPtr output, IntPtr devMode, out int result)
        {
            try
            {
                result = DeviceCapabilitiesNative(device, port, (short)capability, output, devMode);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                result = -1;
            }
            return result != -1;
        }

        /// <summary>
        /// True when a winspool call succeeded (a result above zero); otherwise the Win32 error is
        /// traced with the printer's name.
        /// </summary>
        public static bool CheckForWin32Error(int result, string printerName)
        {
            if (result > 0)
                return true;
            Trace.TraceError("Printer '{0}': Win32 error {1}", printerName, Marshal.GetLastWin32Error());
            return false;
        }

        /// <summary>
        /// Unmanaged memory of the given size, freed on Dispose.
        /// </summary>
        public static IMemory AllocateCoTaskMemory(int size)
        {
            return new CoTaskMemory(Marshal.AllocCoTaskMem(Math.Max(size, 1)));
        }

        /// <summary>
        /// Reads an ANSI string from a fixed slot of <paramref name="maxLength"/> bytes; it ends at
        /// the first NUL or at the end of the slot.
        /// </summary>
        public static string SafePtrToStringAnsi(IntPtr pointer, int maxLength)
        {
            var length = 0;
            while (length < maxLength && Marshal.ReadByte(pointer, length) != 0)
            {
                length++;
            }
            return Marshal.PtrToStringAnsi(pointer, length);
        }

        private sealed class CoTaskMemory : IMemory
        {
            public CoTaskMemory(IntPtr pointer)
            {
                IntPtr = pointer;
            }

            public IntPtr IntPtr { get; private set; }

            public void Dispose()
            {
                if (IntPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(IntPtr);
                    IntPtr = IntPtr.Zero;
                }
            }
        }
    }
}
