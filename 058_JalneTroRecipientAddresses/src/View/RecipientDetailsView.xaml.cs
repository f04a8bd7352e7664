using System.ComponentModel.Composition;
using System.Windows.Controls;
using JalneTro.Core.Settings;
using JalneTro.RecipientAddresses.ViewModel;

namespace JalneTro.RecipientAddresses.View
{
    /// <summary>
    /// Interaction logic for RecipientDetailsView.xaml
    /// </summary>
    public partial class RecipientDetailsView
    {
        public RecipientDetailsView()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the active skin colour replaces any "AccentColor"
            // the XAML resources declare.
            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();
        }

        /// <summary>
        /// Gets or sets the view view model.
        /// </summary>
        /// <value>The view view model.</value>
        [Import]
        public RecipientDetailsViewModel ViewViewModel
        {
            // MEF assigns the import through this setter, which makes the imported view model the
            // DataContext.
            get => DataContext as RecipientDetailsViewModel;
            set => DataContext = value;
        }
    }
}
