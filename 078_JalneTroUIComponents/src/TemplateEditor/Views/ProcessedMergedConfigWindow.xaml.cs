/*
 * Code-behind for a window that exposes the active skin colour to its markup.
 */
using System.Windows;
using JalneTro.Core.Settings;
using System.Windows.Media;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for ProcessedMergedConfigWindow.xaml
    /// </summary>
    public partial class ProcessedMergedConfigWindow : Window
    {
        public ProcessedMergedConfigWindow()
        {
            InitializeComponent();
            Color skinColor = SkinColorDefintions.GetColorForActiveSkin();
            Resources["AccentColor"] = skinColor;
            // The same colour is also stored as a brush, for markup that needs a Brush instead of
            // a Color.
            Resources["AccentColorBrush"] = new SolidColorBrush(skinColor);
        }
    }
}
