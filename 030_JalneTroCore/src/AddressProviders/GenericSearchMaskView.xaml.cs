using System.Windows.Controls;

namespace JalneTro.Core.AddressProviders
{
    /// <summary>
    /// Search mask of the providers that take their inputs from the configured search parameters.
    /// </summary>
    public partial class GenericSearchMaskView : UserControl
    {
        public GenericSearchMaskView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameters do not notify, so every input asks the search command again.
        /// </summary>
        private void OnInputChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as GenericSearchMaskViewModel)?.SearchCommand.RaiseCanExecuteChanged();
        }
    }
}
