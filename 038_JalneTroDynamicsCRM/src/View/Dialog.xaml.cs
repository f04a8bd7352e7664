/*
 * Code-behind for a WPF dialog window that sets its accent color for the active skin, binds to a
 * new DialogViewModel, and closes with that view model's result when it asks to close.
 */
using System.Windows;
using JalneTro.DynamicsCRM.ViewModel;
using JalneTro.Core.Settings;

namespace JalneTro.DynamicsCRM.View
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class Dialog : Window
    {
        public Dialog()
        {
            InitializeComponent();
            
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();

            var vm = new DialogViewModel();
            vm.ClosingRequest += (sender, e) =>
            {
                // The view model's choice is copied first so the caller of ShowDialog receives it.
                DialogResult = vm.DialogResult;
                Close();
            };

            this.OkButton.Focus();

            DataContext = vm;
        }        
    }
}
