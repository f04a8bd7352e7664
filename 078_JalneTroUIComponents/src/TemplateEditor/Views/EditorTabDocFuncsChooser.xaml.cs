/*
 * User control that applies the active theme and sends the Find command to its filter text box.
 */
using JalneTro.UI.Components.Infrastructure;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorTabDocFuncsChooser.xaml
    /// </summary>
    public partial class EditorTabDocFuncsChooser : UserControl
    {
        public EditorTabDocFuncsChooser()
        {
            InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();

            // Find (Ctrl+F by default in WPF) is handled only while focus is inside this control,
            // and it moves keyboard focus to the filter box.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, (sender, e) =>
            {
                this.TextFilter.Focus();
            }));
        }
    }
}
