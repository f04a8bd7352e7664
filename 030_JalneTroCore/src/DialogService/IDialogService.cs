using System;
using System.Windows;

namespace JalneTro.Core.DialogService
{
    /// <summary>
    /// A view model shown as a modal dialog. CanClose may keep the dialog open; Close is called
    /// once it has closed.
    /// </summary>
    public interface IDialogViewModel
    {
        bool CanClose();

        void Close();
    }

    /// <summary>
    /// Shows view models as modal dialogs in the view registered for their type.
    /// </summary>
    public interface IDialogService
    {
        void RegisterView<TView, TViewModel>() where TView : FrameworkElement, new() where TViewModel : IDialogViewModel;

        bool? ShowDialog(IDialogViewModel viewModel);

        bool? ShowDialog(IDialogViewModel viewModel, IntPtr owner);

        bool? ShowDialog(IDialogViewModel viewModel, Window owner);

        /// <summary>
        /// Gets the view model of the given type name from the container, lets the caller set it
        /// up, and shows it.
        /// </summary>
        bool? ShowDialog(string viewModelTypeName, Action<object> initialize, IntPtr owner);
    }
}
