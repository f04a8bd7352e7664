using System.ComponentModel.Composition;
using System.Windows.Controls;

using JalneTro.RecipientAddresses.ViewModel;
using JalneTro.Shared;

namespace JalneTro.RecipientAddresses.View
{
    /// <summary>
    /// Interaction logic for ContactConflictResolve.xaml
    /// </summary>
    public partial class ContactConflictResolveView : UserControl
    {
        #region Construction and Destruction

        public ContactConflictResolveView()
        {
            this.InitializeComponent();
        }
        #endregion //Construction and Destruction

        #region Properties

        [Import]
        public ContactConflictResolveViewModel ViewViewModel
        {
            get { return this.DataContext as ContactConflictResolveViewModel; }
            set { this.DataContext = value; }
        }
        #endregion //Properties Declarations

        #region Methods (Events)

        /// <summary>
        /// Forces the read-only preview to re-read its OneWay binding to the selected conflict.
        /// This depends on the Text binding declared in XAML.
        /// </summary>
        private void LvConflicts_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            this.txtPreviewConflict.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
        }
        #endregion
    }
}
