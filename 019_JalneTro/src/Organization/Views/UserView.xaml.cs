/*
 * Code-behind for the user view; it sets its accent color from the active skin and listens to the
 * view model's Init event. On Init it becomes the controller's active view, refreshes the field
 * option buttons, and focuses the title text box once the dispatcher is idle. The close and OK
 * buttons both call CloseHeaderBar, passing false and true respectively. Grid focus changes also
 * refresh the field option buttons.
 */
using JalneTro.Core.Settings;
using JalneTro.Organization.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace JalneTro.Organization.Views
{
    [Export]
    public partial class UserView
    {
        public UserView()
        {
            InitializeComponent();
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        [Import]
        public UserViewModel ViewModel
        {
            get { return DataContext as UserViewModel; }
            set
            {
                DataContext = value;
                // Subscribes on the assigned model; each assignment adds one more handler, and
                // none is removed from a previous model.
                value.Init += Init;
            }
        }

        private void Init(object sender, EventArgs e)
        {
            ViewModel.Controller.ActiveView = this;
            ViewModel.Controller.CheckFieldOptionButtons();

            // Deferred to ApplicationIdle so the text box is focused after pending layout and
            // input work instead of having its focus taken away by it.
            textBoxTitle.Dispatcher.BeginInvoke((Action)(() => { textBoxTitle.Focus(); }), DispatcherPriority.ApplicationIdle);
        }

        private void ButtonCloseHeaderBar_OnClick(object sender, RoutedEventArgs e)
        {
            // Returns quietly for clicks that arrive while no view model is set.
            if (ViewModel == null)
                return;

            ViewModel.CloseHeaderBar(false);
        }

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewModel.CloseHeaderBar(true);
        }

        /// <summary>
        /// Unlike the button handlers, these handlers assume ViewModel is already set.
        /// </summary>
        private void Grid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ViewModel.Controller.CheckFieldOptionButtons();
        }

        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel.Controller.CheckFieldOptionButtons();
        }
    }
}
