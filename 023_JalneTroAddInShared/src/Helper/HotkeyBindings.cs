/*
 * Maps keyboard shortcuts to actions and runs a matching action on a WPF UI dispatcher when a key
 * press is reported. Each binding is stored under one integer that packs the Win32 virtual-key
 * code with the modifier flags. Add, Remove, TryExecute and ContainsCommand all derive that key
 * the same way. TryExecute can restrict execution to times when the foreground window has a given
 * class name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;
using JalneTro.Core.Helper;

// ReSharper disable once CheckNamespace
namespace JalneTro.AddIn.Shared.Helper
{
    public class HotkeyBindings
    {
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Null disables the foreground window check, so actions run whatever window is active.
        /// </summary>
        private readonly string _windowClassToCheck;

        public event EventHandler Refresh;

        /// <summary>
        /// Keyed by GetDictionaryKey, which allows one action per key and modifier combination.
        /// </summary>
        private readonly Dictionary<int, Action> _bindings =
            new Dictionary<int, Action>();

        public HotkeyBindings(Dispatcher uiDispatcher, string windowClassToCheck)
        {
            _uiDispatcher = uiDispatcher ??
                            throw new ArgumentNullException(nameof(uiDispatcher));
            _windowClassToCheck = windowClassToCheck;
        }

        public void Add(Key key, ModifierKeys modifierKeys, Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (key == Key.None)
                throw new ArgumentOutOfRangeException(nameof(key));
            // Converted to the Win32 virtual-key code so stored keys match the codes passed to
            // TryExecute and ContainsCommand.
            var virtualKey = KeyInterop.VirtualKeyFromKey(key);

            var dictionaryKey =
                GetDictionaryKey(virtualKey, modifierKeys);
            // Indexer assignment replaces any action already bound to the same combination.
            _bindings[dictionaryKey] = action;
        }

        public void Remove(Key key, ModifierKeys modifierKeys)
        {
            var virtualKey = KeyInterop.VirtualKeyFromKey(key);

            var dictionaryKey =
                GetDictionaryKey(virtualKey, modifierKeys);
            // Removing a combination that was never bound does nothing.
            _bindings.Remove(dictionaryKey);
        }

        public void Clear()
        {
            _bindings.Clear();
        }

        internal bool HasCommands()
        {
            return _bindings.Count != 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int GetDictionaryKey(
            int virtualKey,
            ModifierKeys modifierKeys)
        {
            // Modifier flags stay below 0x100, so every pair maps to a distinct number. For
            // example, Ctrl+S gives 0x53 * 0x100 + 2 = 21250.
            return virtualKey * 0x100 + (int)modifierKeys;
        }

        internal bool TryExecute(
            int virtualKey,
            ModifierKeys modifierKeys)
        {
            var dictionaryKey =
                GetDictionaryKey(virtualKey, modifierKeys);
            if (!_bindings.TryGetValue(dictionaryKey, out var action))
                return false;
            // Checked only after a binding is found, so unbound keys never query the foreground
            // window.
            var checkForeground = _windowClassToCheck == null ||
                WindowHandleHelper.GetWindowClassName(WindowHandleHelper.GetForegroundWindow()) == _windowClassToCheck;

            // BeginInvoke queues the action without waiting, so true means scheduled, not
            // completed.
            if (checkForeground)
                _uiDispatcher.BeginInvoke(action);

            return checkForeground;
        }

        internal bool ContainsCommand(
            int virtualKey,
            ModifierKeys modifierKeys)
        {
            var dictionaryKey =
                GetDictionaryKey(virtualKey, modifierKeys);
            return _bindings.ContainsKey(dictionaryKey);
        }

        public void RaiseRefresh()
        {
            // Raised only on request; with no handler attached nothing happens.
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
