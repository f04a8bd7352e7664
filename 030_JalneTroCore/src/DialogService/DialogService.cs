using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro.Core.DialogService
{
    /// <summary>
    /// The dialog service of the client: a view that is not a window is shown inside one; the
    /// view model becomes its DataContext.
    /// </summary>
    [Export(typeof(IDialogService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DialogService : IDialogService
    {
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();

        public void RegisterView<TView, TViewModel>() where TView : FrameworkElement, new() where TViewModel : IDialogViewModel
        {
            lock (_views)
            {
                _views[typeof(TViewModel)] = typeof(TView);
            }
        }

        public bool? ShowDialog(IDialogViewModel viewModel)
        {
            return ShowDialog(viewModel, Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive));
        }

        public bool? ShowDialog(IDialogViewModel viewModel, IntPtr owner)
        {
            var window = CreateWindow(viewModel);
            if (owner != IntPtr.Zero)
                new WindowInteropHelper(window).Owner = owner;
            return Show(window, viewModel);
        }

        public bool? ShowDialog(IDialogViewModel viewModel, Window owner)
        {
            var window = CreateWindow(viewModel);
            if (owner != null && owner != window)
                window.Owner = owner;
            return Show(window, viewModel);
        }

        public bool? ShowDialog(string viewModelTypeName, Action<object> initialize, IntPtr owner)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(viewModelTypeName, false))
                .FirstOrDefault(t => t != null)
                ?? throw new ArgumentException($"Unknown view model '{viewModelTypeName}'.", nameof(viewModelTypeName));
            var viewModel = (IDialogViewModel)ServiceLocator.Current.GetInstance(type);
            initialize?.Invoke(viewModel);
            return ShowDialog(viewModel, owner);
        }

        /// <summary>
        /// The view registered for the view model's type or one of its base types.
        /// </summary>
        private Window CreateWindow(IDialogViewModel viewModel)
        {
            Type viewType = null;
            lock (_views)
            {
                for (var type = viewModel.GetType(); type != null && viewType == null; type = type.BaseType)
                    _views.TryGetValue(type, out viewType);
            }

            if (viewType == null)
                throw new InvalidOperationException($"No view registered for '{viewModel.GetType().FullName}'.");

            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner, ShowInTaskbar = false };
            window.DataContext = viewModel;
            return window;
        }

        internal static bool? Show(Window window, IDialogViewModel viewModel)
        {
            window.Closing += (sender, args) => args.Cancel = !viewModel.CanClose();
            window.Closed += (sender, args) => viewModel.Close();
            return window.ShowDialog();
        }
    }
}
