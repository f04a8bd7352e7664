/*
 * Code-behind for a splash screen window that keeps its view model in DataContext and lets the
 * user move the window by pressing the left mouse button, through DragMove in the preview handler.
 */
using System.Windows.Input;

namespace JalneTro.Shell.Views
{
    /// <summary>
    ///     Interaction logic for SplashScreenView.xaml
    /// </summary>
    public partial class SplashScreenView
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }

        public ViewModels.SplashScreenViewModel ViewViewModel
        {
            get { return DataContext as ViewModels.SplashScreenViewModel; }
            set { DataContext = value; }
        }

        private void SplashScreenView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
