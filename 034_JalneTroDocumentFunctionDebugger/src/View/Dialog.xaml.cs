/*
 * Code-behind for the debugger dialog that applies the active skin's accent color and closes
 * itself when its view model asks.
 */
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.DocumentFunction.Debugger.ViewModel;

namespace JalneTro.DocumentFunction.Debugger.View
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class Dialog
    {
        public Dialog()
        {
            InitializeComponent();
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
            var viewModel = (DialogViewModel)DataContext;
            // DialogResult is copied from the view model before closing because DebuggerModule
            // checks it.
            viewModel.ClosingRequest += (sender, e) =>
            {
                DialogResult = viewModel.DialogResult;
                Close();
            };
        }
    }
}
