/*
 * Code-behind for the organization view; it sets its accent color from the active skin and reacts
 * to navigation of its view model. On each NavigatedTo event it makes itself the controller's
 * active view, refreshes the field option buttons and takes focus. When the title is editable, it
 * then moves focus to the title box once the dispatcher is idle. Keyboard focus entering or
 * leaving the grid also refreshes the field option buttons.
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
    public partial class OrganizationView
    {
        public OrganizationView()
        {
            InitializeComponent();
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        [Import]
        public OrganizationViewModel ViewModel
        {
            get { return DataContext as OrganizationViewModel; }
            set
            {
                DataContext = value;
                // The handler is attached on every assignment and never detached, so assigning the
                // same view model twice runs it twice per navigation.
                ViewModel.NavigatedTo += ViewModel_NavigatedTo; ;
            }
        }

        private void ViewModel_NavigatedTo(object sender, EventArgs e)
        {
            ViewModel.Controller.ActiveView = this;
            ViewModel.Controller.CheckFieldOptionButtons();

            Focus();

            // Posting at ApplicationIdle lets the view finish its own Focus call and rendering
            // first, so the title box keeps focus instead of losing it to work still queued.
            if (ViewModel.OrganizationUnitFieldTitleEditable)
            {
                OrganizationTitle.Dispatcher.BeginInvoke(
                    (Action)(() => { OrganizationTitle.Focus(); }), DispatcherPriority.ApplicationIdle);
            }
        }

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
