using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// This is a workaround for this bug http://connect.microsoft.com/VisualStudio/feedback/details/95394/wpf-crashes-when-opening-context-menu-outside-wpf-window
    /// To reproduce the behaviour without this fix, follow these steps:
    /// 1. Add a combobox to the wpf window
    /// 2. Add items to the combobox
    /// 3. Add contextMenu to the combobox
    /// 4. Click to select an item in the combobox
    /// 5. Click once to display the contextmenu
    /// 6. Click again on the combobox, and this will crash
    /// </summary>
    public class SafeContextMenu : ContextMenu
    {
        /// <summary>
        /// Non-null exactly while the menu is open and its nested message loop is running.
        /// </summary>
        private DispatcherFrame _dispatcherFrame;

        // Need to get the same style in Excel and in PowerPoint, especially when using the ModernComboBoxs
        public SafeContextMenu()
        {
            // Picks the ContextMenu style from resources at runtime instead of the default style
            // key of this subclass.
            SetResourceReference(StyleProperty, typeof(ContextMenu));
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            // PushFrame blocks in a nested message loop until OnClosed sets Continue to false.
            // base.OnOpened therefore runs first, so Opened is raised while the menu is open.
            base.OnOpened(e);
            StartDispatcherFrame();
        }

        private void StartDispatcherFrame()
        {
            if (_dispatcherFrame == null)
            {
                _dispatcherFrame = new DispatcherFrame();
                Dispatcher.PushFrame(_dispatcherFrame);
            }
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);
            StopDispatcherFrame();
        }

        private void StopDispatcherFrame()
        {
            // Assumes OnOpened ran first, because a close without an open would dereference null
            // here.
            _dispatcherFrame.Continue = false;
            _dispatcherFrame = null;
        }
    }
}
