/*
 * User control whose code-behind only loads its markup and applies the active theme to its own
 * resources.
 */
using JalneTro.UI.Components.Infrastructure;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorTabRelationsChooser.xaml
    /// </summary>
    public partial class EditorTabRelationsChooser : UserControl
    {
        public EditorTabRelationsChooser()
        {
            InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();
        }
    }
}
