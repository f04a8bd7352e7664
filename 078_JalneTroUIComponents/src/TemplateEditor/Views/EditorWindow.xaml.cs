/*
 * Main ribbon window that applies the active theme to its resources after loading its markup.
 */
using Fluent;
using JalneTro.UI.Components.Infrastructure;
using JalneTro.UI.Resources;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorWindow.xaml
    /// </summary>
    public partial class EditorWindow : RibbonWindow
    {
        /// <summary>
        /// The static initializer creates one instance when the class is first initialised.
        /// </summary>
        private static DummyLinker dummy = new DummyLinker();

        public EditorWindow()
        {
            this.InitializeComponent();
            
            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();
        }
    }
}
