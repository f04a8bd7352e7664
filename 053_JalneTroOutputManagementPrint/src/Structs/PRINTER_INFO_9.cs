/*
 * Mirrors the Win32 PRINTER_INFO_9 layout, a single unmanaged pointer to a DEVMODE block.
 */
using System;
using System.Runtime.InteropServices;

namespace JalneTro.OutputManagement.Print.Structs
{
	[StructLayout(LayoutKind.Sequential)]
	public struct PRINTER_INFO_9
    {
        /// <summary>Type "any"</summary>
        public IntPtr pDevMode;
    }
}
