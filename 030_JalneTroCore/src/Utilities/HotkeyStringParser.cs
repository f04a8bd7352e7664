using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace JalneTro.Core.Utilities
{
    /// <summary>
    /// Reads the snippet hot key the server sets per user interface language (setting
    /// SnippetHotKeys): entries separated by ';', each "lcid=gesture", an entry without "lcid=" for
    /// every other language. A gesture is modifiers and one key joined by '+', e.g.
    /// "1031=Ctrl+Shift+T;Ctrl+Alt+T"; modifiers are Ctrl (Control), Alt, Shift and Win (Windows),
    /// the key is a name of System.Windows.Input.Key. Case does not matter.
    /// </summary>
    public static class HotkeyStringParser
    {
        private static readonly Dictionary<string, ModifierKeys> s_modifierNames = new Dictionary<string, ModifierKeys>(StringComparer.OrdinalIgnoreCase)
        {
            { "Ctrl", ModifierKeys.Control },
            { "Control", ModifierKeys.Control },
            { "Alt", ModifierKeys.Alt },
            { "Shift", ModifierKeys.Shift },
            { "Win", ModifierKeys.Windows },
            { "Windows", ModifierKeys.Windows }
        };

        /// <summary>
        /// The hot key for the language; null when none is set for it or it does not parse.
        /// </summary>
        public static (ModifierKeys Modifiers, Key Key)? TryGetSelectedHotKey(this string hotKeyConfig, int uiLanguageId)
        {
            var entries = (hotKeyConfig ?? string.Empty)
                .Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Split(new[] { '=' }, 2))
                .ToList();
            var language = uiLanguageId.ToString(CultureInfo.InvariantCulture);
            var gesture = entries.FirstOrDefault(e => e.Length == 2 && e[0].Trim() == language)?[1]
                          ?? entries.FirstOrDefault(e => e.Length == 1)?[0];
            return gesture == null ? null : ParseGesture(gesture);
        }

        /// <summary>
        /// The hot key as it is written in the setting, e.g. "Ctrl+Shift+T".
        /// </summary>
        public static string GetHotKeyText(ModifierKeys modifiers, Key key)
        {
            var parts = new List<string>();
            if (modifiers.HasFlag(ModifierKeys.Control))
                parts.Add("Ctrl");
            if (modifiers.HasFlag(ModifierKeys.Alt))
                parts.Add("Alt");
            if (modifiers.HasFlag(ModifierKeys.Shift))
                parts.Add("Shift");
            if (modifiers.HasFlag(ModifierKeys.Windows))
                parts.Add("Win");
            parts.Add(key.ToString());
            return string.Join("+", parts);
        }

        private static (ModifierKeys Modifiers, Key Key)? ParseGesture(string gesture)
        {
            var parts = gesture.Split('+').Select(p => p.Trim()).ToList();
            var modifiers = ModifierKeys.None;
            foreach (var name in parts.Take(parts.Count - 1))
            {
                if (!s_modifierNames.TryGetValue(name, out var modifier))
                    return null;
                modifiers |= modifier;
            }

            var keyName = parts.Last();
            if (keyName.Length == 0 || char.IsDigit(keyName[0]) || !Enum.TryParse(keyName, true, out Key key) || key == Key.None)
                return null;
            return (modifiers, key);
        }
    }
}
