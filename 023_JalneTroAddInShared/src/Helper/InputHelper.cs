using System.Runtime.InteropServices;
using System;
using System.Windows.Interop;

namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// Hook codes passed to a Windows hook procedure.
    /// </summary>
    public enum KBCode : int
    {
        HC_ACTION = 0,
        HC_NOREMOVE = 3
    }

    public struct INPUT
    {
        /// <summary>
        /// Type tells the native side which union member in Data is valid.
        /// </summary>
        public uint Type;
        public MOUSEKEYBDHARDWAREINPUT Data;
    }

    /// <summary>
    /// Explicit layout at offset 0 makes this a native union. Other input kinds would share the
    /// same offset.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct MOUSEKEYBDHARDWAREINPUT
    {
        [FieldOffset(0)]
        public MOUSEINPUT Mouse;
    }

    public struct MOUSEINPUT
    {
        public int X;
        /// <summary>
        /// Field order and types must match the native MOUSEINPUT layout. Reordering or resizing
        /// any field breaks marshalling.
        /// </summary>
        public int Y;
        public uint MouseData;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }
}
