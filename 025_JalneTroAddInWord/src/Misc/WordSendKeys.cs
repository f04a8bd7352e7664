/*
 * Turns Word key bindings into keystrokes. TryExecuteActionViaKeyBinding asks Word which keys are
 * bound to a command. GetKeysFromBinding picks the first binding that decodes to a single key
 * through GetKeysFromCode, and GetSendKeyString renders that key in SendKeys syntax for SendWait.
 * ToWpfKeys maps the same decoded tuple to WPF modifiers and a Key. Word key codes keep the key in
 * the low byte and Shift, Ctrl and Alt in bits 256, 512 and 1024.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Input;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using Application = NetOffice.WordApi.Application;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using SendKeys = System.Windows.Forms.SendKeys;

namespace JalneTro.AddIn.Word.Misc
{
    public static class WordSendKeys
    {
        /// <summary>
        /// Returns true only when a binding decoded and SendWait did not throw ArgumentException;
        /// any other exception from SendWait propagates.
        /// </summary>
        public static bool TryExecuteActionViaKeyBinding(this Application application, WdKeyCategory category, string command)
        {
            bool result = false;
            var (canBeConverted, alt, ctrl, shift, keyCode) = GetKeysFromBinding(application.KeysBoundTo(category, command));
            if (canBeConverted)
            {
                try
                {
                    SendKeys.SendWait(GetSendKeyString(alt, ctrl, shift, keyCode));
                    result = true;
                }
                catch (ArgumentException)
                {
                    // The key has no SendKeys form.
                    result = false;
                }
            }
            return result;
        }


        /// <summary>
        /// Word collections are 1-based, hence the loop from 1 to Count. For each entry KeyCode is
        /// tried first, then KeyCode2. A null binding or no usable entry gives canBeConverted false
        /// with Keys.None.
        /// </summary>
        public static (bool canBeConverted, bool alt, bool ctrl, bool shift, Keys keycode) GetKeysFromBinding(this KeysBoundTo keyBinding)
        {
            if (keyBinding != null)
            {
                for (int i = 1; i <= keyBinding.Count; i++)
                {
                    // A chord sequence cannot be sent as a single keystroke, so it is skipped.
                    var secondKey = keyBinding[i].KeyCode2 & 255;
                    if (secondKey != 0 && secondKey != (int)WdKey.wdNoKey)
                    {
                        continue;
                    }

                    var keys = GetKeysFromCode(keyBinding[i].KeyCode);
                    if (!keys.canBeConverted)
                    {
                        keys = GetKeysFromCode(keyBinding[i].KeyCode2);
                    }

                    if (keys.canBeConverted)
                    {
                        return keys;
                    }
                }
            }

            return (false, false, false, false, Keys.None);
        }

        /// <summary>
        /// Each set flag is OR-ed into ModifierKeys, and the WinForms virtual key is converted with
        /// KeyInterop; e.g. ctrl and shift with Keys.S give Control|Shift and Key.S.
        /// </summary>
        public static (bool canBeConverted, ModifierKeys modifiers, Key key) ToWpfKeys(this (bool canBeConverted, bool alt, bool ctrl, bool shift, Keys keyCode) keys)
        {
            if (keys.canBeConverted)
            {
                ModifierKeys modifiers = ModifierKeys.None;
                if (keys.alt)
                {
                    modifiers |= ModifierKeys.Alt;
                }

                if (keys.ctrl)
                {
                    modifiers |= ModifierKeys.Control;
                }

                if (keys.shift)
                {
                    modifiers |= ModifierKeys.Shift;
                }

                return (true, modifiers, KeyInterop.KeyFromVirtualKey((int)keys.keyCode));
            }

            return (false, ModifierKeys.None, Key.None);
        }

        /// <summary>
        /// NumPad0 to NumPad9 are consecutive in Keys, so a difference of 0 to 9 marks a numpad
        /// digit; e.g. NumPad7 gives 7.
        /// </summary>
        private static bool IsNumpadNumber(Keys key)
        {
            var value = (int)key - (int)Keys.NumPad0;
            return value >= 0 && value <= 9;
        }

        /// <summary>
        /// A zero key throws ArgumentException, which TryExecuteActionViaKeyBinding turns into
        /// false. Single-character names are lowercased, listed keys map to SendKeys tokens, D0 to
        /// D9 become digits, and all other names are uppercased. Modifier prefixes come in the
        /// order ^ % +; e.g. ctrl and shift with Keys.A give ^+{a}, and with Keys.D5 give ^+{5}.
        /// </summary>
        public static string GetSendKeyString(bool alt, bool control, bool shift, Keys key)
        {
            if ((int)key == 0)
            {
                throw new ArgumentException("key");
            }

            string keyString = key.ToString();
            if (keyString.Length == 1)
            {
                keyString = keyString.ToLower();
            }
            else
            {
                switch (key)
                {
                    case Keys.Return: // ENTER.
                        keyString = "ENTER";
                        break;
                    case Keys.Escape: // ESC.
                        keyString = "ESC";
                        break;
                    case Keys.Prior: // PAGE UP
                        keyString = "PGUP";
                        break;
                    case Keys.Next: // PAGE DOWN
                        keyString = "PGDN";
                        break;
                    case Keys.Scroll: // SCROLL LOCK
                        keyString = "SCROLLLOCK";
                        break;
                    case Keys.Snapshot: // PRINT SCREEN
                        keyString = "PRTSC";
                        break;
                    case Keys.Cancel: // BREAK
                        keyString = "BREAK";
                        break;
                    case Keys.Back: // BACKSPACE
                        keyString = "BACKSPACE";
                        break;
                    case Keys.Capital: // CAPS LOCK
                        keyString = "CAPSLOCK";
                        break;
                    case Keys.D0:
                    case Keys.D1:
                    case Keys.D2:
                    case Keys.D3:
                    case Keys.D4:
                    case Keys.D5:
                    case Keys.D6:
                    case Keys.D7:
                    case Keys.D8:
                    case Keys.D9:
                        keyString = ((int)key - (int)Keys.D0).ToString();
                        break;
                    default:
                        keyString = keyString.ToUpper();
                        break;
                }
            }

            return (control ? "^" : String.Empty)
                   + (alt ? "%" : String.Empty)
                   + (shift ? "+" : String.Empty)
                   + "{" + keyString + "}";
        }

        /// <summary>
        /// The modifier bits and the low byte are masked out; e.g. 833 = 512 + 256 + 65 gives ctrl,
        /// shift and key 65 (Keys.A). A key counts as convertible only when the low byte is a
        /// defined Keys value other than a numpad digit, and a zero low byte gives Keys.None.
        /// </summary>
        public static (bool canBeConverted, bool alt, bool ctrl, bool shift, Keys keycode) GetKeysFromCode(int keyCode)
        {
            var alt = (keyCode & 1024) == 1024; // check alt and non ignore alt value 
            var control = (keyCode & 512) == 512; // check ctrl and non ignore ctrl value 
            var shift = (keyCode & 256) == 256; // check shift and non ignore shift value;
            var key = keyCode & 255;
            if (key > 0)
            {
                return (Enum.IsDefined(typeof(Keys), key) && !IsNumpadNumber((Keys)key), alt, control, shift, (Keys)key);
            }

            return (false, alt, control, shift, Keys.None);
        }
    }
}
