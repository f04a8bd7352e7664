using JalneTro.Backstage.ViewModels;

namespace JalneTro.Backstage.Views
{
    /// <summary>
    /// Backstage page of the user's options: autostart, language, skin and rendering.
    /// </summary>
    public partial class TabItemOptions
    {
        public TabItemOptions()
        {
            InitializeComponent();
        }

        public void InvokeOnNavigatedToInViewModel()
        {
            (DataContext as TabItemOptionsViewModel)?.OnNavigatedTo();
        }
    }
}
