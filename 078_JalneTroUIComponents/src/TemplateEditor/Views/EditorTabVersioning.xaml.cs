/*
 * User control whose code-behind only loads its markup and applies the active theme to its own
 * resources.
 */
using JalneTro.UI.Components.Infrastructure;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorTabVersioning.xaml
    /// </summary>
    public partial class EditorTabVersioning : UserControl
    {
        public EditorTabVersioning()
        {
            InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();
        }
    }
}
