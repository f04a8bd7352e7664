/*
 * Opens a modal window built by a factory and passes on its result.
 */
namespace JalneTro.Shared.Wpf {
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;

    public interface IDialogHelper {
        /// <summary>
        /// The callback receives a nullable bool, the same type that WPF's Window.ShowDialog
        /// returns.
        /// </summary>
        void ShowModal(Func<Window> dialog, Action<Boolean?> callback, Boolean invokeCallbackDirectly = false);
    }
}
