/*
 * Installs a Windows keyboard hook on the calling thread and runs hotkey commands from a
 * HotkeyBindings object when a bound key is pressed together with the current Shift, Control and
 * Alt state. Bind swaps in new bindings and then installs the hook through Init when they have
 * commands, or removes it through Dispose when they have none. Windows then calls KeyboardHookProc
 * for each keyboard message of that thread. The procedure tracks the modifier keys in a static
 * field, asks the bindings to run or recognise the key, and swallows the message when they do. All
 * state is static and shared by these methods.
 */
using JalneTro.Shared.Helper;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace JalneTro.AddIn.Shared.Helper
{
    public static class HotkeyHandler
    {
        /// <summary>
        /// Current bindings. Dispose sets this to null, so Bind assigns it only after its call to
        /// Init or Dispose.
        /// </summary>
        private static HotkeyBindings bindings = null;
        /// <summary>
        /// Guards the hook handle and thread id in Init and Dispose.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Keeps the delegate handed to SetWindowsHookEx reachable, so the garbage collector does
        /// not collect it while Windows still calls it.
        /// </summary>
        private static CallbackPtr callBack;
        /// <summary>
        /// Hook handle. Zero means no hook is installed, which is also what SetWindowsHookEx
        /// returns on failure, so a failed Init is tried again on the next call.
        /// </summary>
        private static int hHook;
        /// <summary>
        /// Thread the hook was installed for. A thread hook only sees keyboard messages of that
        /// thread.
        /// </summary>
        private static int threadId;
        /// <summary>
        /// Modifier state built only from the Shift, Control and Alt messages the hook itself sees,
        /// so modifiers held down before the hook existed are not reflected.
        /// </summary>
        private static ModifierKeys s_modifierKeys = ModifierKeys.None;
        /// <summary>
        /// While false, other keys are passed on untouched, but modifiers are still tracked.
        /// </summary>
        private static bool _bindingsEnabled = false;

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        private static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern int SetWindowsHookEx(HookType idHook, CallbackPtr lpfn, IntPtr hMod, Int32 dwThreadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern int UnhookWindowsHookEx(int idHook);

        [DllImport("kernel32.dll")]
        private static extern Int32 GetCurrentThreadId();

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        // NUL means message will be handled by OS, ONE means it is handled by app
        private const int NONZERO_HANDLED_VALUE = 1;

        private const int VK_SHIFT = 0x10;
        private const int VK_CONTROL = 0x11;
        private const int VK_MENU = 0x12;

        /// <summary>
        /// Hook procedure signature: hook code, virtual-key code and keystroke flags.
        /// </summary>
        private delegate int CallbackPtr(int code, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Enables bindings and clears modifiers on every call, even when the hook already exists
        /// for this thread and the method returns early. hMod is zero because a thread hook inside
        /// the calling process needs no module handle.
        /// </summary>
        public static void Init()
        {
            lock (syncRoot)
            {
                _bindingsEnabled = true;
                s_modifierKeys = ModifierKeys.None;

                int currentThreadId = GetCurrentThreadId();
                Trace.WriteLine($"KeyboardHook: Init called for thread with id {currentThreadId}");

                if (hHook != 0 && currentThreadId == threadId)
                {
                    return;
                }

                // A hook belongs to one thread, so a call from another thread unhooks the old one
                // first; Dispose also clears the bindings.
                if (currentThreadId != threadId)
                {
                    Dispose();
                }
                threadId = currentThreadId;

                callBack = KeyboardHookProc;
                hHook = SetWindowsHookEx(HookType.WH_KEYBOARD, callBack, IntPtr.Zero, threadId);
                
                Trace.WriteLine("KeyboardHook: Initialised");
            }
        }
 
        /// <summary>
        /// Leaves the hook installed and only stops keys from being matched against bindings until
        /// Init turns them on again.
        /// </summary>
        public static void DisableBindings()
        {
            Trace.WriteLine($"KeyboardHook: bindings disabled");
            _bindingsEnabled = false;
        }

        /// <summary>
        /// Moves the Refresh subscription to the new bindings, so a later Refresh runs this method
        /// again with the refreshed object and re-checks whether a hook is needed.
        /// </summary>
        public static void Bind(HotkeyBindings hotkeyBindings)
        {
            if (hotkeyBindings != null && hotkeyBindings.HasCommands())
            {
                Init();
            }
            else
            {
                Dispose();
            }

            if (bindings != null)
            {
                bindings.Refresh -= Bindings_Refresh;
            }

            bindings = hotkeyBindings;

            if (bindings != null)
            {
                bindings.Refresh += Bindings_Refresh;
            }
        }

        private static void Bindings_Refresh(object sender, EventArgs e)
        {
            Bind((HotkeyBindings)sender);
        }

        /// <summary>
        /// Removes the hook and forgets its thread and bindings. A second call does nothing because
        /// hHook is already zero.
        /// </summary>
        public static void Dispose()
        {
            lock (syncRoot)
            {
                if (hHook == 0)
                {
                    return;
                }

                UnhookWindowsHookEx(hHook);
                hHook = 0;
                threadId = 0;
                bindings = null;
                
                Trace.WriteLine("KeyboardHook: disposed");
            }
        }

        /// <summary>
        /// Returning a nonzero value without calling CallNextHookEx keeps the key from reaching the
        /// application; every other path hands the message on to the next hook.
        /// </summary>
        private static int KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                bool handled = false;

                // Zero is HC_ACTION, the code that carries a keystroke; other codes are passed
                // straight on.
                if (code == 0)
                {
                    KeyStrokeFlags flags = ParseKeyStrokeFlags(lParam.ToInt64());
                    // wParam holds the virtual-key code, for example 0x10 for Shift; only the low
                    // 16 bits are kept.
                    int pressedKey = (int)(wParam.ToInt64() & 0xFFFF);

                    // A first press has the previous-state and transition bits both 0, and a
                    // release has both 1. An auto-repeat (previous 1, transition 0) is neither, so
                    // it leaves the modifier state unchanged.
                    bool keyUpEvent = flags.IsKeyUp();
                    bool keyDownEvent = flags.IsKeyDown();

                    switch (pressedKey)
                    {
                        case VK_SHIFT:
                            if (keyDownEvent)
                            {
                                s_modifierKeys = s_modifierKeys | ModifierKeys.Shift;
                            }
                            else if (keyUpEvent)
                            {
                                s_modifierKeys = s_modifierKeys & ~ModifierKeys.Shift;
                            }
                            break;
                        case VK_CONTROL:
                            if (keyDownEvent)
                            {
                                s_modifierKeys = s_modifierKeys | ModifierKeys.Control;
                            }
                            else if (keyUpEvent)
                            {
                                s_modifierKeys = s_modifierKeys & ~ModifierKeys.Control;
                            }
                            break;
                        case VK_MENU:
                            if (keyDownEvent)
                            {
                                s_modifierKeys = s_modifierKeys | ModifierKeys.Alt;
                            }
                            else if (keyUpEvent)
                            {
                                s_modifierKeys = s_modifierKeys & ~ModifierKeys.Alt;
                            }
                            break;
                        default:
                            if (_bindingsEnabled)
                            {
                                if (keyDownEvent)
                                {
                                    // On the first press the command runs, and the key is
                                    // swallowed only if TryExecute reports true.
                                    handled = bindings?.TryExecute(pressedKey, s_modifierKeys) == true;
                                }
                                else
                                {
                                    // Releases and auto-repeats of a bound key are swallowed as
                                    // well, without running the command again, so the application
                                    // sees none of that key's messages.
                                    handled = bindings?.ContainsCommand(pressedKey, s_modifierKeys) == true;
                                }
                            }
                            break;
                    }
                }

                return handled
                    ? NONZERO_HANDLED_VALUE
                    : CallNextHookEx(hHook, code, wParam, lParam);
            }
            catch (Exception e)
            {
                // After an exception the message is handed on, so the key is not swallowed.
                Trace.TraceError($"HotkeyHandler Exception: {e.ToFullStackTrace()}");
                return CallNextHookEx(hHook, code, wParam, lParam);
            }
        }

        /// <summary>
        /// Reads bits 29 to 31 of lParam (context code, previous key state and transition state)
        /// into a KeyStrokeFlags.
        /// </summary>
        private static KeyStrokeFlags ParseKeyStrokeFlags(long lParam)
        {
            return new KeyStrokeFlags
            {
                ContextCode = ((lParam >> 29) & 1) == 1, // bit 29 "The context code. The value is 1 if the ALT key is down while the key is pressed; it is 0 if the WM_KEYDOWN message is posted to the active window hni the key is up"
                PreviousState = ((lParam >> 30) & 1) == 1, // bit 30 "The previous key state. The value is 1 if the key is down before the message is sent, or it is 0 if the key is up."
                TransitionState = ((lParam >> 31) & 1) == 1 // bit 31 "The transition state. The value is 1 if the key is being pressed and 0 if the key is being released. For WM_KEYUP and WM_SYSKEYUP messages, the value is always 1."
            };
        }
    }
}
