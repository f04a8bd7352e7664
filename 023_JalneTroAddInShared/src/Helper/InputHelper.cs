/*
 * Declares managed mirrors of Win32 input and hook types from winuser.h for P/Invoke. An INPUT
 * record pairs a type tag with a union that holds mouse data, and MOUSEEVENTF supplies the flag
 * bits for that mouse data. Hook identifiers, hook codes, a point and GUI thread info complete the
 * set.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows.Interop;

namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// Hook procedure codes: HC_ACTION means the message was taken from the queue, HC_NOREMOVE that
    /// it was only peeked.
    /// </summary>
    public enum KBCode : int
    {
        HC_ACTION = 0,
        HC_NOREMOVE = 3
    }

    public struct INPUT
    {
        /// <summary>
        /// Holds an INPUTTYPE value cast to uint, which tells the receiver which member of Data to
        /// read.
        /// </summary>
        public uint Type;
        public MOUSEKEYBDHARDWAREINPUT Data;
    }

    /// <summary>
    /// Explicit layout with Mouse at offset 0 makes this struct mirror the native input union.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct MOUSEKEYBDHARDWAREINPUT
    {
        [FieldOffset(0)]
        public MOUSEINPUT Mouse;
    }

    public struct MOUSEINPUT
    {
        /// <summary>
        /// Relative motion by default; with MOUSEEVENTF.ABSOLUTE set, X and Y are normalized
        /// coordinates from 0 to 65535 across the screen.
        /// </summary>
        public int X;
        public int Y;
        /// <summary>
        /// Carries the wheel delta when WHEEL or HWHEEL is set, or the X button number for XDOWN
        /// and XUP.
        /// </summary>
        public uint MouseData;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }

    /// <summary>
    /// Hook types for SetWindowsHookEx (winuser.h).
    /// </summary>
    public enum HookType : int
    {
        WH_JOURNALRECORD = 0,
        WH_JOURNALPLAYBACK = 1,
        WH_KEYBOARD = 2,
        WH_GETMESSAGE = 3,
        WH_CALLWNDPROC = 4,
        WH_CBT = 5,
        WH_SYSMSGFILTER = 6,
        WH_MOUSE = 7,
        WH_HARDWARE = 8,
        WH_DEBUG = 9,
        WH_SHELL = 10,
        WH_FOREGROUNDIDLE = 11,
        WH_CALLWNDPROCRET = 12,
        WH_KEYBOARD_LL = 13,
        WH_MOUSE_LL = 14,
        WH_MSGFILTER = -1
    }

    /// <summary>
    /// INPUT.type values (winuser.h).
    /// </summary>
    public enum INPUTTYPE : uint
    {
        MOUSE = 0,
        KEYBOARD = 1,
        HARDWARE = 2
    }

    /// <summary>
    /// MOUSEINPUT.dwFlags values (winuser.h).
    /// </summary>
    [Flags]
    public enum MOUSEEVENTF : uint
    {
        MOVE = 0x0001,
        LEFTDOWN = 0x0002,
        LEFTUP = 0x0004,
        RIGHTDOWN = 0x0008,
        RIGHTUP = 0x0010,
        MIDDLEDOWN = 0x0020,
        MIDDLEUP = 0x0040,
        XDOWN = 0x0080,
        XUP = 0x0100,
        WHEEL = 0x0800,
        HWHEEL = 0x1000,
        MOVE_NOCOALESCE = 0x2000,
        VIRTUALDESK = 0x4000,
        ABSOLUTE = 0x8000
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Native GUITHREADINFO, filled by GetGUIThreadInfo; cbSize must be set before the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GUITHREADINFO
    {
        public int cbSize;
        public uint flags;
        public IntPtr hwndActive;
        public IntPtr hwndFocus;
        public IntPtr hwndCapture;
        public IntPtr hwndMenuOwner;
        public IntPtr hwndMoveSize;
        public IntPtr hwndCaret;
        public RECT rcCaret;
    }
}
