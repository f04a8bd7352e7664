/*
 * Code-behind for a profile view exported through MEF: the imported view model becomes the
 * DataContext, and when it raises Init the view makes itself the controller's active view,
 * refreshes the field option buttons and focuses the user name box. Focus moving into or out of
 * the grid refreshes those buttons again.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;

using JalneTro.Core.Settings;
using JalneTro.Organization.ViewModels;

namespace JalneTro.Organization.Views
{
	[Export]
	public partial class ProfileView
	{
		#region Constructors
		public ProfileView()
		{
			// Load control
			InitializeComponent();
			Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
		}
		#endregion

		#region Properties
		[Import]
		public ProfileViewModel ViewModel
		{
			get => DataContext as ProfileViewModel;
			set
			{
				DataContext = value;
				value.Init += Init;
			}
		}
		#endregion

		#region private Functions

		#region private GUI Functions
		/// <summary>
		/// Focus is queued at ApplicationIdle priority so it runs after pending dispatcher work,
		/// when the textbox can take it.
		/// </summary>
		private void Init(object sender, EventArgs e)
		{
			// Set View
			ViewModel.Controller.ActiveView = this;

			// Settings FieldOptions
			ViewModel.Controller.CheckFieldOptionButtons();

			// Set focus to first textbox
			UserNameTextBox.Dispatcher.BeginInvoke(new Action(() => UserNameTextBox.Focus()), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
		}
		private void Grid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			ViewModel.Controller.CheckFieldOptionButtons();
		}
		private void Grid_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			ViewModel.Controller.CheckFieldOptionButtons();
		}
		#endregion
		#endregion
	}
}
