using System.Windows;

namespace JalneTro.UI.Components.GlobalProviderViewer
{
    /// <summary>
    /// Editor window of the global configurations or translations; its DataContext is a
    /// <see cref="GlobalProviderConfigurationWindowViewModel"/>.
    /// </summary>
    public partial class GlobalConfigurationEditorWindow : Window
    {
        public GlobalConfigurationEditorWindow()
        {
            InitializeComponent();
        }
    }
}
