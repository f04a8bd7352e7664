/*
 * Win32 helpers from user32 find the text caret in screen coordinates, read window rectangles and
 * inject synthetic left mouse clicks. GetCaretPosition and GetWindowsRectangle turn a failed Win32
 * call into a COMException. The click methods build a down/up pair of INPUT records and pass them
 * to SendInput in one call. ClickOnPoint moves the system cursor to the target first and puts it
 * back afterwards, because the mouse records carry no coordinates and act wherever the cursor is.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// ReSharper disable once CheckNamespace
namespace JalneTro.AddIn.Shared.Helper
{
    public static class CursorHelper
    {
        [DllImport("user32.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

        /// <summary>
        /// With idThread 0 the call reports on the foreground thread, whose caret rectangle is
        /// given in the client coordinates of hwndCaret.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

        [DllImport("user32.dll")]
        static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        [DllImport("user32.dll")]
        internal static extern uint SendInput(uint nInputs, [MarshalAs(UnmanagedType.LPArray), In] INPUT[] pInputs, int cbSize);

        public static POINT GetCaretPosition(bool centered = true, bool clientToScreen = true)
        {
            var guiInfo = new GUITHREADINFO();
            // GetGUIThreadInfo requires cbSize to hold the structure size before the call,
            // otherwise it fails.
            guiInfo.cbSize = Marshal.SizeOf(guiInfo);

            if (!GetGUIThreadInfo(0, ref guiInfo))
            {
                throw new COMException("CursorHelper: GetGUIThreadInfo failed");
            }

            // Starts from the caret rectangle's top-left corner, which is still relative to the
            // caret window's client area.
            var caretPos = new POINT(guiInfo.rcCaret.Left, guiInfo.rcCaret.Top);

            if (clientToScreen && !ClientToScreen(guiInfo.hwndCaret, ref caretPos))
            {
                throw new COMException("CursorHelper: ClientToScreen failed");
            }

            // Moves the point to the caret's centre after any screen conversion. For example, Left
            // 100, Top 40, width 2 and height 18 give (101, 49), and integer division rounds odd
            // halves down.
            if (centered)
            {
                caretPos.X += guiInfo.rcCaret.Width / 2;
                caretPos.Y += guiInfo.rcCaret.Height / 2;
            }

            Console.WriteLine("CaretPos: {0} - {1}", caretPos.X, caretPos.Y);
            
            return caretPos;
        }

        public static RECT GetWindowsRectangle(IntPtr hwnd)
        {
            RECT rect;
            // The rectangle returned on success is in screen coordinates and covers the whole
            // window, not only its client area.
            if (!GetWindowRect(hwnd, out rect))
            {
                throw new COMException("CursorHelper: GetWindowRect failed");
            }

            return rect;
        }


        public static void ClickOnPoint(IntPtr wndHandle, POINT clientPoint)
        {
            // Saved so the user's pointer is put back once the click has been sent.
            var oldPos = Cursor.Position;

            
            /// get screen coordinates
            ClientToScreen(wndHandle, ref clientPoint);

            // set cursor on coords, and press mouse
            Cursor.Position = new Point(clientPoint.X, clientPoint.Y);

            // Only Flags is set, with zero dx/dy and no move flag, so the press lands at the
            // current cursor position; that is why the cursor is placed on the target first.
            var leftDown = new INPUT
            {
                Type = (UInt32)INPUTTYPE.MOUSE,
                Data = new MOUSEKEYBDHARDWAREINPUT
                {
                    Mouse = new MOUSEINPUT
                    {
                        Flags = (UInt32)MOUSEEVENTF.LEFTDOWN
                    }
                }
            };

            var leftUp = new INPUT
            {
                Type = (UInt32)INPUTTYPE.MOUSE,
                Data = new MOUSEKEYBDHARDWAREINPUT
                {
                    Mouse = new MOUSEINPUT
                    {
                        Flags = (UInt32)MOUSEEVENTF.LEFTUP
                    }
                }
            };

            var inputs = new INPUT[]
            {
                leftDown,
                leftUp
            };

            // Both records go in a single SendInput call so the down and up are queued together.
            // cbSize must be the marshalled size of INPUT for the array to be accepted.
            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT)));

            Cursor.Position = oldPos;
        }

        /// <summary>
        /// Clicks wherever the cursor currently is; the cursor is not moved.
        /// </summary>
        public static void LeftClick(IntPtr wndHandle)
        {

            var leftDown = new INPUT
            {
                Type = (UInt32)INPUTTYPE.MOUSE,
                Data = new MOUSEKEYBDHARDWAREINPUT
                {
                    Mouse = new MOUSEINPUT
                    {
                        Flags = (UInt32)MOUSEEVENTF.LEFTDOWN,
                    }
                }
            };

            var leftUp = new INPUT
            {
                Type = (UInt32)INPUTTYPE.MOUSE,
                Data = new MOUSEKEYBDHARDWAREINPUT
                {
                    Mouse = new MOUSEINPUT
                    {
                        Flags = (UInt32)MOUSEEVENTF.LEFTUP
                    }
                }
            };

            var inputs = new INPUT[]
            {
                leftDown,
                leftUp
            };

            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT)));
        }
    }


    public struct RECT
    {
        public int Left, Top, Right, Bottom;
        /// <summary>
        /// Width and Height are derived from the edges, so Left 10 and Right 30 give a width of 20.
        /// </summary>
        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }
    }
}
