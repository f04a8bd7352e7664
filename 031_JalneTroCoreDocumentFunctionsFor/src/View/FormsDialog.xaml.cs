/*
 * Dialog window hosting the forms view model; its constructor overrides the accent color resources
 * with the active skin's color after loading the XAML.
 */
using System.Windows;
using System.Windows.Media;
using JalneTro.Core.Settings;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.CoreDocumentFunctions.Forms.View
{
    public partial class FormsDialog : Window, IWindowWithDialogResult
    {
        public FormsDialog()
        {
            InitializeComponent();

            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
            Resources["AccentColorBrush"] = new SolidColorBrush(SkinColorDefintions.GetColorForActiveSkin());
        }
    }
}
