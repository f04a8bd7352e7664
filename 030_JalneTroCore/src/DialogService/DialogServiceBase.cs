using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.Core.DialogService
{
    /// <summary>
    /// View model of a dialog with OK and Cancel; OK is only possible while the properties are
    /// valid, and both close the dialog with their result.
    /// </summary>
    public abstract class DialogServiceBase : NotificationObject, IDialogViewModel
    {
        private Window _window;

        protected DialogServiceBase()
        {
            OkCommand = new DelegateCommand(() => CloseWith(true), ArePropertiesValid);
            CancelCommand = new DelegateCommand(() => CloseWith(false));
        }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        /// <summary>
        /// Whether OK may be pressed.
        /// </summary>
        protected virtual bool ArePropertiesValid()
        {
            return true;
        }

        /// <summary>
        /// Shows the XAML window at the given path of the view model's assembly (e.g.
        /// "\Document\Views\EditGroupsDialog.xaml") with this view model as its DataContext.
        /// </summary>
        public bool? ShowDialog(string url)
        {
            var path = url.Replace('\\', '/').TrimStart('/');
            var uri = new Uri($"/{GetType().Assembly.GetName().Name};component/{path}", UriKind.Relative);
            _window = (Window)Application.LoadComponent(uri);
            _window.DataContext = this;
            _window.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            try
            {
                return DialogService.Show(_window, this);
            }
            finally
            {
                _window = null;
            }
        }

        public virtual bool CanClose()
        {
            return true;
        }

        public virtual void Close()
        {
        }

        private void CloseWith(bool result)
        {
            if (_window != null)
                _window.DialogResult = result;
        }
    }
}
