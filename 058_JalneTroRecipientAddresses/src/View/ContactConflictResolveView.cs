using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using JalneTro.RecipientAddresses.ViewModel;
using JalneTro.Shared;
using JalneTro.Shared.Contact;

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
        /// Shows the existing contacts and the resolution of the selected conflict. Viewing a
        /// conflict sets no resolution: one still open leaves both radio buttons unchecked.
        /// </summary>
        private void LvConflicts_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var conflict = this.lvConflicts.SelectedItem as ContactConflictViewModel;
            this.cbExisting.ItemsSource = conflict?.Items;
            this.cbExisting.SelectedItem = conflict?.SelectedItem;
            this.rbCreateNew.IsChecked = conflict?.Resolution == ConflictResolutionEnum.CreateNew;
            this.rbUpdateExisting.IsChecked = conflict?.Resolution == ConflictResolutionEnum.UpdateExisting;
            this.UpdatePreview();
        }

        private void RbCreateNew_Checked( object sender, RoutedEventArgs e )
        {
            if (this.lvConflicts.SelectedItem is ContactConflictViewModel conflict)
            {
                conflict.Resolution = ConflictResolutionEnum.CreateNew;
                this.UpdatePreview();
            }
        }

        /// <summary>
        /// Updates the existing contact picked in the list, the first one if none is picked yet.
        /// </summary>
        private void RbUpdateExisting_Checked( object sender, RoutedEventArgs e )
        {
            if (this.lvConflicts.SelectedItem is ContactConflictViewModel conflict)
            {
                if (this.cbExisting.SelectedItem == null)
                {
                    this.cbExisting.SelectedIndex = 0;
                }
                conflict.Resolution = ConflictResolutionEnum.UpdateExisting;
                this.UpdatePreview();
            }
        }

        /// <summary>
        /// The existing contact picked becomes the selected conflict's SelectedItem. The list
        /// emptied on a change of conflict changes nothing.
        /// </summary>
        private void CbExisting_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if (this.lvConflicts.SelectedItem is ContactConflictViewModel conflict && this.cbExisting.SelectedItem is ContactItem item)
            {
                conflict.SelectedItem = item;
                this.UpdatePreview();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Forces the read-only preview to re-read its OneWay binding to the selected conflict,
        /// whose members raise no change notification. Its TargetUpdated makes
        /// ContactConflictResolveDialog re-read ConflictsResolved.
        /// This depends on the Text binding declared in XAML.
        /// </summary>
        private void UpdatePreview()
        {
            this.txtPreviewConflict.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
        }
        #endregion
    }
}
