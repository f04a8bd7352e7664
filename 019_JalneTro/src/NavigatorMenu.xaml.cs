using System.ComponentModel.Composition;

namespace JalneTro
{
    /// <summary>
    /// The navigator on the left of the main window: one expander per item of the list the
    /// navigation to it carries.
    /// </summary>
    [Export]
    public partial class NavigatorMenu
    {
        public NavigatorMenu()
        {
            InitializeComponent();
            DataContext = new NavigatorMenuViewModel();
        }

        public NavigatorMenuViewModel ViewViewModel
        {
            get { return DataContext as NavigatorMenuViewModel; }
        }
    }
}
