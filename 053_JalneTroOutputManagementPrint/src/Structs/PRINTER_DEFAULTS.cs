/*
 * Mirrors the Win32 PRINTER_DEFAULTS layout: unmanaged datatype and DEVMODE pointers, then a
 * 32-bit access mask.
 */
using System;
using System.Runtime.InteropServices;

namespace JalneTro.OutputManagement.Print.Structs
{
	[StructLayout(LayoutKind.Sequential)]
	public struct PRINTER_DEFAULTS
	{
		public IntPtr pDatatype;
		public IntPtr pDevMode;
		
		/// DWORD->int
		public int DesiredAccess;
	}
}
